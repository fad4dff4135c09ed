/*
 * Writes log lines to files in the application's isolated storage. The first call to Log creates a
 * file named after the current local time and writes the start time into it; every call then
 * checks free space and appends the time of day followed by the message. One static lock
 * serializes all writers, and any failure is printed to the console and otherwise ignored, so
 * logging never throws to callers.
 */
using System;
using System.IO.IsolatedStorage;
using System.IO;


namespace SolveTro
{
    public class SLogger
    {
        private static string _logFileName;



        /// <summary>
        /// Appends a timed line to this run's log file in isolated storage, starting the file on
        /// the first call. A failure to write goes to the console only.
        /// </summary>
        public static void Log(string msg)
        {
            lock (_lockObject)
            {
                try
                {
                    if (_logFileName == null)
                        LoadLog();
                    CheckStore();
                    using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForAssembly())
                    using (IsolatedStorageFileStream stream = isolatedStorage.OpenFile(_logFileName, FileMode.Append))
                    using (StreamWriter sw = new StreamWriter(stream))
                    {
                        sw.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + msg);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// Logs the exception's full ToString text, stack trace included.
        /// </summary>
        public static void LogException(Exception ex)
        {
            Log(ex.ToString());
        }
        private static object _lockObject = new object();
        /// <summary>
        /// The file name is set before the file is created, so if CreateFile fails, later calls
        /// still try to append to that name and LoadLog is not run again.
        /// </summary>
        private static void LoadLog()
        {
            try
            {
                using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForAssembly())
                {
                    _logFileName = DateTime.Now.ToString("yyyy.MM.dd-HH.mm.ss") + ".txt";
                    using (IsolatedStorageFileStream stream = isolatedStorage.CreateFile(_logFileName))
                    using (StreamWriter sw = new StreamWriter(stream))
                    {
                        sw.Write(DateTime.Now);
                        sw.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }






        /// <summary>
        /// Below 100 KB free, it asks to raise the quota to Quota + 1,024,000 - free, which brings
        /// free space to 1,024,000 bytes. If the increase is refused, it deletes log files until
        /// enough space is free.
        /// </summary>
        private static void CheckStore()
        {
            try
            {
                using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForAssembly())
                {
                    const long minFree = 100*1024;
                    const long add = 1024*1000;
                    if (isolatedStorage.AvailableFreeSpace < minFree)
                    {
                        if (!isolatedStorage.IncreaseQuotaTo(isolatedStorage.Quota + add - isolatedStorage.AvailableFreeSpace))
                        {
                            string[] fileNames = isolatedStorage.GetFileNames();
                            while (isolatedStorage.AvailableFreeSpace < minFree)
                            {
                                // Stops without freeing space when the store holds fewer than
                                // three files.
                                if (fileNames.Length < 3)
                                {
                                    return;
                                }
                                // The time-based names sort oldest first; the entry at index 1 is
                                // deleted, leaving the first sorted name in place.
                                Array.Sort(fileNames);
                                isolatedStorage.DeleteFile(fileNames[1]);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }


        }
    }
}
