/*
 * Checks, one merge step at a time, what MergeFixture's single run left in the destination,
 * reading each table back through Server.Read. xUnit builds the fixture once and shares it among
 * the facts, and none of them writes, so they may run in any order. Each expected id is traced
 * from the fixture's rows: an appended row continues after the destination's highest id, and a
 * source row whose link has no match is expected to be absent.
 */
namespace ImportAndMergeFendavexDatabases.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using APS.Objects.ParadoxTables;
    using Xunit;

    /// <summary>
    /// What each step of the merge left in the destination.
    /// </summary>
    public class MergeTests : IClassFixture<MergeFixture>
    {
        private readonly MergeFixture merge;

        public MergeTests(MergeFixture merge)
        {
            this.merge = merge;
            // Fendavex reads SERVER_BASE_DIR on each call, so setting it here points the table
            // stubs at the fixture's folder.
            Environment.SetEnvironmentVariable("SERVER_BASE_DIR", merge.BasePath);
        }

        [Fact]
        public void Patients_AreMatchedOrAppendedWithNewIdsAndAccounts()
        {
            var patients = Server.Read(() => new PatientTable());
            // Source patient 1 merged into 10 and blank patient 4 got no row, so only 21 and 22
            // are new.
            Assert.Equal(new[] { 10, 20, 21, 22 }, patients.Select(p => p.Id));

            PatientData ann = patients.Single(p => p.Id == 21);
            Assert.Equal("Green", ann.Surname);
            // 41 is the highest destination account, 40, plus one. Ann's source ProviderIndex 1
            // and balance 12.5 are not carried over.
            Assert.Equal(41, ann.AccountIndex);
            Assert.Equal(0, ann.ProviderIndex);
            Assert.Equal(0m, ann.PrivateBalance);
            Assert.Equal(DateTime.Now.Date, ann.NewDate);
            Assert.Equal(42, patients.Single(p => p.Id == 22).AccountIndex);

            // Each appended patient has a Patient2 row, although the source had one only for
            // patient 2.
            Assert.Equal(new[] { 10, 20, 21, 22 }, Server.Read(() => new Patient2Table()).Select(p => p.PatientId));
            var accounts = Server.Read(() => new AccountTable());
            Assert.Equal(new[] { 30, 40, 41, 42 }, accounts.Select(a => a.Id));
            Assert.Equal("Black Bob", accounts[3].Surname + " " + accounts[3].Firstname);
        }

        [Fact]
        public void ProvidersAndPractices_AreAppendedWithOffsetIndexes()
        {
            var providers = Server.Read(() => new ProviderTable());
            Assert.Equal(new[] { 1, 2, 3 }, providers.Select(p => p.Index));
            Assert.Equal("Dr Source", providers[2].Name);
            // The practice row for provider 9 is absent.
            Assert.Equal(new[] { 1, 3, 3 }, Server.Read(() => new ProviderPracticeTable()).Select(p => p.ProviderId));
        }

        [Fact]
        public void SchedulesAndAppointments_AreCopiedWithMappedIds()
        {
            var schedules = Server.Read(() => new ProviderScheduleTable());
            Assert.Equal(new[] { 2, 3, 3 }, schedules.Select(s => s.ProviderId));
            // The billing indexes copied from the source, 1 and 1, are expected to be zeroed along
            // with all the others.
            Assert.All(schedules, s => Assert.Equal(0, s.BillingProvIndex + s.BillingPracIndex));

            // Only rows copied from the source carry provider 3. John's row points at 10 with
            // account 0, and the blank patient's row is absent.
            var copied = Server.Read(() => new PatientAppointmentTable()).Where(a => a.ProviderId == 3);
            Assert.Equal(new[] { Tuple.Create(10, 0), Tuple.Create(21, 41) },
                         copied.Select(a => Tuple.Create(a.PatientId, a.AccountId)));
        }

        [Fact]
        public void ReferrersAndReferrals_AreAppendedWithOffsetIdsAndMappedLinks()
        {
            Assert.Equal(new[] { 5, 6, 7 }, Server.Read(() => new ReferrerTable()).Select(r => r.Index));

            var referrals = Server.Read(() => new ReferralTable());
            Assert.Equal(new[] { 100, 101, 102 }, referrals.Select(r => r.Id));
            // Source referral 1 maps patient 2 to 21, provider 1 to 3 and referrer 2 to 7. Source
            // referral 2 maps patient 1 to 10 and referrer 1 to 6.
            Assert.Equal(new[] { 21, 3, 7 }, new[] { referrals[1].PatientId, referrals[1].ProviderId, referrals[1].ReferrerId });
            Assert.Equal(new[] { 10, 3, 6 }, new[] { referrals[2].PatientId, referrals[2].ProviderId, referrals[2].ReferrerId });
        }

        [Fact]
        public void Letters_AreMovedUnderGeneratedNames()
        {
            // Skip(1) leaves out destination letter 50, which is first in key order.
            var letters = Server.Read(() => new LetterTable()).Skip(1).ToList();

            Assert.Equal(new[] { "21_3_A_L_20200506101112.doc", "22_3_XYZ_R_00010101000000.rtf" },
                         letters.Select(l => l.Filename));
            Assert.Equal(new[] { 51, 52 }, letters.Select(l => l.Id));
            Assert.Equal(new[] { 6, 7 }, letters.Select(l => l.ReferrerId));
            Assert.Equal("ann", File.ReadAllText(Path.Combine(merge.BasePath, "LETTERS", letters[0].Filename)));
            Assert.Equal("bob", File.ReadAllText(Path.Combine(merge.BasePath, "LETTERS", letters[1].Filename)));
            // The source letters folder must be empty, which shows that the files were moved, not
            // copied.
            Assert.Empty(Directory.GetFiles(Path.Combine(merge.BasePath, "LETTERS_SOURCE")));
        }

        [Fact]
        public void Scans_AreMovedUnderTheirNewRows()
        {
            var scans = Server.Read(() => new PatientBlobsTable());

            // Spare3 is expected to equal each patient's account index: 41 for Ann, now 21, and 0
            // for John, now 10.
            Assert.Equal(new[] { Tuple.Create(9, 21, 41), Tuple.Create(10, 10, 0) },
                         scans.Skip(1).Select(s => Tuple.Create(s.Id, s.PatientId, s.Spare3)));
            Assert.Equal("scan1", File.ReadAllText(Path.Combine(merge.BasePath, "SCANS", "9.pdf")));
            Assert.Equal("scan2", File.ReadAllText(Path.Combine(merge.BasePath, "SCANS", "10.jpg")));
        }

        [Fact]
        public void EndState_IsFinishedWithIndexedTablesAndFoldersAtRest()
        {
            Assert.Contains("Finished.", merge.Output);
            Assert.DoesNotContain("Error", merge.Output);
            // Both sets of folders remain; the source ones are emptied but not deleted.
            Assert.Equal(new[] { "DATA", "DATA_SOURCE", "LETTERS", "LETTERS_SOURCE", "SCANS", "SCANS_SOURCE" },
                         Directory.GetDirectories(merge.BasePath).Select(Path.GetFileName).OrderBy(n => n));

            // In the order the rows were appended, the patient ids would read 10, 20, 10, 21.
            // Reading 10, 10, 20, 21 shows the table was re-sorted by PatientId at the end.
            var patientIds = Server.Read(() => new PatientAppointmentTable()).Select(a => a.PatientId);
            Assert.Equal(new[] { 10, 10, 20, 21 }, patientIds);
        }
    }
}
