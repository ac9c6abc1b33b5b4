// Stand-in for the maker's APS.Objects.Tables library (not served by any registry).
namespace APS.Objects.Tables
{
    using System.IO;
    using System.Linq;
    using APS.Objects.ParadoxTables;
    using APS.Utilities;

    public static class PatientBlob
    {
        /// <summary>
        /// The scan's path in the live scans folder: SCANS/{Id}, with the extension of the file of
        /// that id that exists there, if any.
        /// </summary>
        public static string GetFullPath(PatientBlobData blob)
        {
            string folder = Path.Combine(Fendavex.ServerBaseDirPath, "SCANS");
            string name = blob.Id.ToString();

            return Directory.EnumerateFiles(folder)
                            .FirstOrDefault(file => Path.GetFileNameWithoutExtension(file) == name)
                   ?? Path.Combine(folder, name);
        }
    }
}
