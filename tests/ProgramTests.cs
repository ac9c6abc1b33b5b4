/*
 * These tests run the program's entry point against a temporary server folder from Server.Create,
 * then check its console output and the folders or tables left behind. Each test that makes a
 * folder stores it in basePath, and Dispose deletes it afterwards. The last test checks patient
 * matching directly, without running the program.
 */
namespace ImportAndMergeFendavexDatabases.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using APS.Objects.ParadoxTables;
    using Xunit;

    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// Stays null when a test never calls Server.Create, so Dispose has nothing to delete.
        /// </summary>
        private string basePath;

        public void Dispose()
        {
            if (basePath != null)
            {
                Directory.Delete(basePath, true);
            }
        }

        [Theory]
        [InlineData("DATA_SOURCE", false)]
        [InlineData("SCANS_DESTINATION", true)]
        public void Start_StopsBeforeAnythingMoves_WhenAFolderIsWrong(string folder, bool exists)
        {
            basePath = Server.Create();
            // All six folders are made first, so that exactly one folder is then put wrong:
            // DATA_SOURCE is removed, or SCANS_DESTINATION is added.
            foreach (string name in new[] { "DATA", "LETTERS", "SCANS", "DATA_SOURCE", "LETTERS_SOURCE", "SCANS_SOURCE" })
            {
                Directory.CreateDirectory(Path.Combine(basePath, name));
            }

            string path = Path.Combine(basePath, folder);
            if (exists)
            {
                Directory.CreateDirectory(path);
            }
            else
            {
                Directory.Delete(path);
            }

            string output = Server.RunMain();

            Assert.Contains("Press ENTER to continue", output);
            Assert.Contains("Error: System.Exception: Folder " + path, output);
            Assert.DoesNotContain("Step 1.", output);
            // DATA is still in place and no destination copy exists, which shows the check ran
            // before any folder moved.
            Assert.True(Directory.Exists(MoveFolders.DataPath));
            Assert.False(Directory.Exists(MoveFolders.DestinationDataPath));
        }

        [Fact]
        public void ProviderSplit_CancelIsReportedAndTheMergeGoesOn()
        {
            basePath = Server.Create();
            Server.LayMinimal(new ProviderData { Index = 1 }, new ProviderData { Index = 2 });
            int dialogs = 0;
            // Closing every open SplitProvider2.Form1 when the message loop goes idle acts as the
            // user cancelling; the counter expects exactly one such dialog.
            EventHandler cancel = (sender, e) =>
                {
                    foreach (Form dialog in Application.OpenForms.OfType<SplitProvider2.Form1>().ToList())
                    {
                        dialogs++;
                        dialog.Close();
                    }
                };

            Application.Idle += cancel;
            string output;
            try
            {
                output = Server.RunMain();
            }
            finally
            {
                // Unsubscribing in finally keeps the handler from closing dialogs in later tests.
                Application.Idle -= cancel;
            }

            Assert.Equal(1, dialogs);
            Assert.Contains("Could not split providers, user cancelled", output);
            Assert.Contains("Finished.", output);
            Assert.Equal(new[] { 1, 2, 3 }, Server.Read(() => new ProviderTable()).Select(p => p.Index));
        }

        [Fact]
        public void PatientMatchData_MatchesOnNamesBirthDateAndEitherCard()
        {
            var dob = new DateTime(1970, 1, 1);
            var patient = new PatientMatchData("O'Brien", "Mary-Ann", dob, "2123 45670 1", "NX 123");
            // Punctuation in the names, the hour of birth and the Medicare formatting all differ
            // here, yet the test expects equal values and equal hash codes.
            var byMedicare = new PatientMatchData("OBrien", "Mary Ann", dob.AddHours(9), "2123-456701", "QX9");

            Assert.True(patient == byMedicare);
            Assert.Equal(patient.GetHashCode(), byMedicare.GetHashCode());
            // A different Medicare number still matches, because the second card is the same apart
            // from its spacing.
            Assert.True(patient == new PatientMatchData("O'Brien", "Mary-Ann", dob, "5555 55555 5", "NX123"));
            // A different surname or birth date must break the match.
            Assert.False(patient == new PatientMatchData("Brien", "Mary-Ann", dob, "2123 45670 1", "NX 123"));
            Assert.False(patient == new PatientMatchData("O'Brien", "Mary-Ann", dob.AddDays(1), "2123 45670 1", "NX 123"));
        }
    }
}
