// Stand-in for the maker's APS.Objects.ParadoxTables library: the dataset's Paradox tables are
// replaced by one XML file a table in the live data folder.
namespace APS.Objects.ParadoxTables
{
    using System;
    using System.IO;
    using APS.Utilities;

    /// <summary>
    /// While open, tables read and write the live data folder, SERVER_BASE_DIR/DATA.
    /// </summary>
    public class DatabaseConnection : IDisposable
    {
        public DatabaseConnection()
        {
            DataPath = Path.Combine(Fendavex.ServerBaseDirPath, "DATA");
        }

        /// <summary>
        /// The data folder of the open connection, or null when none is open.
        /// </summary>
        internal static string DataPath { get; private set; }

        public void Dispose()
        {
            DataPath = null;
        }
    }
}
