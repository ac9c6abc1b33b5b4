// Stand-in for the maker's APS.Objects.ParadoxTables library: only the fields the program uses.
namespace APS.Objects.ParadoxTables
{
    /// <summary>
    /// A row of an account.
    /// </summary>
    public struct AccountData
    {
        public int Id;
        public string Surname;
        public string Firstname;
    }
}
