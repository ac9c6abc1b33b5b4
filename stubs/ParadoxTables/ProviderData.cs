// Stand-in for the maker's APS.Objects.ParadoxTables library: only the fields the program uses.
namespace APS.Objects.ParadoxTables
{
    /// <summary>
    /// A row of a provider.
    /// </summary>
    public struct ProviderData
    {
        public int Index;
        public string Name;
    }
}
