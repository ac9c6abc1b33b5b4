/*
 * Merges one patient dataset into another: it reads patients, providers, schedules, appointments,
 * referrers, referrals, letters and scans from the source set and appends them to the destination
 * set with their ids remapped. Main drives every step in a fixed order. Each step's reads or
 * writes sit between a MoveFolders From… call and a matching To… call, and that pair decides
 * whether the table classes see source or destination data. Patients are matched on a key of
 * surname, first name, birth date, MedicareNumber and VeteranAffairsNumber. Unmatched patients get
 * ids above the destination maximum, and providers, referrers and referrals are shifted by the
 * destination maximum. Later steps depend on maps built earlier (patient ids, provider ids,
 * referrer ids, new patient accounts), so the steps cannot be reordered freely.
 */
namespace ImportAndMergeFendavexDatabases
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using APS.Objects.ParadoxTables;
    using APS.Objects.Tables;
    using APS.Utilities;

    #endregion

    /// <summary>
    /// Holds the merge as static helpers; each helper opens its own DatabaseConnection and table
    /// objects and disposes them before returning, so no connection outlives a step.
    /// </summary>
    internal class Program
    {
        #region Methods

        /// <summary>
        /// Groups patient ids by their five-field match key, so patients with identical details
        /// share one list; Main uses the result to pair source patients with destination patients.
        /// </summary>
        private static Dictionary<PatientMatchData, List<int>>
            ReadPatientMatchData(bool removeBlanks = true)
        {
            var ret =
                new Dictionary<PatientMatchData, List<int>>();

            // Compared with == below, so blank detection depends on PatientMatchData's equality,
            // as does its use as a dictionary key.
            PatientMatchData blankData =
                PatientMatchData.Blank;

            using (new DatabaseConnection())
            {
                using (var patTable = new PatientTable())
                {
                    PatientData patData = new PatientData();

                    // ReadNextRow fills patData in place through ref, and the loop ends when it
                    // returns false after the last row.
                    while (patTable.ReadNextRow(ref patData))
                    {
                        var matchData =
                            new PatientMatchData(patData.Surname,
                                                 patData.Firstname,
                                                 patData.DateOfBirth,
                                                 patData.MedicareNumber,
                                                 patData.VeteranAffairsNumber);

                        // With removeBlanks, patients whose five match fields equal the blank key
                        // are left out entirely, so they never reach the id maps built in Main.
                        if (removeBlanks
                            && matchData == blankData)
                        {
                            continue;
                        }

                        // Ids are added in table read order, e.g. two rows for the same person
                        // with ids 14 then 52 give the list [14, 52].
                        if (ret.ContainsKey(matchData))
                        {
                            ret[matchData].Add(patData.Id);
                        }
                        else
                        {
                            ret.Add(matchData,
                                    new List<int>
                                    {
                                        patData.Id
                                    });
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns, for each requested id, the patient row paired with its Patient2 row, walking
        /// both tables in one forward pass like a merge join.
        /// </summary>
        private static Dictionary<int, Tuple<PatientData, Patient2Data>>
            ReadPatientData(HashSet<int> patientIdsToRead)
        {
            var ret =
                new Dictionary<int, Tuple<PatientData, Patient2Data>>();

            using (new DatabaseConnection())
            {
                using (var patTable = new PatientTable())
                {
                    using (var pat2Table = new Patient2Table())
                    {
                        PatientData patData = new PatientData();
                        Patient2Data pat2Data = new Patient2Data();

                        while (patTable.ReadNextRow(ref patData))
                        {
                            int id =
                                patData.Id;

                            // Rows not requested are skipped without advancing the Patient2 table;
                            // the inner loop below catches up when the next requested id arrives.
                            if (!patientIdsToRead.Contains(id))
                            {
                                continue;
                            }

                            // Advances the Patient2 cursor until it reaches or passes the current
                            // id. This needs both tables to come back in ascending patient id
                            // order: with wanted ids 3 and 7 and Patient2 rows 1, 3, 5, 7, id 3
                            // stops on row 3 and id 7 reads rows 5 then 7. A Patient2 row once
                            // passed is not revisited.
                            while (pat2Data.PatientId < id
                                   && pat2Table.ReadNextRow(ref pat2Data))
                            {
                            }

                            // Clears the account, provider, practice, extras, third party and
                            // deferred billing links and all three balances, so none of these
                            // values are carried into the destination; AppendNewPatients later
                            // assigns a fresh account index.
                            patData.AccountIndex = 0;
                            patData.ProviderIndex = 0;
                            patData.PracticeIndex = 0;
                            patData.PrivateBalance = 0;
                            patData.MedicareBalance = 0;
                            patData.VeteranAffairsBalance = 0;
                            patData.ExtrasIndex = 0;
                            patData.ThirdParty = 0;
                            patData.DeferredBilling = 0;
                            // NewDate becomes today's date with no time part.
                            patData.NewDate = DateTime.Now.Date;

                            // If no Patient2 row has this id, because the cursor passed it or the
                            // table ended, an empty Patient2Data carrying only the id is used so
                            // every returned patient has a pair.
                            Patient2Data setPat2Data = pat2Data.PatientId == id
                                           ? pat2Data
                                           : new Patient2Data
                                             {
                                                 PatientId = id
                                             };

                            // Indexer assignment, so a repeated patient id keeps the last row
                            // read.
                            ret[id] =
                                Tuple.Create(patData, setPat2Data);
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Appends each prepared patient with its Patient2 row and a new account row. It reports
        /// through newPatIdAccIdMap the account id given to each patient id. Patient ids must
        /// already be in the destination's id space, as Main assigns them in step 6.
        /// </summary>
        private static void AppendNewPatients(List<Tuple<PatientData, Patient2Data>>
                                                      newPatientData,
                                              out Dictionary<int, int>
                                                      newPatIdAccIdMap)
        {
            newPatIdAccIdMap =
                new Dictionary<int, int>();

            using (new DatabaseConnection())
            {
                // find the last patient account index.
                int lastAccIdNo = 0;
                using (var accTable = new AccountTable())
                {
                    AccountData accData =
                        new AccountData();

                    // Full scan for the largest account Id; with an empty table it stays 0 and
                    // numbering starts at 1.
                    while (accTable.ReadNextRow(ref accData))
                    {
                        if (lastAccIdNo < accData.Id)
                        {
                            lastAccIdNo = accData.Id;
                        }
                    }
                }

                using (var patTable = new PatientTable())
                {
                    using (var pat2Table = new Patient2Table())
                    {
                        using (var accTable = new AccountTable())
                        {
                            foreach (var setPatData
                                     in
                                     newPatientData)
                            {
                                PatientData patData = setPatData.Item1;
                                Patient2Data pat2Data = setPatData.Item2;

                                // Account data is built from the patient before its AccountIndex
                                // is set, and its Id is overwritten just below.
                                var accData =
                                    Patient.GenerateAccountDataFromPatientData(patData);

                                // Pre-increment gives consecutive ids after the largest existing
                                // one, e.g. a largest id of 120 and three patients gives 121, 122,
                                // 123; each patient row and its account row share that number.
                                patData.AccountIndex =
                                    ++lastAccIdNo;
                                accData.Id =
                                    patData.AccountIndex;

                                // Keyed by the patient's new id, which is the id Main later looks
                                // up for appointments and scans.
                                newPatIdAccIdMap[patData.Id] =
                                    accData.Id;

                                // All three rows for a patient are appended in the same iteration,
                                // keeping the three tables in step.
                                patTable.AppendRow(patData);
                                pat2Table.AppendRow(pat2Data);
                                accTable.AppendRow(accData);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads every provider and every provider-practice row, then groups practices under the
        /// provider whose Index equals their ProviderId. A provider with no practices gets an empty
        /// list, and practice rows naming no provider are dropped.
        /// </summary>
        private static Dictionary<ProviderData, List<ProviderPracticeData>>
            ReadProviderPractices()
        {
            var ret =
                new Dictionary<ProviderData, List<ProviderPracticeData>>();

            using (new DatabaseConnection())
            {
                List<ProviderData> provDatas;
                List<ProviderPracticeData> provPracDatas;

                // Both tables are read in full and closed before grouping, so the grouping below
                // runs only in memory.
                using (var provTable = new ProviderTable())
                {
                    provDatas =
                        provTable.ReadAll();
                }

                using (var provPracTable = new ProviderPracticeTable())
                {
                    provPracDatas =
                        provPracTable.ReadAll();
                }

                foreach (ProviderData provDat in provDatas)
                {
                    // Dictionary.Add throws on a duplicate key, so two ProviderData values that
                    // compare equal end the run. Each provider scans the whole practice list,
                    // giving providers × practices comparisons.
                    ret.Add(provDat,
                            provPracDatas.Where(pP => pP.ProviderId == provDat.Index).ToList());
                }
            }

            return ret;
        }

        /// <param name="newProvDatas">ProviderData with updated indices.</param>
        /// <param name="newProvPracDatas">
        /// ProviderPracticeData with updated indices to match newProvDatas.
        /// </param>
        private static void AppendNewProviderPractices(List<ProviderData> newProvDatas,
                                                       List<ProviderPracticeData>
                                                               newProvPracDatas)
        {
            // Providers are appended before their practice rows, so the practices' ProviderId
            // values point at rows already written.
            using (new DatabaseConnection())
            {
                using (var provTable = new ProviderTable())
                {
                    foreach (ProviderData newProvData in newProvDatas)
                    {
                        provTable.AppendRow(newProvData);
                    }
                }

                using (var ppTable = new ProviderPracticeTable())
                {
                    foreach (ProviderPracticeData setProvPracDatum in newProvPracDatas)
                    {
                        ppTable.AppendRow(setProvPracDatum);
                    }
                }
            }
        }

        /// <summary>
        /// The table and connection are disposed as the return leaves the using blocks, after
        /// ReadAll has built the list; the other Read methods below work the same way.
        /// </summary>
        private static List<ProviderScheduleData>
            ReadProviderSchedules()
        {
            using (new DatabaseConnection())
            {
                using (var schTable = new ProviderScheduleTable())
                {
                    return
                        schTable.ReadAll();
                }
            }
        }

        private static List<PatientAppointmentData>
            ReadPatientAppointments()
        {
            using (new DatabaseConnection())
            {
                using (var appTable = new PatientAppointmentTable())
                {
                    return
                        appTable.ReadAll();
                }
            }
        }

        /// <summary>
        /// Appends rows in list order; provider, patient and account ids are expected to be already
        /// remapped by Main.
        /// </summary>
        private static void AppendNewAppointments(List<PatientAppointmentData>
                                                          newAppointments)
        {
            using (new DatabaseConnection())
            {
                using (var appTable = new PatientAppointmentTable())
                {
                    foreach (PatientAppointmentData newAppointment
                             in
                             newAppointments)
                    {
                        appTable.AppendRow(newAppointment);
                    }
                }
            }
        }

        private static void AppendNewSchedules(List<ProviderScheduleData>
                                                       newSchedules)
        {
            using (new DatabaseConnection())
            {
                using (var schTable = new ProviderScheduleTable())
                {
                    foreach (ProviderScheduleData newSchedule in newSchedules)
                    {
                        schTable.AppendRow(newSchedule);
                    }
                }
            }
        }

        private static void AppendNewReferrers(List<ReferrerData> newReferrers)
        {
            using (new DatabaseConnection())
            {
                using (var refTable = new ReferrerTable())
                {
                    foreach (var referrerData in newReferrers)
                    {
                        refTable.AppendRow(referrerData);
                    }
                }
            }
        }

        private static void AppendNewReferrals(List<ReferralData> newReferrals)
        {
            using (new DatabaseConnection())
            {
                using (var refTable = new ReferralTable())
                {
                    foreach (var referralData in newReferrals)
                    {
                        refTable.AppendRow(referralData);
                    }
                }
            }
        }

        /// <summary>
        /// Main calls this twice: once with the source set active to get the rows to copy, and once
        /// with the destination set active only to find its largest Id.
        /// </summary>
        private static List<ReferralData> ReadReferrals()
        {
            using (new DatabaseConnection())
            {
                using (var refTable = new ReferralTable())
                {
                    return
                        refTable.ReadAll();
                }
            }
        }

        /// <summary>
        /// Like ReadReferrals, this serves both for the source rows to copy and for the
        /// destination's largest Index.
        /// </summary>
        private static List<ReferrerData> ReadReferrers()
        {
            using (new DatabaseConnection())
            {
                using (var refTable = new ReferrerTable())
                {
                    return
                        refTable.ReadAll();
                }
            }
        }

        /// <summary>
        /// Letter rows arrive with Id 0 and filenames already pointing at files moved in step 15.
        /// </summary>
        private static void AppendNewLetters(List<LetterData> newLetters)
        {
            using (new DatabaseConnection())
            {
                using (var ltTable = new LetterTable())
                {
                    foreach (LetterData newLetter in newLetters)
                    {
                        ltTable.AppendRow(newLetter);
                    }
                }
            }
        }

        private static List<LetterData> ReadLetters()
        {
            using (new DatabaseConnection())
            {
                using (var ltTable = new LetterTable())
                {
                    return
                        ltTable.ReadAll();
                }
            }
        }

        /// <summary>
        /// Reads blob rows only; the scan files themselves are located later through
        /// PatientBlob.GetFullPath.
        /// </summary>
        private static List<PatientBlobData> ReadScans()
        {
            using (new DatabaseConnection())
            {
                using (var blbTable = new PatientBlobsTable())
                {
                    return
                        blbTable.ReadAll();
                }
            }
        }

        /// <summary>
        /// Runs the merge as eighteen numbered steps. An exception in any step skips all remaining
        /// steps and is printed, and nothing here undoes rows or files already written by earlier
        /// steps.
        /// </summary>
        private static void Main(string[] args)
        {
            try
            {
                Console.WriteLine(@"Import and Merge Fendavex Databases.");
                Console.WriteLine(@"Prerequisites. The DATA/LETTERS/SCANS folders for the source "
                                  + @"(imported) and destination (current) datasets should be in "
                                  + @"the root of your server FENDAVEX32BNT. The source folders "
                                  + @"should be postfixed with '_SOURCE' i.e. DATA_SOURCE etc. "
                                  + @"You must have updated both to the same version of "
                                  + "Fendavex.");
                Console.WriteLine(@"Press ENTER to continue or close this window to abort.");
                // Blocks until ENTER so the prerequisites can be read before any folder is
                // touched.
                Console.ReadLine();

                // These checks run before any folder is moved, and any exception they raise lands
                // in the catch at the end.
                MoveFolders.CheckBaseFoldersExist();
                MoveFolders.CheckSourceFoldersExist();
                MoveFolders.CheckDestinationFoldersDontExist();

                // deferred to source datasets so don't have to modify the IO helper functions.
                // everything is always read as the source set, and written as the destination set.
                MoveFolders.ToDestination();
                Console.WriteLine(@"Step 1. Split out the data for only the providers you want to"
                                  + @" merge to the destination dataset.");
                MoveFolders.FromSource();
                Dictionary<ProviderData, List<ProviderPracticeData>> sourceProvDat =
                    ReadProviderPractices();
                // The split dialog opens only when the source has more than one provider. If it is
                // cancelled or fails, a message is printed and the merge carries on with all
                // source providers.
                if (sourceProvDat.Count() > 1)
                {
                    var splitProv = new SplitProvider2.Form1();
                    if (splitProv.ShowDialog() != DialogResult.OK)
                    {
                        Console.WriteLine(@"Could not split providers, user cancelled or an error "
                                          + @"occurred.");
                    }
                }

                MoveFolders.ToSource();
                Console.WriteLine(@"Step 2. Reading the source patients in to memory.");
                MoveFolders.FromSource();
                // Blank source patients are dropped here through the default removeBlanks, so they
                // get no entry in mapPatientMatches, and their appointments, referrals, letters
                // and scans are skipped later.
                Dictionary<PatientMatchData, List<int>> sourcePats =
                    ReadPatientMatchData();
                // Largest source id over all groups; Enumerable.Max throws on an empty sequence,
                // so a source with no non-blank patients ends the run in the catch.
                int sourceMaxId =
                    sourcePats.Max(kvp => kvp.Value.Max());

                MoveFolders.ToSource();
                Console.WriteLine(@"Step 3. Read the destination patients in to memory.");
                MoveFolders.FromDestination();
                // Blank destination patients are kept so that the highest id below counts them.
                Dictionary<PatientMatchData, List<int>> destPats =
                    ReadPatientMatchData(false);
                // Starting point for new ids in step 6; it throws like the one above if the
                // destination has no patients.
                int destMaxId =
                    destPats.Max(kvp => kvp.Value.Max());

                MoveFolders.ToDestination();
                Console.WriteLine(@"Step 4. Mapping source and destination matching patients.");
                // Maps every non-blank source patient id to a destination id, with 0 meaning no
                // match yet; step 6 replaces each 0 with a new id. Every later step that carries a
                // patient id reads this map.
                var mapPatientMatches =
                    new Dictionary<int, int>();

                int totalMatches =
                    0;

                foreach (
                    KeyValuePair<PatientMatchData, List<int>> kvp
                    in
                    sourcePats)
                {
                    PatientMatchData pmd = kvp.Key;
                    List<int> patIds = kvp.Value;

                    List<int> destMatches;

                    int matchedPatId =
                        0;
                    // Only an exact key match counts; any difference in any of the five fields
                    // makes the source patient a new patient.
                    if (destPats.TryGetValue(pmd,
                                             out destMatches))
                    {
                        // When several destination patients share the key, the last one read wins,
                        // e.g. source ids [5, 9] and destination ids [12, 40] under the same key
                        // map both 5 and 9 to 40. The list is never empty, because
                        // ReadPatientMatchData creates each list with one id.
                        matchedPatId =
                            destMatches.Any()
                                ? destMatches.Last()
                                : 0;

                        // Counts matched keys, not matched patients.
                        ++totalMatches;
                    }

                    foreach (int patId in patIds)
                    {
                        mapPatientMatches[patId] =
                            matchedPatId;
                    }
                }

                Console.WriteLine(@"Step 5. Reading the source patient data not in the destination.");
                MoveFolders.FromSource();
                // The ids still set to 0 by step 4 are the source patients whose full rows must be
                // copied.
                var unmatchedPatIds =
                    new HashSet<int>(mapPatientMatches.Where(kvp => kvp.Value == 0)
                                                      .Select(kvp => kvp.Key));

                // Read while the source set is active, so these rows still carry source ids.
                Dictionary<int, Tuple<PatientData, Patient2Data>>
                        missingPatData =
                    ReadPatientData(unmatchedPatIds);

                MoveFolders.ToSource();
                Console.WriteLine(@"Step 6. Assigning the missing patients new Ids.");
                var newPatsPatientData =
                    new List<Tuple<PatientData, Patient2Data>>();

                // New ids continue from the destination's largest id, which includes the blank
                // patients kept in step 3.
                int runningId =
                    destMaxId;

                // Enumerates a snapshot because the loop writes new ids back into
                // mapPatientMatches.
                foreach (
                    KeyValuePair<int, int> kvp
                    in
                    mapPatientMatches.ToList())
                {
                    int patId =
                        kvp.Key;
                    int newPatId =
                        kvp.Value;

                    // Matched ids already hold a destination id and are left as they are.
                    if (newPatId > 0)
                    {
                        continue;
                    }

                    // Chained assignment bumps runningId and takes the new value, e.g. a destMaxId
                    // of 500 gives 501, then 502, in the map's enumeration order.
                    newPatId =
                        runningId =
                        runningId + 1;

                    mapPatientMatches[patId] =
                        newPatId;

                    Tuple<PatientData, Patient2Data> setPatData;

                    // An id absent from missingPatData still keeps its new id in the map, but no
                    // patient row is appended for it.
                    if (missingPatData.TryGetValue(patId,
                                                   out setPatData))
                    {
                        PatientData patData =
                            setPatData.Item1;
                        Patient2Data pat2Data =
                            setPatData.Item2;

                        // Both rows are renumbered to the new id, and a new tuple is built from
                        // the edited locals because Tuple items are read-only properties.
                        patData.Id =
                            newPatId;
                        pat2Data.PatientId =
                            newPatId;

                        newPatsPatientData.Add(Tuple.Create(patData,
                                                            pat2Data));
                    }
                }

                Console.WriteLine(@"Step 7. Append the missing patients to the destination dataset.");
                MoveFolders.FromDestination();
                Dictionary<int, int> newPatIdAccIdMap;
                // The patient ids are already final here, so AppendNewPatients only has to number
                // the accounts.
                AppendNewPatients(newPatsPatientData,
                                  out newPatIdAccIdMap);

                MoveFolders.ToDestination();
                Console.WriteLine(@"Step 8. Read the source provider practices.");
                MoveFolders.FromSource();
                // Read again because the first read in step 1 happened before the split dialog
                // ran.
                sourceProvDat =
                    ReadProviderPractices();

                MoveFolders.ToSource();
                Console.WriteLine(@"Step 9. Write the new provider practice details.");
                MoveFolders.FromDestination();
                Dictionary<ProviderData, List<ProviderPracticeData>>
                        destProvData =
                    ReadProviderPractices();

                // Destination provider indices are read with the destination set active; Max
                // throws if the destination has no providers.
                int maxProviderId =
                    destProvData.Max(kvp => (int) kvp.Key.Index);
                var provIndexMap =
                    new Dictionary<int, int>();
                var newProvData =
                    new List<ProviderData>();
                var newProvPracData =
                    new List<ProviderPracticeData>();

                foreach (
                    KeyValuePair<ProviderData, List<ProviderPracticeData>>
                            kvp
                    in
                    sourceProvDat.ToList())
                {
                    // Built in memory, written to disk by AppendNewProviderPractices at the end.

                    ProviderData provData =
                        kvp.Key;
                    List<ProviderPracticeData> provPracDatas =
                        kvp.Value;

                    // Providers are shifted, not renumbered: new index = old index + destination
                    // maximum, e.g. a maximum of 4 turns source providers 1 and 2 into 5 and 6.
                    // Distinct source indices stay distinct, and positive ones land above every
                    // destination index.
                    int oldProvId =
                        (int) provData.Index;
                    int newProvIndex =
                        oldProvId + maxProviderId;

                    // provIndexMap is the old-to-new provider table that steps 11, 13 and 15 use
                    // to keep or drop rows.
                    provIndexMap[oldProvId] =
                        newProvIndex;

                    provData.Index =
                        newProvIndex;

                    newProvData.Add(provData);

                    // Each practice row of this provider is pointed at the new index; its other
                    // fields are copied unchanged.
                    foreach (ProviderPracticeData provPracDat in provPracDatas)
                    {
                        ProviderPracticeData setProvPracDatum =
                            provPracDat;
                        setProvPracDatum.ProviderId =
                            newProvIndex;

                        newProvPracData.Add(setProvPracDatum);
                    }
                }

                AppendNewProviderPractices(newProvData,
                                           newProvPracData);

                MoveFolders.ToDestination();
                Console.WriteLine(@"Step 10. Read the schedules and appointments from source.");
                MoveFolders.FromSource();
                List<ProviderScheduleData> provSchedules =
                    ReadProviderSchedules();
                List<PatientAppointmentData> patAppointments =
                    ReadPatientAppointments();

                MoveFolders.ToSource();
                Console.WriteLine(@"Step 11. Write the schedules and appointments to destination.");
                MoveFolders.FromDestination();
                var newSchedules =
                    new List<ProviderScheduleData>();

                // Only schedules whose provider was carried over in step 9 are kept.
                foreach (ProviderScheduleData setSchDatum in provSchedules)
                {
                    int eProvId =
                        (int) setSchDatum.ProviderId;

                    if (!provIndexMap.ContainsKey(eProvId))
                    {
                        continue;
                    }

                    int nProvId =
                        provIndexMap[eProvId];

                    ProviderScheduleData copySch =
                        setSchDatum;

                    copySch.ProviderId =
                        nProvId;
                    // The billing provider and practice links are cleared rather than remapped.
                    copySch.BillingProvIndex =
                        0;
                    copySch.BillingPracIndex =
                        0;

                    newSchedules.Add(copySch);
                }

                var newAppointments =
                    new List<PatientAppointmentData>();

                // An appointment is kept only when both its provider and its patient have a
                // mapping, so appointments of blank source patients are dropped.
                foreach (PatientAppointmentData setAppDatum in patAppointments)
                {
                    int eProvId =
                        (int) setAppDatum.ProviderId;

                    if (!provIndexMap.ContainsKey(eProvId))
                    {
                        continue;
                    }

                    int nProvId =
                        provIndexMap[eProvId];

                    int ePatId =
                        (int) setAppDatum.PatientId;

                    if (!mapPatientMatches.ContainsKey(ePatId))
                    {
                        continue;
                    }

                    int nPatId =
                        mapPatientMatches[ePatId];

                    // Only patients appended in step 7 have an entry in newPatIdAccIdMap, so
                    // appointments of patients matched to an existing destination patient get
                    // account 0.
                    int accountId =
                        0;
                    if (newPatIdAccIdMap.ContainsKey(nPatId))
                    {
                        accountId =
                            newPatIdAccIdMap[nPatId];
                    }

                    PatientAppointmentData copyApp =
                        setAppDatum;
                    copyApp.ProviderId =
                        nProvId;
                    copyApp.PatientId =
                        nPatId;
                    copyApp.AccountId =
                        accountId;

                    newAppointments.Add(copyApp);
                }

                // Schedules are written before appointments, both with the destination set active
                // from the FromDestination above.
                AppendNewSchedules(newSchedules);
                AppendNewAppointments(newAppointments);

                MoveFolders.ToDestination();
                Console.WriteLine(@"Step 12. Read the referrers and referrals from source.");
                MoveFolders.FromSource();
                List<ReferrerData> referrers =
                    ReadReferrers();
                List<ReferralData> referrals =
                    ReadReferrals();

                MoveFolders.ToSource();
                Console.WriteLine(@"Step 13. Write the referrers and referrals to destination.");
                MoveFolders.FromDestination();
                // Called with the destination set active, so these maxima are the destination's;
                // Max throws if either destination table is empty.
                int maxReferrerId =
                    ReadReferrers().Max(refDat => (int) refDat.Index);

                int maxReferralId =
                    ReadReferrals().Max(refDat => (int) refDat.Id);

                var newReferrals =
                    new List<ReferralData>();

                var newReferrers =
                    new List<ReferrerData>();

                var referrerIdMap =
                    new Dictionary<int, int>();

                // Every source referrer is copied and shifted by the destination maximum, e.g. a
                // maximum of 30 turns referrer 7 into 37. Add throws if two source referrers share
                // an Index.
                foreach (ReferrerData refDat in referrers)
                {
                    long oldRefId =
                        refDat.Index;
                    int newRefId =
                        (int) oldRefId + maxReferrerId;

                    referrerIdMap.Add((int) oldRefId,
                                      newRefId);

                    ReferrerData copy =
                        refDat;
                    copy.Index =
                        newRefId;

                    newReferrers.Add(copy);
                }

                // A referral is kept only when its provider, patient and referrer were all mapped;
                // its own Id is then shifted by the destination referral maximum in the same way.
                foreach (ReferralData setRefDat in referrals)
                {
                    int oldProviderId =
                        (int) setRefDat.ProviderId;

                    if (!provIndexMap.ContainsKey(oldProviderId))
                    {
                        // must have been an empty ID. ignore it.
                        continue;
                    }

                    int newProviderId =
                        provIndexMap[oldProviderId];

                    int oldPatientId =
                        (int) setRefDat.PatientId;

                    if (!mapPatientMatches.ContainsKey(oldPatientId))
                    {
                        // must have been an empty ID. ignore it.
                        continue;
                    }

                    int newPatientId =
                        mapPatientMatches[oldPatientId];

                    long setReferrerId =
                        setRefDat.ReferrerId;

                    if (!referrerIdMap.ContainsKey((int) setReferrerId))
                    {
                        // must have been an empty ID. ignore it.
                        continue;
                    }

                    int newReferrerId =
                        referrerIdMap[(int) setReferrerId];

                    long setRefId =
                        setRefDat.Id;
                    int newRefId =
                        (int) setRefId + maxReferralId;

                    ReferralData copy =
                        setRefDat;
                    copy.Id =
                        newRefId;
                    copy.PatientId =
                        newPatientId;
                    copy.ProviderId =
                        newProviderId;
                    copy.ReferrerId =
                        newReferrerId;

                    newReferrals.Add(copy);
                }

                // Referrals are written before referrers, and both lists are complete in memory by
                // this point.
                AppendNewReferrals(newReferrals);
                AppendNewReferrers(newReferrers);

                MoveFolders.ToDestination();
                Console.WriteLine(@"Step 14. Read the letters from source.");
                MoveFolders.FromSource();
                List<LetterData> letters =
                    ReadLetters();

                // Pairs each letter whose file was moved out of the source folders with the
                // temporary path that now holds the file.
                var lettersToFilenames =
                    new Dictionary<PatientLetterExtendedData,
                            string>();

                foreach (LetterData ltDat in letters)
                {
                    string fullPath =
                        Letter.GetFullPath(ltDat.Filename);

                    // Rows whose file is missing are not carried over at all.
                    if (!File.Exists(fullPath))
                    {
                        continue;
                    }

                    string ext =
                        Path.GetExtension(fullPath);

                    bool isReview =
                        Letter.GetIsReviewLetter(ltDat);

                    // The template code is read from the letter file, and a blank result falls
                    // back to a fixed code so that step 15 can still generate a filename.
                    string templateCode =
                        Letter.GetLetterCode(fullPath);
                    if (String.IsNullOrWhiteSpace(templateCode))
                    {
                        templateCode = "A";
                    }

                    var extendedData =
                        new PatientLetterExtendedData();
                    extendedData.LetterData =
                        ltDat;
                    extendedData.IsReviewLetter =
                        isReview;
                    extendedData.TemplateCode =
                        templateCode;

                    // GetTempFileName creates an empty file to reserve a unique name. Deleting it
                    // and appending the letter's extension gives a free path, and the file is
                    // moved there before the switch to the destination set.
                    string tempFile =
                        Path.GetTempFileName();
                    File.Delete(tempFile);
                    string tempFileExt =
                        tempFile + ext;

                    try
                    {
                        // A failed move skips this letter, and its file stays where it was.
                        File.Move(fullPath, tempFileExt);
                    }
                    catch
                    {
                        continue;
                    }

                    lettersToFilenames.Add(extendedData,
                                           tempFileExt);
                }

                MoveFolders.ToSource();
                Console.WriteLine(@"Step 15. Write the letters to destination.");
                MoveFolders.FromDestination();
                var newLetters =
                    new List<LetterData>();

                foreach (var kvp
                         in
                         lettersToFilenames)
                {
                    PatientLetterExtendedData extendedData =
                        kvp.Key;
                    LetterData ltDat =
                        extendedData.LetterData;
                    string templateCode =
                        extendedData.TemplateCode;
                    bool isReview =
                        extendedData.IsReviewLetter;
                    // Date and time are combined into one DateTime for filename generation, which
                    // takes it by ref.
                    DateTime ltDateTime =
                        ltDat.Date.ToDateTime()
                              .Add(ltDat.Time);

                    int oldProvId =
                        (int) ltDat.ProviderId;
                    int newProvId;

                    // A letter is kept only when its provider, patient and referrer all have
                    // mappings.
                    if (provIndexMap.ContainsKey(oldProvId))
                    {
                        newProvId =
                            provIndexMap[oldProvId];
                    }
                    else
                    {
                        continue;
                    }

                    int oldPatId =
                        (int) ltDat.PatientId;
                    int newPatId;

                    if (mapPatientMatches.ContainsKey(oldPatId))
                    {
                        newPatId =
                            mapPatientMatches[oldPatId];
                    }
                    else
                    {
                        continue;
                    }

                    long refId =
                        ltDat.ReferrerId;
                    int newRefId;

                    if (referrerIdMap.ContainsKey((int) refId))
                    {
                        newRefId =
                            referrerIdMap[(int) refId];
                    }
                    else
                    {
                        continue;
                    }

                    // Id is cleared before appending, as the scan rows below are.
                    ltDat.Id =
                        0;
                    ltDat.PatientId =
                        newPatId;
                    ltDat.ProviderId =
                        newProvId;
                    ltDat.ReferrerId =
                        newRefId;

                    string tempFileExt =
                        kvp.Value;
                    string ext =
                        Path.GetExtension(tempFileExt);

                    // The new name is built from the destination patient and provider ids, the
                    // template code and the letter's date and time.
                    string newFilename =
                        Letters.GenerateFilename(newPatId,
                                                 newProvId,
                                                 templateCode,
                                                 isReview,
                                                 ref ltDateTime);
                    // If the generated name has no extension, the original file's extension,
                    // carried on the temporary path, is added.
                    if (String.IsNullOrWhiteSpace(Path.GetExtension(newFilename)))
                    {
                        newFilename =
                            Path.ChangeExtension(newFilename,
                                                 ext);
                    }
                    // File.Move throws if newFilename already exists, which ends the run in the
                    // catch.
                    File.Move(tempFileExt,
                              newFilename);

                    // Stores the new name on the row before it is queued for appending.
                    Letter.SetFilename(ref ltDat,
                                       newFilename);

                    newLetters.Add(ltDat);
                }

                // All letter rows are appended in one batch after every letter file has been
                // moved.
                AppendNewLetters(newLetters);

                MoveFolders.ToDestination();
                Console.WriteLine(@"Step 16. Read scans from source.");
                MoveFolders.FromSource();
                List<PatientBlobData> scans =
                    ReadScans();

                var scansToFilenames =
                    new Dictionary<PatientBlobData, string>();

                foreach (PatientBlobData blbDat in scans)
                {
                    // Scan files are located from the blob row itself rather than from a filename
                    // column.
                    string fullPath =
                        PatientBlob.GetFullPath(blbDat);

                    if (!File.Exists(fullPath))
                    {
                        continue;
                    }

                    string ext =
                        Path.GetExtension(fullPath);

                    // Uses the same temporary-name scheme as letters: the scan is moved out before
                    // the switch to the destination set, and a failed move skips the scan.
                    string tempFile =
                        Path.GetTempFileName();
                    File.Delete(tempFile);
                    string tempFileExt =
                        tempFile + ext;

                    try
                    {
                        File.Move(fullPath,
                                  tempFileExt);
                    }
                    catch
                    {
                        continue;
                    }

                    scansToFilenames.Add(blbDat,
                                         tempFileExt);
                }

                MoveFolders.ToSource();
                Console.WriteLine(@"Step 17. Write scans to destination.");
                MoveFolders.FromDestination();
                // Scans are appended inline because each row must be re-read after appending
                // before its file can be named.
                using (new DatabaseConnection())
                {
                    using (
                            var blbTable
                            =
                            new PatientBlobsTable
                                    ())
                    {
                        foreach (var kvp
                                 in
                                 scansToFilenames)
                        {
                            PatientBlobData blbDat =
                                kvp.Key;
                            int oldPatId =
                                (int) blbDat.PatientId;

                            int newPatId;

                            // Scans of unmapped patients, such as blank source patients, are
                            // skipped.
                            if (mapPatientMatches.ContainsKey(oldPatId))
                            {
                                newPatId =
                                    mapPatientMatches[oldPatId];
                            }
                            else
                            {
                                continue;
                            }

                            // As with appointments, only patients added in step 7 get a non-zero
                            // account id.
                            int accountId =
                                0;
                            if (newPatIdAccIdMap.ContainsKey(newPatId))
                            {
                                accountId =
                                    newPatIdAccIdMap[newPatId];
                            }

                            PatientBlobData copy =
                                blbDat;
                            copy.Id =
                                0; //auto
                            copy.PatientId =
                                newPatId;
                            // The account id is stored in Spare3 on the scan row.
                            copy.Spare3 =
                                accountId;

                            // The file is moved only when the row was appended.
                            if (blbTable.AppendRow(copy))
                            {
                                // update the copy (copy by value only appended to the db).
                                blbTable.ReadCurrentRow(ref copy);

                                string tempFileExt =
                                    kvp.Value;

                                string ext =
                                    Path.GetExtension(tempFileExt);

                                // Built from the re-read row, so any value set during the append,
                                // such as a replacement for the Id of 0 above, is reflected in the
                                // path.
                                string newFilename =
                                    PatientBlob.GetFullPath(copy);

                                if (String.IsNullOrWhiteSpace(Path.GetExtension(newFilename)))
                                {
                                    newFilename =
                                        Path.ChangeExtension(newFilename,
                                                             ext);
                                }

                                // Throws if the target already exists, which ends the run.
                                File.Move(tempFileExt,
                                          newFilename);
                            }
                        }
                    }
                }

                MoveFolders.ToDestination();
                Console.WriteLine(@"Step 18. Fix up the indices.");

                MoveFolders.FromDestination();
                // Indexes.UpdateAll runs once, with the destination set active, after every append
                // is done.
                using (new DatabaseConnection())
                {
                    Indexes.UpdateAll();
                }

                // The run ends on FromDestination, the same state every destination step worked
                // in.
                MoveFolders.ToDestination();

                MoveFolders.FromDestination();

                Console.WriteLine(@"Finished.");
            }
            catch (Exception ex)
            {
                // Prints the full exception, stack trace included, then falls through to the final
                // prompt.
                Console.WriteLine($"Error: {ex}");
            }

            Console.WriteLine(@"Press ENTER to quit.");
            // Keeps the console open until ENTER, whether the run finished or failed.
            Console.ReadLine();
        }

        #endregion
    }
}
