// Stand-in for the maker's APS.Utilities library (not served by any registry).
namespace APS.Utilities
{
    using System;
    using System.IO;

    public static class Fendavex
    {
        /// <summary>
        /// The server's base directory, read each time from SERVER_BASE_DIR, or the current
        /// directory when that is unset.
        /// </summary>
        public static string ServerBaseDirPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("SERVER_BASE_DIR");
                return String.IsNullOrEmpty(path) ? Directory.GetCurrentDirectory() : path;
            }
        }
    }
}
