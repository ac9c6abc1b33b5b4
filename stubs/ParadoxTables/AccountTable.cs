// Stand-in for the maker's APS.Objects.ParadoxTables library: the table is an XML file.
namespace APS.Objects.ParadoxTables
{
    /// <summary>
    /// DATA/ACCOUNT.xml, keyed by Id.
    /// </summary>
    public class AccountTable : Table<AccountData>
    {
        public AccountTable()
            : base(row => row.Id)
        {
        }
    }
}
