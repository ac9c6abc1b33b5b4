// Stand-in for the maker's APS.Objects.ParadoxTables library: only the fields the program uses.
namespace APS.Objects.ParadoxTables
{
    /// <summary>
    /// A row of a referrer.
    /// </summary>
    public struct ReferrerData
    {
        public int Index;
    }
}
