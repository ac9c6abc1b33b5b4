// Stand-in for the maker's APS.Objects.ParadoxTables library: only the fields the program uses.
namespace APS.Objects.ParadoxTables
{
    using System;

    /// <summary>
    /// A row of a patient.
    /// </summary>
    public struct PatientData
    {
        public int Id;
        public string Surname;
        public string Firstname;
        public string MedicareNumber;
        public string VeteranAffairsNumber;
        public DateTime DateOfBirth;
        public DateTime NewDate;
        public int AccountIndex;
        public int ProviderIndex;
        public int PracticeIndex;
        public int ExtrasIndex;
        public int ThirdParty;
        public int DeferredBilling;
        public decimal PrivateBalance;
        public decimal MedicareBalance;
        public decimal VeteranAffairsBalance;
    }
}
