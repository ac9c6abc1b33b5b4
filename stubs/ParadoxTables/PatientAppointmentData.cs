// Stand-in for the maker's APS.Objects.ParadoxTables library: only the fields the program uses.
namespace APS.Objects.ParadoxTables
{
    /// <summary>
    /// A row of an appointment.
    /// </summary>
    public struct PatientAppointmentData
    {
        public int ProviderId;
        public int PatientId;
        public int AccountId;
    }
}
