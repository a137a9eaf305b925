/*
 * Tests the console front end two ways: end to end through the launcher script, checking exit
 * codes and printed text, and directly through ConsoleInstaller.Options.ParseArguments, checking
 * which flags it accepts or refuses.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

// The tests share the console, the environment and the process's registry folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvroFen.Tests
{
    public class ConsoleTests
    {
        // Runs the built program through the README's launcher, as a user would.
        private static int RunLauncher(string arguments, out string output)
        {
            var root = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory);
            // Climbs from the test output folder through its parents until one holds stubs/run,
            // which marks the repository root.
            while (!File.Exists(Path.Combine(root.FullName, "stubs", "run")))
                root = root.Parent;

            // The arguments are joined unquoted after a space, so bash splits them: "-install
            // -uninstall" reaches the program as two separate arguments.
            var start = new ProcessStartInfo("bash", Path.Combine(root.FullName, "stubs", "run") + " " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetTempPath()
            };
            using (var process = Process.Start(start))
            {
                // All output is read before WaitForExit, so a full pipe buffer cannot stall the
                // child while the test waits on it.
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void HelpPrintsUsageAndExitsZero()
        {
            Assert.Equal(0, RunLauncher("-h", out string output));
            Assert.Contains(ConsoleInstaller.Options.Usage, output);
        }

        [Fact]
        public void InstallWithUninstallIsRefusedWithUsage()
        {
            // Two action flags give exit code 1, the parser's message after the "Error parsing
            // command line: " prefix, and then the usage text.
            Assert.Equal(1, RunLauncher("-install -uninstall", out string output));
            Assert.Contains("Error parsing command line: Too many parameters presented", output);
            Assert.Contains(ConsoleInstaller.Options.Usage, output);
        }

        [Fact]
        public void ParseArgumentsRules()
        {
            // A bare "?" yields no Options object at all, rather than one carrying an error.
            Assert.Null(ConsoleInstaller.Options.ParseArguments(new[] { "?" }));

            Assert.Equal("Invalid parameters presented", ConsoleInstaller.Options.ParseArguments(new[] { "-foo" }).error);

            // -override on its own also turns on install, and a valid parse leaves error as an
            // empty string, not null.
            var overrideAlone = ConsoleInstaller.Options.ParseArguments(new[] { "-override" });
            Assert.True(overrideAlone.install);
            Assert.True(overrideAlone.customOverride);
            Assert.Equal(string.Empty, overrideAlone.error);

            // -override counts as an action flag, so pairing it with -uninstall is refused just as
            // -install with -uninstall is.
            Assert.Equal("Too many parameters presented", ConsoleInstaller.Options.ParseArguments(new[] { "-override", "-uninstall" }).error);
        }
    }
}
