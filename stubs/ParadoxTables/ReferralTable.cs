// Stand-in for the maker's APS.Objects.ParadoxTables library: the table is an XML file.
namespace APS.Objects.ParadoxTables
{
    /// <summary>
    /// DATA/REFERRAL.xml, keyed by Id.
    /// </summary>
    public class ReferralTable : Table<ReferralData>
    {
        public ReferralTable()
            : base(row => row.Id)
        {
        }
    }
}
