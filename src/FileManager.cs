using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Security.Cryptography;
using EvroFen.Properties;
using System.Windows.Forms;

namespace EvroFen
{
    /// <summary>
    /// Finds realm folders under the appliance path, compares their Global.asax files with known
    /// hashes, and backs up, replaces or restores Global.asax and Global.asax.vb in each realm.
    /// </summary>
    class FileManager
    {
        #region Properties
        public int CopiedFilesCount { get; set; }
        public List<string> CustomizedFiles { get; set; }
        public List<string> ConflictedFiles { get; set; }
        public List<string> ErrorFiles { get; set; }
        public List<string> DeletedFiles { get; set; }
        #endregion

        #region Private
        /// <summary>
        /// The trailing backslash is required because paths are built by plain concatenation, e.g.
        /// APPLIANCE_PATH + "NorsaNo0" gives D:\NorsaNo\NorsaNo0.
        /// </summary>
        public const string APPLIANCE_PATH = @"D:\NorsaNo\";

        /// <summary>
        /// The folder name includes the installer's product version, so BackupExists only sees a
        /// backup made by the same build. Install treats the folder's existence as "already run".
        /// </summary>
        public static string BACKUP_PATH = @"D:\MFCApp_Bin\NorsaNo_Archive\SameSiteHotFix_Backup_" + Application.ProductVersion;

        private XmlDocument _xmlDoc = new XmlDocument();
        private string _appVersion;
        private string _updateSource;
        private string _realmName;
        private static char[] DELIMITERS = { ' ', ',', ';', '|' };
        #endregion

        public FileManager()
        {
            CopiedFilesCount = 0;
            CustomizedFiles = new List<string>();
            ConflictedFiles = new List<string>();
            ErrorFiles = new List<string>();
            DeletedFiles = new List<string>();
        }

        public FileManager(XmlDocument xmlDoc, string appVersion, string updateSource, string realmName) : this()
        {
            _xmlDoc = xmlDoc;
            _appVersion = appVersion;
            _updateSource = updateSource;
            _realmName = realmName;
        }

        public void CheckSHA1(string targetFilePath)
        {
            // Strips the realm folder prefix to get a name relative to the realm, e.g.
            // D:\NorsaNo\NorsaNo0\Global.asax gives Global.asax, which is the form matched
            // against the XML file names.
            var fileRelativePath = targetFilePath.Replace($@"{APPLIANCE_PATH}{_realmName}\", "");

            // A file with no entry in the XML counts as identical, because CompareFileSHA1 then
            // returns true.
            if (!CompareFileSHA1(targetFilePath, fileRelativePath))
                CustomizedFiles.Add(targetFilePath);
        }

        public static List<string> GetFiles(string path)
        {
            var filePaths = new List<string>();
            var paths = Directory.GetFiles(path);

            foreach(var filePath in paths)
            {
                // This is a substring match, so it picks up Global.asax, Global.asax.vb and any
                // other name containing it; only top-level files are searched.
                if(filePath.Contains("Global.asax"))
                    filePaths.Add(Path.GetFullPath(filePath));
            }
            return filePaths;
        }

        //retrieves all realm paths in a set directory
        public static List<string> ListAllRealmPaths(bool addTemplate = false)
        {
            var paths = new List<string>();

            //Check if this is an appliance path
            if (Directory.Exists(APPLIANCE_PATH))
            {
                var dirs = Directory.GetDirectories(APPLIANCE_PATH);

                //Loop through directories and look for the realm directories that are on the NorsaNo appliance
                foreach (var dir in dirs)
                {
                    // Only the part after the appliance path is tested, case-insensitively, so a
                    // folder qualifies when its own name contains "norsano".
                    if (dir.ToLower().Replace(APPLIANCE_PATH.ToLower(), "").Contains("norsano"))
                    {
                        paths.Add(dir);
                    }
                }

                //Check if there is a Template path and add it to the paths from above
                if(addTemplate && Directory.Exists($"{APPLIANCE_PATH}Template"))
                    paths.Add($"{APPLIANCE_PATH}Template");
            }
            else
            {
                // The list is returned empty, so callers have no realms to process.
                Logging.Log(@"D:\NorsaNo Missing, this is not a NorsaNo Appliance");
            }
            return paths;
        }

        //copies files on the NorsaNo appliance into a backup directory
        public static void Backup()
        {
            // Copies each realm's two files into BACKUP_PATH, one task per realm in parallel, and
            // blocks until all tasks end. File.Copy without overwrite throws if the target exists;
            // the continuation rethrows a failed task's exception, so Install stops before
            // ApplyResources.
            var paths = ListAllRealmPaths(true);

            //Instantiate a queue object to put the tasks into while they are still running
            Queue<Task> taskQueue = new Queue<Task>();

            Logging.Log("Starting to backup the server's files that are affected by this hotfix..");

            //Loop through all realm paths
            for (int i = 0; i < paths.Count; i++)
            {
                // The realm name is the folder name, e.g. D:\NorsaNo\NorsaNo1 gives NorsaNo1.
                // It is declared inside the loop so each task captures its own value.
                var strRealmName = paths[i].Replace(APPLIANCE_PATH, "");

                //Setting up the task for each realm file path that loops through all files on the appliance and copies them to a backup location
                Task task = new Task(() => BackupRealm(strRealmName));

                //Adding each task to the queue
                taskQueue.Enqueue(task);

                //Starting each task
                task.Start();
            }

            //After all tasks from the queue are complete, the application will move forward. This effectively makes the application await asynchronous methods
            Task.Factory.ContinueWhenAll(taskQueue.ToArray(), (c) => { Task.WaitAll(c); Logging.Log("Backup of hotfix files complete."); }).Wait();
        }
        public static bool BackupExists()
        {
            return Directory.Exists(BACKUP_PATH);
        }
        //Reverts back from the backup file
        public static void RevertToBackup()
        {
            // Copies the backups back with overwrite. The continuation deletes the whole backup
            // folder only after all restore tasks have succeeded, and that deletion lets Install
            // run again; a failed restore is rethrown and keeps the folder.
            var paths = ListAllRealmPaths(true);

            //Instantiate a queue object to put the tasks into while they are still running
            Queue<Task> taskQueue = new Queue<Task>();

            Logging.Log("Starting to Uninstall the hotfix...");
            //Loop through all realm paths
            for (int i = 0; i < paths.Count; i++)
            {
                var strRealmName = paths[i].Replace(APPLIANCE_PATH, "");

                //Setting up the task for each realm file path that copies the files from the backup location back onto the appliance
                Task task = new Task(() => RevertRealmWithBackup(strRealmName));

                //Adding each task to the queue
                taskQueue.Enqueue(task);

                //Starting each task
                task.Start();
            }

            //After all tasks from the queue are complete, the application will move forward. This effectively makes the application await asynchronous methods
            Task.Factory.ContinueWhenAll(taskQueue.ToArray(), (c) => { Task.WaitAll(c); Logging.Log("Uninstallation complete. All backup files are restored."); Directory.Delete(BACKUP_PATH, true); }).Wait();
        }

        public static void ApplyResources(string version)
        {
            // Expects "major.minor" such as "19.7" or "9.3", not the padded "19.07" form used for
            // the hash lookup.
            var paths = ListAllRealmPaths(true);

            //Instantiate a queue object to put the tasks into while they are still running
            Queue<Task> taskQueue = new Queue<Task>();

            Logging.Log("Starting to apply Hotfix files...");

            //Loop through all realm paths
            for (int i = 0; i < paths.Count; i++)
            {
                var strRealmName = paths[i].Replace(APPLIANCE_PATH, "");

                Task task = new Task(() => ApplyResourcesToRealm(strRealmName, version));

                //Adding each task to the queue
                taskQueue.Enqueue(task);

                //Starting each task
                task.Start();
            }

            //After all tasks from the queue are complete, the application will move forward. This effectively makes the application await asynchronous methods
            Task.Factory.ContinueWhenAll(taskQueue.ToArray(), (c) => { Task.WaitAll(c); Logging.Log("All Hotfix files have been applied"); }).Wait();
        }

        private static void ApplyResourcesToRealm(string realm, string version)
        {
            // For any other version the method only logs; no files are written and Install gets no
            // error.
            switch(version)
            {
                case "19.7":
                    File.WriteAllText($@"{APPLIANCE_PATH}{realm}\Global.asax", Resources.Global_197);
                    File.WriteAllText($@"{APPLIANCE_PATH}{realm}\Global.asax.vb", Resources.Global_vb_197);
                    return;

                case "9.3":
                    File.WriteAllText($@"{APPLIANCE_PATH}{realm}\Global.asax", Resources.Global_93);
                    File.WriteAllText($@"{APPLIANCE_PATH}{realm}\Global.asax.vb", Resources.Global_vb_93);
                    return;

                case "9.2":
                    File.WriteAllText($@"{APPLIANCE_PATH}{realm}\Global.asax", Resources.Global_92);
                    File.WriteAllText($@"{APPLIANCE_PATH}{realm}\Global.asax.vb", Resources.Global_vb_92);
                    return;

                case "9.1":
                    File.WriteAllText($@"{APPLIANCE_PATH}{realm}\Global.asax", Resources.Global_91);
                    File.WriteAllText($@"{APPLIANCE_PATH}{realm}\Global.asax.vb", Resources.Global_vb_91);
                    return;

                default:
                    Logging.Log("Version not supported in this installer");
                    return;
            }

        }

        /// <summary>
        /// The folder is created first because File.Copy does not create directories.
        /// </summary>
        private static void BackupRealm(string realmName)
        {
            Directory.CreateDirectory($@"{BACKUP_PATH}\{realmName}");

            File.Copy($@"{APPLIANCE_PATH}{realmName}\Global.asax", $@"{BACKUP_PATH}\{realmName}\Global.asax");

            File.Copy($@"{APPLIANCE_PATH}{realmName}\Global.asax.vb", $@"{BACKUP_PATH}\{realmName}\Global.asax.vb");
        }


        private static void RevertRealmWithBackup(string realmName)
        {           
            File.Copy($@"{BACKUP_PATH}\{realmName}\Global.asax", $@"{APPLIANCE_PATH}{realmName}\Global.asax", true);

            File.Copy($@"{BACKUP_PATH}\{realmName}\Global.asax.vb", $@"{APPLIANCE_PATH}{realmName}\Global.asax.vb", true);
        }


        private bool CompareFileSHA1(string targetFilePath, string fileRelativePath)
        {
            var fileIdentical = true;
            // One XmlDocument is shared by all realm tasks; the lock serializes the XPath queries
            // on it.
            lock(_xmlDoc)
            {
                var fileHashes = GetSHA1HashesFromXML(_xmlDoc, _appVersion, fileRelativePath, _updateSource);

                if(fileHashes != null)
                {
                    var customerFileHash = GetSHA1HashFromFile(targetFilePath);
                    // A match with any listed hash counts, so several entries for the same file
                    // name are all accepted.
                    fileIdentical = fileHashes.Contains(customerFileHash);
                }    
            }            
               
            return fileIdentical;
        }

        private string GetSHA1HashFromFile(string filePath, bool embeddedRes = false)
        {
            var hash = "";
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var sha1 = new SHA1CryptoServiceProvider())
            {
                sha1.ComputeHash(stream);
                // Gives 40 lowercase hex characters without dashes, the form used by the sha1
                // attributes in the XML.
                hash = BitConverter.ToString(sha1.Hash).Replace("-", "").ToLower();
            }            
            
            return hash;
        }

        private string[] GetSHA1HashesFromXML(XmlDocument xmlDoc, string appVersion, string file, string source)
        {
            var hashes = "";
            // translate lowercases the name attribute, and the file name is lowercased too, so the
            // match ignores case. source is an element name such as NorsaNo0 or NorsaNo1-x.
            var fileElement = xmlDoc.SelectSingleNode($"/data/version[@build='{appVersion}']/{source}/file[translate(@name, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')='{file.ToLower()}']");

            if(fileElement != null)
            {
                var fileNodes = xmlDoc.SelectNodes($"/data/version[@build='{appVersion}']/{source}/file[translate(@name, 'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz')='{file.ToLower()}']");

                foreach (XmlNode fileNode in fileNodes)
                {
                    // Each hash is added with a leading comma; the split with RemoveEmptyEntries
                    // drops the empty first entry, e.g. ",abc,def" gives [abc, def].
                    hashes = hashes + "," + fileNode.Attributes["sha1"].Value;
                }
            }
            else
            {
                return null;
            }

            return hashes.Split(DELIMITERS, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
