// Stand-in for the maker's APS.Objects.ParadoxTables library: only the fields the program uses.
namespace APS.Objects.ParadoxTables
{
    /// <summary>
    /// A row of a referral.
    /// </summary>
    public struct ReferralData
    {
        public int Id;
        public int PatientId;
        public int ProviderId;
        public int ReferrerId;
    }
}
