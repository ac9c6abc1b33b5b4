// Stand-in for the maker's APS.Objects.ParadoxTables library: the dataset's Paradox tables are
// replaced by one XML file a table in the live data folder.
namespace APS.Objects.ParadoxTables
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// A table of the open connection's data folder, stored in NAME.xml, where NAME is the class
    /// name less "Table", upper-cased; the file holds the List of rows written by
    /// DataContractSerializer, and a missing file is an empty table. Every change is written at
    /// once.
    /// </summary>
    public abstract class Table<T> : IDisposable
        where T : struct
    {
        private static readonly DataContractSerializer Serializer =
            new DataContractSerializer(typeof(List<T>));

        private readonly string path;
        private readonly Func<T, int> key;
        private readonly Func<T, int, T> setKey;
        private List<T> rows;
        private int current = -1;

        /// <param name="key">The key that UpdateIndex orders the rows by.</param>
        /// <param name="setKey">
        /// Where given, a row appended with a zero key gets the highest key + 1.
        /// </param>
        protected Table(Func<T, int> key, Func<T, int, T> setKey = null)
        {
            if (DatabaseConnection.DataPath == null)
            {
                throw new InvalidOperationException("No database connection is open.");
            }

            string name = GetType().Name;
            path = Path.Combine(DatabaseConnection.DataPath,
                                name.Substring(0, name.Length - "Table".Length).ToUpperInvariant() + ".xml");
            this.key = key;
            this.setKey = setKey;

            if (File.Exists(path))
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    rows = (List<T>) Serializer.ReadObject(stream);
                }
            }
            else
            {
                rows = new List<T>();
            }
        }

        public bool ReadNextRow(ref T row)
        {
            if (current + 1 >= rows.Count)
            {
                return false;
            }

            row = rows[++current];
            return true;
        }

        public List<T> ReadAll()
        {
            return new List<T>(rows);
        }

        public void ReadCurrentRow(ref T row)
        {
            row = rows[current];
        }

        public bool AppendRow(T row)
        {
            if (setKey != null && key(row) == 0)
            {
                row = setKey(row, rows.Count == 0 ? 1 : rows.Max(key) + 1);
            }

            rows.Add(row);
            current = rows.Count - 1;
            Write();
            return true;
        }

        /// <summary>
        /// Removes every row that matches; used by the provider-split dialog.
        /// </summary>
        public int RemoveRows(Predicate<T> match)
        {
            int removed = rows.RemoveAll(match);
            current = -1;
            Write();
            return removed;
        }

        /// <summary>
        /// Puts the rows back in key order, keeping the stored order of equal keys.
        /// </summary>
        public void UpdateIndex()
        {
            rows = rows.OrderBy(key).ToList();
            current = -1;
            Write();
        }

        public void Dispose()
        {
        }

        private void Write()
        {
            using (FileStream stream = File.Create(path))
            {
                Serializer.WriteObject(stream, rows);
            }
        }
    }
}
