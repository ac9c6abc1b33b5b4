// Stand-in for the maker's APS.Objects.ParadoxTables library: the table is an XML file.
namespace APS.Objects.ParadoxTables
{
    /// <summary>
    /// DATA/PATIENTAPPOINTMENT.xml, keyed by PatientId.
    /// </summary>
    public class PatientAppointmentTable : Table<PatientAppointmentData>
    {
        public PatientAppointmentTable()
            : base(row => row.PatientId)
        {
        }
    }
}
