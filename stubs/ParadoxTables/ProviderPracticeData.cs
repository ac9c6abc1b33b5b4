// Stand-in for the maker's APS.Objects.ParadoxTables library: only the fields the program uses.
namespace APS.Objects.ParadoxTables
{
    /// <summary>
    /// A row of a provider's practice.
    /// </summary>
    public struct ProviderPracticeData
    {
        public int ProviderId;
    }
}
