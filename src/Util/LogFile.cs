using System;
using System.IO;

namespace Util
{
    /// <summary>
    /// The program's log: one timestamped line each, appended to a daily file in Log/ beside the
    /// program and written to the console.
    /// </summary>
    public static class LogFile
    {
        private static readonly object fileLock = new object();

        /// <summary>
        /// Writes an information line.
        /// </summary>
        public static void WriteLogMessage(string message)
        {
            Write("INFO", message);
        }

        /// <summary>
        /// Writes an error line.
        /// </summary>
        public static void WriteErrorLogMessage(string message)
        {
            Write("ERROR", message);
        }

        private static void Write(string level, string message)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}", DateTime.Now, level, message);
            lock (fileLock)
            {
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                Directory.CreateDirectory(folder);
                // Readers of the log may hold it open while it is written.
                using (FileStream fs = new FileStream(Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd") + ".log"), FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                using (StreamWriter writer = new StreamWriter(fs))
                    writer.WriteLine(line);
                Console.WriteLine(line);
            }
        }
    }
}
