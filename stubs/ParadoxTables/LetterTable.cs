// Stand-in for the maker's APS.Objects.ParadoxTables library: the table is an XML file.
namespace APS.Objects.ParadoxTables
{
    /// <summary>
    /// DATA/LETTER.xml, keyed by Id; a row appended with Id 0 gets a new one.
    /// </summary>
    public class LetterTable : Table<LetterData>
    {
        public LetterTable()
            : base(row => row.Id,
                   (row, id) =>
                   {
                       row.Id = id;
                       return row;
                   })
        {
        }
    }
}
