// Stand-in for the maker's APS.Objects.ParadoxTables library: the table is an XML file.
namespace APS.Objects.ParadoxTables
{
    /// <summary>
    /// DATA/REFERRER.xml, keyed by Index.
    /// </summary>
    public class ReferrerTable : Table<ReferrerData>
    {
        public ReferrerTable()
            : base(row => row.Index)
        {
        }
    }
}
