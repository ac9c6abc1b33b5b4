// Stand-in for the maker's APS.Objects.Tables library (not served by any registry).
namespace APS.Objects.Tables
{
    using APS.Objects.ParadoxTables;

    public static class Indexes
    {
        /// <summary>
        /// With a connection open, puts the rows of every table of the live dataset in key order.
        /// </summary>
        public static void UpdateAll()
        {
            UpdateIndex(new PatientTable());
            UpdateIndex(new Patient2Table());
            UpdateIndex(new AccountTable());
            UpdateIndex(new ProviderTable());
            UpdateIndex(new ProviderPracticeTable());
            UpdateIndex(new ProviderScheduleTable());
            UpdateIndex(new PatientAppointmentTable());
            UpdateIndex(new ReferrerTable());
            UpdateIndex(new ReferralTable());
            UpdateIndex(new LetterTable());
            UpdateIndex(new PatientBlobsTable());
        }

        private static void UpdateIndex<T>(Table<T> table)
            where T : struct
        {
            using (table)
            {
                table.UpdateIndex();
            }
        }
    }
}
