// Stand-in for the maker's APS.Objects.ParadoxTables library: only the fields the program uses.
namespace APS.Objects.ParadoxTables
{
    /// <summary>
    /// A row of a provider's schedule.
    /// </summary>
    public struct ProviderScheduleData
    {
        public int ProviderId;
        public int BillingProvIndex;
        public int BillingPracIndex;
    }
}
