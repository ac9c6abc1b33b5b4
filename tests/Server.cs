using Xunit;

// Tests share SERVER_BASE_DIR and the console.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ImportAndMergeFendavexDatabases.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using APS.Objects.ParadoxTables;

    /// <summary>
    /// A server folder for one run of the program, laid out through the stand-in tables.
    /// </summary>
    internal static class Server
    {
        /// <summary>
        /// Makes an empty server folder and points SERVER_BASE_DIR at it.
        /// </summary>
        public static string Create()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(path);
            Environment.SetEnvironmentVariable("SERVER_BASE_DIR", path);
            return path;
        }

        /// <summary>
        /// Makes the live DATA, LETTERS and SCANS folders and fills them with a connection open.
        /// </summary>
        public static void Lay(Action fill)
        {
            Directory.CreateDirectory(MoveFolders.DataPath);
            Directory.CreateDirectory(MoveFolders.LettersPath);
            Directory.CreateDirectory(MoveFolders.ScansPath);

            using (new DatabaseConnection())
            {
                fill();
            }
        }

        /// <summary>
        /// A source and a destination with the fewest rows the merge runs on.
        /// </summary>
        public static void LayMinimal(params ProviderData[] sourceProviders)
        {
            Lay(() =>
                {
                    Add(new PatientTable(), new PatientData { Id = 1, Surname = "Green" });
                    Add(new ProviderTable(), sourceProviders);
                });
            MoveFolders.ToSource();
            Lay(() =>
                {
                    Add(new PatientTable(), new PatientData { Id = 1, Surname = "Jones" });
                    Add(new ProviderTable(), new ProviderData { Index = 1 });
                    Add(new ReferrerTable(), new ReferrerData { Index = 1 });
                    Add(new ReferralTable(), new ReferralData { Id = 1 });
                });
        }

        public static void Add<T>(Table<T> table, params T[] rows)
            where T : struct
        {
            using (table)
            {
                foreach (T row in rows)
                {
                    table.AppendRow(row);
                }
            }
        }

        /// <summary>
        /// The rows of a table of the live dataset.
        /// </summary>
        public static List<T> Read<T>(Func<Table<T>> open)
            where T : struct
        {
            using (new DatabaseConnection())
            {
                using (Table<T> table = open())
                {
                    return table.ReadAll();
                }
            }
        }

        /// <summary>
        /// Runs the program's entry point, pressing ENTER at each prompt, and returns what it
        /// printed.
        /// </summary>
        public static string RunMain()
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            Console.SetIn(new StringReader("\n\n"));

            try
            {
                typeof(MoveFolders).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetOut(console);
            }

            return output.ToString();
        }
    }
}
