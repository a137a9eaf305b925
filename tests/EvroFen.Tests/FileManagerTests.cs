/*
 * Checks that FileManager.CheckSHA1 lists a realm file as customized only when its content differs
 * from the hotfix's copy for the build. It runs in a fresh temporary current folder so the Windows
 * path is written there.
 */
using System;
using System.IO;
using System.Xml;
using EvroFen.Properties;
using Xunit;

namespace EvroFen.Tests
{
    public class FileManagerTests
    {
        [Fact]
        public void RealmFileIsCustomizedWhenItDiffersFromTheHotfixFile()
        {
            var previous = Directory.GetCurrentDirectory();
            // A GUID-named folder keeps the created file apart from other runs, and deleting the
            // folder removes it afterwards.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            Directory.SetCurrentDirectory(folder);
            try
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(Resources.BuildData);
                // Under Mono this is a single file name in the current folder.
                var path = @"D:\NorsaNo\NorsaNo0\Global.asax";

                // As ApplyResources writes it for 19.7.
                File.WriteAllText(path, Resources.Global_197);
                var fm = new FileManager(xmlDoc, "19.07", "NorsaNo0", "NorsaNo0");
                fm.CheckSHA1(path);
                // The unchanged Global_197 text gives the same hash, so nothing is listed.
                Assert.Empty(fm.CustomizedFiles);

                // Changing a single using line changes the hash, so the path is then listed
                // exactly once.
                File.WriteAllText(path, Resources.Global_197.Replace("using System.Linq;", "using System.Xml;"));
                fm.CheckSHA1(path);
                Assert.Equal(new[] { path }, fm.CustomizedFiles);
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
                Directory.Delete(folder, true);
            }
        }
    }
}
