// Stand-in for the maker's APS.Objects.ParadoxTables library: the table is an XML file.
namespace APS.Objects.ParadoxTables
{
    /// <summary>
    /// DATA/PATIENT2.xml, keyed by PatientId.
    /// </summary>
    public class Patient2Table : Table<Patient2Data>
    {
        public Patient2Table()
            : base(row => row.PatientId)
        {
        }
    }
}
