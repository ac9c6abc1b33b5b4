// Stand-in for the maker's APS.Objects.Tables library (not served by any registry).
namespace APS.Objects.Tables
{
    using APS.Objects.ParadoxTables;

    public static class Patient
    {
        /// <summary>
        /// A new account for the patient, carrying its names; the caller sets the Id.
        /// </summary>
        public static AccountData GenerateAccountDataFromPatientData(PatientData patient)
        {
            return new AccountData
                   {
                       Surname = patient.Surname,
                       Firstname = patient.Firstname
                   };
        }
    }
}
