/*
 * Appends one timestamped line per message to HotfixLog.txt in the executable's folder, opening
 * the file on every call.
 */
using System;
using System.IO;

namespace EvroFen
{
    public static class Logging
    {
        private static string LOG_PATH = Path.Combine(System.Windows.Forms.Application.StartupPath, "HotfixLog.txt");

        public static void Log(string message)
        {
            var logLine = $"{DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss")}: {message} {Environment.NewLine}";
            File.AppendAllText(LOG_PATH, logLine);
        }
    }
}
