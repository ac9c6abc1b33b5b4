// Stand-in for the maker's APS.Objects.ParadoxTables library: the table is an XML file.
namespace APS.Objects.ParadoxTables
{
    /// <summary>
    /// DATA/PROVIDER.xml, keyed by Index.
    /// </summary>
    public class ProviderTable : Table<ProviderData>
    {
        public ProviderTable()
            : base(row => row.Index)
        {
        }
    }
}
