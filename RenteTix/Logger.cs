/*
 * Appends an exception's time, message, source and stack trace to a per-user log file and returns
 * that file's path.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace RenteTix
{
    internal static class Logger
    {
        public static string LogToFile(Exception e)
        {
            var logPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // The file is named after the executable, so "App.exe" writes "App.log" in the user's
            // Personal folder.
            logPath = logPath + @"\" + Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".log";

            var log = new StringBuilder();

            log.AppendLine(DateTime.Now.ToString());
            log.AppendLine(e.Message);
            log.AppendLine("------");
            log.AppendLine(e.Source);
            log.AppendLine("------");
            log.AppendLine(e.StackTrace);
            log.AppendLine("------");
            log.AppendLine("");
            log.AppendLine("");

            // AppendAllText creates the file if it is absent and otherwise appends, so entries
            // build up across runs.
            File.AppendAllText(logPath, log.ToString());

            return logPath;
        }
    }
}
