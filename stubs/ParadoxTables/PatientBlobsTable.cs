// Stand-in for the maker's APS.Objects.ParadoxTables library: the table is an XML file.
namespace APS.Objects.ParadoxTables
{
    /// <summary>
    /// DATA/PATIENTBLOBS.xml, keyed by Id; a row appended with Id 0 gets a new one.
    /// </summary>
    public class PatientBlobsTable : Table<PatientBlobData>
    {
        public PatientBlobsTable()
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
