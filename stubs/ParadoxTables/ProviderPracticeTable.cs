// Stand-in for the maker's APS.Objects.ParadoxTables library: the table is an XML file.
namespace APS.Objects.ParadoxTables
{
    /// <summary>
    /// DATA/PROVIDERPRACTICE.xml, keyed by ProviderId.
    /// </summary>
    public class ProviderPracticeTable : Table<ProviderPracticeData>
    {
        public ProviderPracticeTable()
            : base(row => row.ProviderId)
        {
        }
    }
}
