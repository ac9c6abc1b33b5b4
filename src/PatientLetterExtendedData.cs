/*
 * Pairs a letter's data with whether it is a review letter and its template code.
 */
using APS.Objects.ParadoxTables;

namespace ImportAndMergeFendavexDatabases
{
    public class PatientLetterExtendedData
    {
        public LetterData LetterData { get; set; }
        public bool IsReviewLetter { get; set; }
        public string TemplateCode { get; set; }
    }
}
