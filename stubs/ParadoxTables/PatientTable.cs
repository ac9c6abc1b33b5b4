// Stand-in for the maker's APS.Objects.ParadoxTables library: the table is an XML file.
namespace APS.Objects.ParadoxTables
{
    /// <summary>
    /// DATA/PATIENT.xml, keyed by Id.
    /// </summary>
    public class PatientTable : Table<PatientData>
    {
        public PatientTable()
            : base(row => row.Id)
        {
        }
    }
}
