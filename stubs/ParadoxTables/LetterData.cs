// Stand-in for the maker's APS.Objects.ParadoxTables library: only the fields the program uses.
namespace APS.Objects.ParadoxTables
{
    using System;

    /// <summary>
    /// A row of a letter; Filename is relative to the letters folder.
    /// </summary>
    public struct LetterData
    {
        public int Id;
        public int PatientId;
        public int ProviderId;
        public int ReferrerId;
        public string Filename;
        public DateTime? Date;
        public TimeSpan Time;
    }
}
