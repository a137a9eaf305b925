using System;

namespace EvroFen
{
    /// <summary>
    /// Runs the hotfix from command-line flags and turns the result into a process exit code.
    /// </summary>
    public class ConsoleInstaller
    {
        public Options options;

        public ConsoleInstaller(string[] args)
        {
            //creates an Options object to check which arguments were added
            options = Options.ParseArguments(args);
        }

        public int Run()
        {
            int exitCode = 0;
            Hotfix hf = new Hotfix();

            // Install and Uninstall report failure through hf.error rather than by throwing, so
            // this check and the one below decide the outcome.
            if(string.IsNullOrEmpty(hf.error))
            {
                // ParseArguments rejects install combined with uninstall, so at most one of these
                // branches runs.
                if (options.install)
                {
                    hf.Install(options.customOverride);
                }
                else if (options.uninstall)
                {
                    hf.Uninstall();
                }
            }

            //if an error was set during the hotfix process, output and return an error code, else output success
            if (!string.IsNullOrEmpty(hf.error))
            {
                Console.Out.WriteLine(hf.error);
                exitCode = 1;
            }
            else
            {
                Console.Out.WriteLine("The processes have completed successfully");
            }

            // 0 on success and 1 when hf.error is set; Program passes this value to
            // Environment.Exit.
            return exitCode;
        }


        public class Options
        {
            //constant strings that refer to the usage and what parameters can be used in the command line
            private const string InstallUsage = "  -install";
            private const string UninstallUsage = "  -uninstall";
            private const string OverrideUsage = "  -override";
            private const string HelpUsage = "   ? -h \t\t\tdisplay this help content\n";
            private const string UsageExample = "BelveNor.exe -uninstall\n";
            public const string Usage = "Usage requires one of the 2 arguments to be presented--\n"
                + "Flags:\n"
                + InstallUsage + UninstallUsage + OverrideUsage + HelpUsage
                + "\n"
                + "Example:\n  "
                + UsageExample;
            public string error = string.Empty;

            public bool install;
            public bool uninstall;
            public bool customOverride;

            /// <summary>
            /// Returns null for no arguments, or when "?" or "-h" is the first argument, and the
            /// caller then prints usage. Unknown arguments are skipped without error, and a
            /// repeated flag just sets the same boolean again.
            /// </summary>
            public static Options ParseArguments(string[] args)
            {
                //Returns null if no arguments were presented and will return help information
                if (args.Length == 0 || args[0].Equals("?") || args[0].Equals("-h"))
                    return null;

                Options ret = new Options();

                //create an options object that checks all arguments given and turn on booleans according to what user sent
                int argIndex = 0;
                while (argIndex < args.Length)
                {
                    if (args[argIndex].Equals("-install"))
                    {
                        ret.install = true;
                        argIndex++;
                        continue;
                    }
                    if (args[argIndex].Equals("-uninstall"))
                    {
                        ret.uninstall = true;
                        argIndex++;
                        continue;
                    }
                    if (args[argIndex].Equals("-override"))
                    {
                        ret.customOverride = true;
                        argIndex++;
                        continue;
                    }
                    argIndex++;
                }

                //You cannot present both install and uninstall
                //You cannot combine a custom override with uninstall
                if ((ret.install && ret.uninstall) || (ret.customOverride && ret.uninstall))
                    ret.error = "Too many parameters presented";

                // Reached when only unknown arguments were given, e.g. "-foo".
                if (!ret.install && !ret.uninstall && !ret.customOverride)
                    ret.error = "Invalid parameters presented";

                // -override alone implies -install, so "-override" behaves like "-install
                // -override". This runs after the error checks, so it cannot trigger "Too many
                // parameters".
                if (ret.customOverride && !ret.install)
                    ret.install = true;

                return ret;
            }
        }
    }
}
