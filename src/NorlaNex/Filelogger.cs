/*
 * Writes timestamped text lines to log files and reads and writes plain files in the app's
 * storage. Log files live in a Log folder under the temporary cache or the persistent data path,
 * and each path helper creates that folder on demand. Appending checks the file size first and,
 * past the limit, moves the file aside under a numbered name and starts a new one. InitFileLog
 * names this run's debug log after the current minute and deletes debug logs older than three
 * days, reading their dates back from that name prefix.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;

namespace NorlaNex
{
    public class Filelogger
    {
        /// <summary>
        /// The error file that ErrorLog, and so CrashManager, appends to in the temporary cache Log
        /// folder.
        /// </summary>
        static string LogFileName = "error.txt";
        public static string DebugLogFileName = "DebugLog.txt";
        static string fileID = "";
        /// <summary>
        /// Size limit in bytes, 20,480,000, checked before each append, so a file can pass it by
        /// the one line written after the check.
        /// </summary>
        static long MaxFileSize = 20480000L;
        /// <summary>
        /// Shared by both rotating writers and never reset, so suffix numbers keep rising for the
        /// life of the process.
        /// </summary>
        static int maxFileCounter = 0;
        public static string FileID
        {
            set { fileID = value; }
            get
            {
                // When no ID has been set, the value saved in PlayerPrefs under saveUserID is
                // returned instead.
                return fileID == "" ? PlayerPrefs.GetString("saveUserID", "") : fileID;
            }
        }

        public static void InitFileLog()
        {
            // The prefix is twelve characters, yyMMdd_HH-mm, which DeleteOldFiles and GetLogFiles
            // parse back into a number.
            DebugLogFileName = string.Format("{0}_DebugLog.txt", DateTime.Now.ToString("yyMMdd_HH-mm"));
            UnityEngine.Debug.Log(DebugLogFileName);

            // An empty file name yields the Log folder path itself, so the whole folder is
            // scanned.
            DeleteOldFiles(PathForTempLogFile(""), 3);
        }

        static void DeleteOldFiles(string path, int daysBefore)
        {
            string[] files = Directory.GetFiles(path);

            // Cutoff as a yyMMddHHmm number; since the fields run from most to least significant,
            // numeric order matches time order.
            long standLong = long.Parse((DateTime.Now.AddDays(-daysBefore)).ToString("yyMMddHHmm"));

            foreach (string file in files)
            {
                if (file.Contains("_DebugLog.txt"))
                {
                    string strFileDate = Path.GetFileName(file).Substring(0, 12);
                    // Removing index 9 first leaves index 6 in place: yyMMdd_HH-mm loses its
                    // hyphen, then its underscore, giving the ten digits yyMMddHHmm.
                    strFileDate = strFileDate.Remove(9, 1).Remove(6, 1);

                    long longFileDate = 0;
                    // Names whose prefix is not all digits fail to parse and are kept.
                    if (long.TryParse(strFileDate, out longFileDate))
                    {
                        if (longFileDate < standLong)
                        {
                            UnityEngine.Debug.LogFormat("Delete old file:{0}", file);
                            File.Delete(file);
                        }
                    }
                }
            }
        }

        static List<string> GetLogFiles(string path, int daysBefore)
        {
            List<string> files = new List<string>();

            string[] filesCandidate = Directory.GetFiles(path);

            long standLong = long.Parse((DateTime.Now.AddDays(-daysBefore)).ToString("yyMMddHHmm"));

            foreach (string file in filesCandidate)
            {
                if (file.Contains("_DebugLog.txt"))
                {
                    UnityEngine.Debug.Log(file);

                    // The prefix is found by counting back the length of the current
                    // DebugLogFileName, which lands on it when the candidate name has that same
                    // length.
                    string strFileDate = file.Substring(file.Length - DebugLogFileName.Length, 12);
                    strFileDate = strFileDate.Remove(9, 1).Remove(6, 1);
                    // Keeps files strictly newer than the cutoff, the opposite test to
                    // DeleteOldFiles.
                    if (long.Parse(strFileDate) > standLong)
                    {
                        UnityEngine.Debug.Log("     added : " + file);
                        files.Add(file);
                    }
                }
            }
            return files;
        }

        public static void FileLog(string logmsg, string fileName)
        {
            FileStream fileStream = null;

            fileStream = new FileStream(PathForTempLogFile(fileName), FileMode.Append);
            if (fileStream.Length > MaxFileSize)
            {
                fileStream.Close();
                // The full file is renamed to "<name>.max<N>", N past any such file an earlier run
                // left, and a fresh empty file is started with the original name.
                while (File.Exists(PathForTempLogFile(String.Format("{0}.max{1}", fileName, maxFileCounter)))) maxFileCounter++;
                File.Move(PathForTempLogFile(fileName), PathForTempLogFile(String.Format("{0}.max{1}", fileName, maxFileCounter++)));
                fileStream = new FileStream(PathForTempLogFile(fileName), FileMode.Create, FileAccess.Write);
            }

            StreamWriter log = new StreamWriter(fileStream);
            // Each line starts with a millisecond timestamp, yyyyMMdd HH:mm:ss.fff.
            string logLine = string.Format("{0} {1}", DateTime.Now.ToString("yyyyMMdd HH:mm:ss.fff"), logmsg);
            log.WriteLine(logLine);
            log.Close();

            fileStream.Close();
        }

        public static void ErrorLog(string logmsg)
        {
            FileLog(logmsg, LogFileName);
        }

        public static void FileLogToDocument(string logmsg, string fileName, FileMode fileMode)
        {
            // Same rotation as FileLog but under the persistent data Log folder; the caller's mode
            // decides whether writing starts at the end of an existing file, at its beginning, or
            // in an emptied file.
            FileStream fileStream = new FileStream(PathForDocumentsFile(fileName), fileMode);
            if (fileStream.Length > MaxFileSize)
            {
                fileStream.Close();
                while (File.Exists(PathForDocumentsFile(String.Format("{0}.max{1}", fileName, maxFileCounter)))) maxFileCounter++;
                File.Move(PathForDocumentsFile(fileName), PathForDocumentsFile(String.Format("{0}.max{1}", fileName, maxFileCounter++)));
                fileStream = new FileStream(PathForDocumentsFile(fileName), FileMode.Create, FileAccess.Write);
            }

            StreamWriter log = new StreamWriter(fileStream);
            string logLine = string.Format("{0} {1}", DateTime.Now.ToString("yyyyMMdd HH:mm:ss.fff"), logmsg);
            log.WriteLine(logLine);
            log.Close();

            fileStream.Close();
        }

        public static void SaveFileToDocument(string txt, string fileName, FileMode fileMode)
        {
            // Writes to the persistent data root, not its Log folder, replacing any existing
            // content; LoadFileFromDocument reads from the same place.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, fileName), txt);
        }

        public static string LoadFileFromDocument(string fileName)
        {
            string filePath = Path.Combine(Application.persistentDataPath, fileName);

			if (!File.Exists(filePath))
			{
                // A missing file reads as an empty string.
                return "";
			}

            return File.ReadAllText(filePath);
        }

        public static string PathForDocumentsFile(string filename)
        {
            string path = Application.persistentDataPath + "/Log";

            DirectoryInfo directoryInfo = new DirectoryInfo(path);

            if (!directoryInfo.Exists)
            {
                directoryInfo.Create();
            }

            return Path.Combine(path, filename);
        }

        public static string PathForTempLogFile(string filename)
        {
            string path = Application.temporaryCachePath + "/Log";

            DirectoryInfo directoryInfo = new DirectoryInfo(path);

            if (!directoryInfo.Exists)
            {
                directoryInfo.Create();
            }

            return Path.Combine(path, filename);
        }
    }
}
