// Stand-in for the maker's APS.Objects.Tables library (not served by any registry).
namespace APS.Objects.Tables
{
    using System;
    using System.IO;
    using System.Linq;

    public static class Letters
    {
        /// <summary>
        /// A new letter path in the live letters folder, with no extension. While a file of that
        /// name exists there, with any extension, circum moves on one second.
        /// </summary>
        public static string GenerateFilename(int patientId,
                                              int providerId,
                                              string templateCode,
                                              bool isReview,
                                              ref DateTime circum)
        {
            while (true)
            {
                string name = String.Format("{0}_{1}_{2}_{3}_{4:yyyyMMddHHmmss}",
                                            patientId,
                                            providerId,
                                            templateCode,
                                            isReview ? "R" : "L",
                                            circum);

                if (!Directory.EnumerateFiles(Letter.FolderPath)
                              .Any(file => Path.GetFileNameWithoutExtension(file) == name))
                {
                    return Path.Combine(Letter.FolderPath, name);
                }

                circum = circum.AddSeconds(1);
            }
        }
    }
}
