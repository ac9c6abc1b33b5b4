/*
 * Builds, once for the whole MergeTests class, a temporary server folder holding a source dataset
 * and a destination dataset, then runs the merge program over them and keeps its console text. The
 * first Lay call fills the live folders with the source, and MoveFolders.ToSource moves them aside
 * so the second Lay call can build the destination under the live names; swapped, the destination
 * would be the one moved. MergeTests only reads the state that the single RunMain call leaves, and
 * Dispose removes the whole folder afterwards.
 */
namespace ImportAndMergeFendavexDatabases.Tests
{
    using System;
    using System.IO;
    using APS.Objects.ParadoxTables;

    /// <summary>
    /// One merge of a source into a destination, each step given more than one item and a harmless
    /// mistake, with one source provider so that the split dialog does not open.
    /// </summary>
    public class MergeFixture : IDisposable
    {
        public MergeFixture()
        {
            // BasePath is the folder that MergeTests points SERVER_BASE_DIR at and that Dispose
            // deletes.
            BasePath = Server.Create();

            // The source: laid as the live set, then moved to *_SOURCE.
            Server.Lay(() =>
                {
                    // Source patient 1 differs from destination patient 10 only by its 8:30 birth
                    // time and its Medicare punctuation, since MedicareCard reduces both numbers
                    // to the digits 2123456701, printed 2123 45670 1; the tests expect it merged
                    // into 10. Patients 2 and 3 are expected appended as 21 and 22, and the
                    // all-blank row 4 is expected to get no row at all.
                    Server.Add(new PatientTable(),
                               new PatientData
                               {
                                   Id = 1, Surname = "Smith", Firstname = "John",
                                   DateOfBirth = new DateTime(1970, 1, 1, 8, 30, 0), MedicareNumber = "2123-456701"
                               },
                               new PatientData
                               {
                                   Id = 2, Surname = "Green", Firstname = "Ann", DateOfBirth = new DateTime(1980, 2, 2),
                                   MedicareNumber = "3000000001", AccountIndex = 9, ProviderIndex = 1, PrivateBalance = 12.5m
                               },
                               new PatientData
                               {
                                   Id = 3, Surname = "Black", Firstname = "Bob", DateOfBirth = new DateTime(1990, 3, 3),
                                   VeteranAffairsNumber = "NX123"
                               },
                               new PatientData { Id = 4 });
                    // Only patient 2 has a Patient2 row here, yet the tests expect rows for both
                    // 21 and 22.
                    Server.Add(new Patient2Table(), new Patient2Data { PatientId = 2 });
                    // The single source provider becomes 3 once it is offset by the destination's
                    // highest index, 2.
                    Server.Add(new ProviderTable(), new ProviderData { Index = 1, Name = "Dr Source" });
                    // Both rows for provider 1 are expected to come through as provider 3, giving
                    // 1, 3, 3; the row for provider 9, which has no provider, is expected dropped.
                    Server.Add(new ProviderPracticeTable(),
                               new ProviderPracticeData { ProviderId = 1 },
                               new ProviderPracticeData { ProviderId = 1 },
                               new ProviderPracticeData { ProviderId = 9 });
                    // The billing indexes 1 and 1 on the first schedule are expected cleared to 0.
                    Server.Add(new ProviderScheduleTable(),
                               new ProviderScheduleData { ProviderId = 1, BillingProvIndex = 1, BillingPracIndex = 1 },
                               new ProviderScheduleData { ProviderId = 1 },
                               new ProviderScheduleData { ProviderId = 9 });
                    // The account ids are expected replaced: 3 by 0, as John keeps destination
                    // patient 10, and 4 by Ann's new account 41. The row for blank patient 4 is
                    // expected not copied.
                    Server.Add(new PatientAppointmentTable(),
                               new PatientAppointmentData { ProviderId = 1, PatientId = 1, AccountId = 3 },
                               new PatientAppointmentData { ProviderId = 1, PatientId = 2, AccountId = 4 },
                               new PatientAppointmentData { ProviderId = 1, PatientId = 4 });
                    Server.Add(new ReferrerTable(), new ReferrerData { Index = 1 }, new ReferrerData { Index = 2 });
                    // Referral 3 points at referrer 7, which the source lacks, so it is expected
                    // dropped.
                    Server.Add(new ReferralTable(),
                               new ReferralData { Id = 1, PatientId = 2, ProviderId = 1, ReferrerId = 2 },
                               new ReferralData { Id = 2, PatientId = 1, ProviderId = 1, ReferrerId = 1 },
                               new ReferralData { Id = 3, PatientId = 3, ProviderId = 1, ReferrerId = 7 });
                    // Letter 1 has a plain name, so its new name is expected to take its stamp
                    // from Date plus Time, 2020-05-06 10:11:12. The file for letter 2 is never
                    // written, so that letter is expected dropped. Letter 3 already has the
                    // generated layout and no Date, so it is expected to keep XYZ and R with the
                    // stamp of DateTime.MinValue.
                    Server.Add(new LetterTable(),
                               new LetterData
                               {
                                   Id = 1, PatientId = 2, ProviderId = 1, ReferrerId = 1, Filename = "ann.doc",
                                   Date = new DateTime(2020, 5, 6), Time = new TimeSpan(10, 11, 12)
                               },
                               new LetterData { Id = 2, PatientId = 1, ProviderId = 1, ReferrerId = 2, Filename = "missing.doc" },
                               new LetterData
                               {
                                   Id = 3, PatientId = 3, ProviderId = 1, ReferrerId = 2,
                                   Filename = "3_1_XYZ_R_20200101120000.rtf"
                               });
                    // The two scans have different extensions, which shows that the extension
                    // follows each file to its new id.
                    Server.Add(new PatientBlobsTable(),
                               new PatientBlobData { Id = 1, PatientId = 2 },
                               new PatientBlobData { Id = 2, PatientId = 1 });
                    // These files are written into the live folders, so ToSource moves them
                    // together with the tables.
                    File.WriteAllText(Path.Combine(MoveFolders.LettersPath, "ann.doc"), "ann");
                    File.WriteAllText(Path.Combine(MoveFolders.LettersPath, "3_1_XYZ_R_20200101120000.rtf"), "bob");
                    File.WriteAllText(Path.Combine(MoveFolders.ScansPath, "1.pdf"), "scan1");
                    File.WriteAllText(Path.Combine(MoveFolders.ScansPath, "2.jpg"), "scan2");
                });
            MoveFolders.ToSource();

            Server.Lay(() =>
                {
                    // The destination's highest ids, 20 for patients and 40 for accounts, fix
                    // where the appended ids start: 21 and 41.
                    Server.Add(new PatientTable(),
                               new PatientData
                               {
                                   Id = 10, Surname = "Smith", Firstname = "John",
                                   DateOfBirth = new DateTime(1970, 1, 1), MedicareNumber = "2123 45670 1"
                               },
                               // The highest id, with every match field blank.
                               new PatientData { Id = 20 });
                    Server.Add(new Patient2Table(), new Patient2Data { PatientId = 10 }, new Patient2Data { PatientId = 20 });
                    Server.Add(new AccountTable(), new AccountData { Id = 30 }, new AccountData { Id = 40 });
                    // With two destination providers, the provider offset is 2.
                    Server.Add(new ProviderTable(), new ProviderData { Index = 1 }, new ProviderData { Index = 2 });
                    Server.Add(new ProviderPracticeTable(), new ProviderPracticeData { ProviderId = 1 });
                    Server.Add(new ProviderScheduleTable(), new ProviderScheduleData { ProviderId = 2 });
                    Server.Add(new PatientAppointmentTable(),
                               new PatientAppointmentData { ProviderId = 1, PatientId = 10 },
                               new PatientAppointmentData { ProviderId = 2, PatientId = 20 });
                    // Referrer 5 and referral 100 are the highest ids, so the source's referrers
                    // follow as 6 and 7 and its referrals as 101 and 102.
                    Server.Add(new ReferrerTable(), new ReferrerData { Index = 5 });
                    Server.Add(new ReferralTable(), new ReferralData { Id = 100, PatientId = 10, ProviderId = 1, ReferrerId = 5 });
                    // Letter 50 is the highest letter id, so the moved letters are expected as 51
                    // and 52.
                    Server.Add(new LetterTable(), new LetterData { Id = 50 });
                    // Scan 8 makes the new scan ids start at 9.
                    Server.Add(new PatientBlobsTable(), new PatientBlobData { Id = 8, PatientId = 10 });
                    File.WriteAllText(Path.Combine(MoveFolders.ScansPath, "8.pdf"), "scan8");
                });

            // The merge runs only here. Its console text is kept for the end-state test.
            Output = Server.RunMain();
        }

        public string BasePath { get; }

        public string Output { get; }

        public void Dispose()
        {
            // Removes the source and the destination together, after every test in the class has
            // run.
            Directory.Delete(BasePath, true);
        }
    }
}
