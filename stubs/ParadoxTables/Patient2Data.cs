// Stand-in for the maker's APS.Objects.ParadoxTables library: only the fields the program uses.
namespace APS.Objects.ParadoxTables
{
    /// <summary>
    /// A row of a patient's second-table row.
    /// </summary>
    public struct Patient2Data
    {
        public int PatientId;
    }
}
