// Stand-in for the maker's APS.Objects.Tables library (not served by any registry).
namespace APS.Objects.Tables
{
    using System;
    using System.IO;
    using System.Text.RegularExpressions;
    using APS.Objects.ParadoxTables;
    using APS.Utilities;

    /// <summary>
    /// Letter files live in the live letters folder, SERVER_BASE_DIR/LETTERS.
    /// </summary>
    public static class Letter
    {
        /// <summary>
        /// The layout of the names that Letters.GenerateFilename makes:
        /// {patientId}_{providerId}_{templateCode}_{R or L}_{yyyyMMddHHmmss}.
        /// </summary>
        private static readonly Regex GeneratedName =
            new Regex(@"^\d+_\d+_(?<code>.+)_(?<mark>[RL])_\d{14}$");

        internal static string FolderPath
        {
            get { return Path.Combine(Fendavex.ServerBaseDirPath, "LETTERS"); }
        }

        public static string GetFullPath(string filename)
        {
            return Path.Combine(FolderPath, filename);
        }

        /// <summary>
        /// Stores the path relative to the letters folder.
        /// </summary>
        public static void SetFilename(ref LetterData letter, string path)
        {
            string folder = FolderPath + Path.DirectorySeparatorChar;
            letter.Filename = path.StartsWith(folder, StringComparison.Ordinal)
                                  ? path.Substring(folder.Length)
                                  : path;
        }

        /// <summary>
        /// The template code of a generated name, or empty when the name has another layout.
        /// </summary>
        public static string GetLetterCode(string fullPath)
        {
            Match match = MatchName(fullPath);
            return match.Success ? match.Groups["code"].Value : String.Empty;
        }

        public static bool GetIsReviewLetter(LetterData letter)
        {
            Match match = MatchName(letter.Filename ?? String.Empty);
            return match.Success && match.Groups["mark"].Value == "R";
        }

        private static Match MatchName(string path)
        {
            return GeneratedName.Match(Path.GetFileNameWithoutExtension(path));
        }
    }
}
