// Stand-in for the maker's APS.Objects.ParadoxTables library: the table is an XML file.
namespace APS.Objects.ParadoxTables
{
    /// <summary>
    /// DATA/PROVIDERSCHEDULE.xml, keyed by ProviderId.
    /// </summary>
    public class ProviderScheduleTable : Table<ProviderScheduleData>
    {
        public ProviderScheduleTable()
            : base(row => row.ProviderId)
        {
        }
    }
}
