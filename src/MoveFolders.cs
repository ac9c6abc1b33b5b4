/*
 * Renames the three working folders (DATA, LETTERS, SCANS) under the server base directory to and
 * from matching "_SOURCE" and "_DESTINATION" names, and checks which of these folders exist. Every
 * path is rebuilt from the base directory on each read. Each move method renames all three folders
 * in a fixed order. Each check method throws a plain Exception when a folder's presence doesn't
 * match what is expected, so running the checks first reports a problem before any folder is
 * renamed.
 */
using System;
using System.IO;
using APS.Utilities;

namespace ImportAndMergeFendavexDatabases
{
    public static class MoveFolders
    {
        /// <summary>
        /// Each path property calls Path.Combine again on every read, so a later change to
        /// Fendavex.ServerBaseDirPath shows up in the next call.
        /// </summary>
        public static string DataPath { get { return Path.Combine(Fendavex.ServerBaseDirPath, "DATA"); } }
        public static string LettersPath { get { return Path.Combine(Fendavex.ServerBaseDirPath, "LETTERS"); } }
        public static string ScansPath { get { return Path.Combine(Fendavex.ServerBaseDirPath, "SCANS"); } }

        public static string SourceDataPath { get { return Path.Combine(Fendavex.ServerBaseDirPath, "DATA_SOURCE"); } }
        public static string SourceLettersPath { get { return Path.Combine(Fendavex.ServerBaseDirPath, "LETTERS_SOURCE"); } }
        public static string SourceScansPath { get { return Path.Combine(Fendavex.ServerBaseDirPath, "SCANS_SOURCE"); } }

        public static string DestinationDataPath { get { return Path.Combine(Fendavex.ServerBaseDirPath, "DATA_DESTINATION"); } }
        public static string DestinationLettersPath { get { return Path.Combine(Fendavex.ServerBaseDirPath, "LETTERS_DESTINATION"); } }
        public static string DestinationScansPath { get { return Path.Combine(Fendavex.ServerBaseDirPath, "SCANS_DESTINATION"); } }

        /// <summary>
        /// Directory.Move fails if the target already exists or the source is missing. The three
        /// moves run one after another, so a failure on the second or third leaves the earlier
        /// folders already renamed, and nothing here moves them back.
        /// </summary>
        public static void ToSource()
        {
            Directory.Move(DataPath, SourceDataPath);
            Directory.Move(LettersPath, SourceLettersPath);
            Directory.Move(ScansPath, SourceScansPath);
        }

        public static void ToDestination()
        {
            Directory.Move(DataPath, DestinationDataPath);
            Directory.Move(LettersPath, DestinationLettersPath);
            Directory.Move(ScansPath, DestinationScansPath);
        }

        /// <summary>
        /// Undoes ToSource. The working names must be free first, for example after ToDestination
        /// has moved those folders away.
        /// </summary>
        public static void FromSource()
        {
            Directory.Move(SourceDataPath, DataPath);
            Directory.Move(SourceLettersPath, LettersPath);
            Directory.Move(SourceScansPath, ScansPath);
        }

        public static void FromDestination()
        {
            Directory.Move(DestinationDataPath, DataPath);
            Directory.Move(DestinationLettersPath, LettersPath);
            Directory.Move(DestinationScansPath, ScansPath);
        }

        /// <summary>
        /// With both flags false this never throws. With both flags true it always throws, whether
        /// or not the folder exists.
        /// </summary>
        internal static void CheckFolderExists(string path, bool throwIfDoesntExist, bool throwIfExists)
        {
            if (Directory.Exists(path)) {
                if (throwIfExists)
                    throw new Exception(String.Format("Folder {0} exists when it should not!", path));
            }
            else {
                if (throwIfDoesntExist)
                    throw new Exception(String.Format("Folder {0} doesn't exists when it should!", path));
            }
        }

        internal static void CheckBaseFoldersExist()
        {
            CheckFolderExists(DataPath, true, false);
            CheckFolderExists(LettersPath, true, false);
            CheckFolderExists(ScansPath, true, false);
        }

        internal static void CheckSourceFoldersExist()
        {
            CheckFolderExists(SourceDataPath, true, false);
            CheckFolderExists(SourceLettersPath, true, false);
            CheckFolderExists(SourceScansPath, true, false);
        }

        /// <summary>
        /// Guards a later ToDestination, whose moves need these target names to be absent.
        /// </summary>
        internal static void CheckDestinationFoldersDontExist()
        {
            CheckFolderExists(DestinationDataPath, false, true);
            CheckFolderExists(DestinationLettersPath, false, true);
            CheckFolderExists(DestinationScansPath, false, true);
        }
    }
}
