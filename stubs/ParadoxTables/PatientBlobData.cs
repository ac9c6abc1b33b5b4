// Stand-in for the maker's APS.Objects.ParadoxTables library: only the fields the program uses.
namespace APS.Objects.ParadoxTables
{
    /// <summary>
    /// A row of a scan, stored in the scans folder as {Id}.{extension}.
    /// </summary>
    public struct PatientBlobData
    {
        public int Id;
        public int PatientId;
        public int Spare3;
    }
}
