/*
 * Chooses between the command-line installer and the Start window based on whether any arguments
 * were given. The process exit code is 0 on success and 1 on a parse error, a hotfix error or any
 * unhandled exception, and is logged before exiting.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace EvroFen
{
    static class Program
    {
        // P/Invoke constants
        private const int ATTACH_PARENT_PROCESS = -1;

        // P/Invoke declarations
        [DllImport("kernel32.dll", EntryPoint = "AttachConsole")]
        private static extern bool AttachConsole(int dwProcessId);

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            int exitCode = 0;

            try
            {
                exitCode = RunMain(args);
            }
            catch(Exception e)
            {
                Logging.Log($"Unhandled exception caught: {e.Message}, stacktrace: {e.StackTrace}");
                exitCode = 1;
            }

            Logging.Log($"Process is exiting with result code: {exitCode}");
            // Environment.Exit ends the process at once with this code, so the return below it is
            // never reached.
            Environment.Exit(exitCode);
            return exitCode;
        }

        static int RunMain(string[] args)
        {
            int exitCode = 0;

            if (args.Length > 0)
            {
                // Lets Console output appear in the window that launched the program; the result
                // is ignored, so output is simply lost if there is no parent console.
                Program.AttachConsole(ATTACH_PARENT_PROCESS);
                ConsoleInstaller console = new ConsoleInstaller(args);
                // With arguments present, options is null only when the first one is ? or -h; the
                // usage text is shown and the exit code stays 0.
                if (console.options == null)
                {
                    Console.Out.WriteLine(ConsoleInstaller.Options.Usage);
                }
                else if (!String.IsNullOrWhiteSpace(console.options.error))
                {
                    Console.Out.WriteLine("Error parsing command line: " + console.options.error + "\n");
                    Console.Out.WriteLine(ConsoleInstaller.Options.Usage);
                    exitCode = 1;
                }
                else
                {
                    exitCode = console.Run();
                }
               
            }
            else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new Start());
            }

            return exitCode;
        }
    }
}
