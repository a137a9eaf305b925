using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;

namespace EvroFen
{
    /// <summary>
    /// Sets the static custom flag when any realm's Global.asax files differ from the hashes listed
    /// for the appliance version. Nothing here resets custom, so once true it stays true for the
    /// process.
    /// </summary>
    public class CustomizationChecker
    {
        public static bool custom = false;

        public static void CheckCustomization(string applianceVersion)
        {

            try
            {
                var xmlDoc = new XmlDocument();

                // Called without Template, so Template is never scanned.
                List<string> realmPaths = FileManager.ListAllRealmPaths();

                Logging.Log("Scanning current appliance for any customization(s)...");

                xmlDoc.LoadXml(Properties.Resources.BuildData);

                //Instantiate a queue object to put the tasks into while they are still running
                Queue<Task> taskQueue = new Queue<Task>();

                //Loop through all realm paths
                for (int i = 0; i < realmPaths.Count; i++)
                {
                    var strRealmName = realmPaths[i].Replace(FileManager.APPLIANCE_PATH, "");

                    // Realm folders containing "norsano0" are checked against the NorsaNo0
                    // hashes; all others use NorsaNo1-x.
                    var updateSource = strRealmName.ToLower().Contains("norsano0") ? "NorsaNo0" : "NorsaNo1-x";

                    Task task = new Task(() => CheckSingleRealmCustomization(xmlDoc, applianceVersion, updateSource, strRealmName));

                    //Adding each task to the queue
                    taskQueue.Enqueue(task);

                    //Starting each task
                    task.Start();
                }

                //After all tasks from the queue are complete, the application will move forward. This effectively makes the application await asynchronous methods
                Task allTask = Task.Factory.ContinueWhenAll(taskQueue.ToArray(), (c) =>
                {
                    if (custom)
                        Logging.Log("Customizations have been made.");
                    else
                        Logging.Log("There are no customizations on the appliance. Proceeding with installation");
                });

                Logging.Log("Waiting for customization check tasks to finish...");
                allTask.Wait();
                Logging.Log("Done waiting for customization check tasks to finish...");
            }
            catch(Exception e)
            {
                // Exceptions are only logged; custom keeps its current value and Install
                // continues.
                Logging.Log("CheckCustomization exception: " + e.ToString());
            }                      
        }

        private static void CheckSingleRealmCustomization(XmlDocument xmlDoc, string version, string source, string realm)
        {
            FileManager fm = new FileManager(xmlDoc, version, source, realm);

            var paths = FileManager.GetFiles($"{FileManager.APPLIANCE_PATH}{realm}");

            try
            {
                foreach(var path in paths)
                {
                    fm.CheckSHA1(path);
                }

                if(fm.CustomizedFiles.Count > 0)
                {
                    Logging.Log("The following realm is customized: " + realm);
                    custom = true;
                }
            }
            catch(Exception e)
            {
                // A realm that throws is logged but not marked as custom.
                Logging.Log(string.Format("{0}: exception: {1}", realm, e.ToString()));
            }
        }
    }
}
