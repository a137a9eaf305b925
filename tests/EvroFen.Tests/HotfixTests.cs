using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace EvroFen.Tests
{
    public class HotfixTests
    {
        static HotfixTests()
        {
            // Mono keeps the registry in the folder that MONO_REGISTRY_PATH names, read once a
            // process: these tests get their own, not the machine's.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "EvroFen.Tests.registry." + Guid.NewGuid()));
        }

        // Runs the console job as Program joins it, with this Release value and these WMI hotfix IDs.
        private static int Run(int release, string hotfixIds, string flag, out string output)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
                key.SetValue("Release", release);
            Environment.SetEnvironmentVariable("HOTFIX_IDS", hotfixIds);

            var console = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                return new ConsoleInstaller(new[] { flag }).Run();
            }
            finally
            {
                Console.SetOut(console);
                output = writer.ToString();
            }
        }

        // Runs the job in a new current folder holding an appliance as Mono reads D:\NorsaNo\: the
        // realm folder NorsaNo0, an empty version file (build 0.0), and a folder where the realm's
        // Global.asax.vb goes (Mono names it "NorsaNo0\Global.asax.vb" beside the realm), so that
        // backing up, patching or restoring the realm fails.
        private static void InBrokenAppliance(Action job)
        {
            var previous = Directory.GetCurrentDirectory();
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            Directory.SetCurrentDirectory(folder);
            try
            {
                Directory.CreateDirectory(@"D:\NorsaNo\/NorsaNo0");
                Directory.CreateDirectory(@"D:\NorsaNo\/NorsaNo0\Global.asax.vb");
                File.WriteAllText(@"D:\NorsaNo\NorsaNo0\bin\MFC.WebApp.NorsaNo.dll", "");
                job();
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void PrerequisitesRefuseOldFrameworkAndMissingRollup()
        {
            string output;
            Assert.Equal(1, Run(393295 - 1, null, "-install", out output));
            Assert.Contains(".Net Framework 4.6 and above is required", output);

            const string rollupError = "Required Microsoft Security and Quality Rollup for .NET Framework hotfix not found.";
            Assert.Equal(1, Run(528040, null, "-install", out output));
            Assert.Contains(rollupError, output);

            // 4.7.2 looks for the non-4.8 rollups, so a 4.8 one is not enough.
            Assert.Equal(1, Run(461808, "KB4533005", "-install", out output));
            Assert.Contains(rollupError, output);
        }

        [Fact]
        public void PassedPrerequisitesReachTheBackupAndApplianceChecks()
        {
            string output;
            var backupPath = FileManager.BACKUP_PATH;
            FileManager.BACKUP_PATH = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            try
            {
                Assert.Equal(1, Run(528040, "KB4533003,KB4533005", "-install", out output));
                Assert.Contains("The hotfix has already been run on this appliance.", output);
            }
            finally
            {
                Directory.Delete(FileManager.BACKUP_PATH);
                FileManager.BACKUP_PATH = backupPath;
            }

            Assert.Equal(1, Run(528040, null, "-override", out output));
            Assert.Contains("This is not a NorsaNo IdP appliance. Could not find IdP version file.", output);

            // A realm whose files can't be backed up or patched fails the install.
            InBrokenAppliance(() =>
            {
                Assert.Equal(1, Run(528040, null, "-override", out output));
                Assert.Contains("The hotfix files could not be backed up or applied: ", output);
                Assert.Throws<AggregateException>(() => FileManager.ApplyResources("9.3"));
            });
        }

        [Fact]
        public void UninstallWithoutBackupNamesTheBackupPathAndAFailedRestoreKeepsIt()
        {
            Assert.Equal(1, Run(528040, null, "-uninstall", out string output));
            Assert.Contains("There is no backup files to revert to at " + FileManager.BACKUP_PATH, output);

            var backupPath = FileManager.BACKUP_PATH;
            InBrokenAppliance(() =>
            {
                FileManager.BACKUP_PATH = Directory.CreateDirectory("Backup").FullName;
                try
                {
                    Assert.Equal(1, Run(528040, null, "-uninstall", out output));
                    Assert.Contains("The backup files could not be restored: ", output);
                    Assert.True(Directory.Exists(FileManager.BACKUP_PATH));
                }
                finally
                {
                    FileManager.BACKUP_PATH = backupPath;
                }
            });
        }
    }
}
