/*
 * Installs or removes the hotfix and reports failures through the public error field rather than
 * by throwing, so callers check error after each call. Install runs its checks in a fixed order:
 * the .NET release from the registry, then the installed Windows hotfixes read through WMI, then
 * the backup folder, then the appliance's version file, then customized realms. Only after all of
 * them pass does it back up and overwrite the files. The check against msPatches uses the
 * dotNetv48 flag, which Get45PlusFromRegistry sets, so that method must run first. Uninstall
 * restores the backup.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;

namespace EvroFen
{
    public class Hotfix
    {
        public string error = "";
        /// <summary>
        /// Set only by Get45PlusFromRegistry; it picks which msPatches list MSPatchInstalled
        /// compares against.
        /// </summary>
        bool dotNetv48;

        private const string subkey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\";
        static Dictionary<string, string[]> msPatches = new Dictionary<string, string[]>
        {
            {"48", new string[] {"KB4533005", "KB4533003", "KB4533004", "KB4532997", "KB4532933"} },
            {"non48", new string[] {"KB4533012", "KB4533010", "KB4533011", "KB4530689", "KB4534271"} }
        };
        public Hotfix()
        {
        }

        public void Install(bool customOverride = false)
        {
            // Sets error when .NET is older than 4.6 or not found, and sets dotNetv48 for the
            // patch check below.
            Get45PlusFromRegistry();

            if(!string.IsNullOrEmpty(error))
            {
                return;
            }

            // With customOverride the missing patch is only logged and installation goes on.
            if(!MSPatchInstalled())
            {
                if(customOverride)
                {
                    Logging.Log("Required Microsoft Security and Quality Rollup for .NET Framework hotfix not found. Continuing based on override flag");
                }
                else
                {
                    error = "Required Microsoft Security and Quality Rollup for .NET Framework hotfix not found. See NorsaNo hotfix documentation for Microsoft hotfix requirements";
                    Logging.Log(error);
                    return;
                }
            }

            // The backup folder serves as the "already installed" marker; RevertToBackup deletes
            // it, which lets Install run again.
            if(FileManager.BackupExists())
            {
                error = "The hotfix has already been run on this appliance.";
                return;
            }

            if(!File.Exists($@"{FileManager.APPLIANCE_PATH}NorsaNo0\bin\MFC.WebApp.NorsaNo.dll"))
            {
                error = "This is not a NorsaNo IdP appliance. Could not find IdP version file.";
                return;
            }

            // The realm NorsaNo0's web app assembly supplies the version used for every realm.
            var v = FileVersionInfo.GetVersionInfo($@"{FileManager.APPLIANCE_PATH}NorsaNo0\bin\MFC.WebApp.NorsaNo.dll");

            var version = $"{v.FileMajorPart}.{v.FileMinorPart}";

            // The customization check looks up the XML build attribute in a padded form, e.g. file
            // version 19.7.1.x gives "19.07.01", 19.7.0.x gives "19.07", and 9.3.x stays "9.3".
            if(version == "19.7")
            {
                version = "19.07";
                if(v.FileBuildPart == 1)
                {
                    version += ".01";
                }

            }

            CustomizationChecker.CheckCustomization(version);            

            // custom is a static flag that any realm task sets to true; with customOverride the
            // conflict is ignored.
            if(CustomizationChecker.custom && !customOverride)
            {
                error = "Conflicting customizations have been made on the appliance. Refer to the Hotfix log to see which realms are custom and contact NorsaNo support for assistance";
                return;
            }

            // The backup must finish before ApplyResources overwrites the files. ApplyResources
            // gets the unpadded major.minor that its switch expects. Both throw when a realm fails.
            try
            {
                FileManager.Backup();
                FileManager.ApplyResources($"{v.FileMajorPart}.{v.FileMinorPart}");
            }
            catch(AggregateException e)
            {
                // Only the first inner exception's message goes into error; the others are
                // dropped.
                error = "The hotfix files could not be backed up or applied: " + e.Flatten().InnerExceptions[0].Message;
                Logging.Log(error);
            }
   
        }

        public void Uninstall()
        {
            if(FileManager.BackupExists())
            {
                try
                {
                    FileManager.RevertToBackup();
                }
                catch(AggregateException e)
                {
                    error = "The backup files could not be restored: " + e.Flatten().InnerExceptions[0].Message;
                    Logging.Log(error);
                }
            }
            else
            {
                // No restore is attempted; nothing is logged here, only error is set.
                error = "There is no backup files to revert to at " + FileManager.BACKUP_PATH;
            }
        }

        private bool MSPatchInstalled()
        {
            var installed = false;
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT HotFixID FROM Win32_QuickFixEngineering"))
            using (ManagementObjectCollection quickFixes = searcher.Get())
            {
                foreach (ManagementObject quickFix in quickFixes)
                {
                    // Each WMI object is disposed as the loop moves on, including the one it
                    // breaks out on.
                    using (quickFix)
                    {
                        // Both keys exist in msPatches, so hotFixIds is never left null; a single
                        // match among the installed hotfix IDs is enough.
                        msPatches.TryGetValue(dotNetv48 ? "48" : "non48", out string[] hotFixIds);
                        if (hotFixIds.Contains(quickFix["HotFixID"].ToString()))
                        {
                            Logging.Log("Required Microsoft hotfix found. Continuing with hotfix installation");
                            installed = true;
                            break;
                        }
                    }
                }
            }
            return installed;
        }

        private void Get45PlusFromRegistry()
        {
            // The 32-bit registry view is read; a missing key or Release value counts as no .NET
            // 4.6.
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(subkey))
            {
                if (ndpKey != null && ndpKey.GetValue("Release") != null)
                {
                    var version = CheckFor45PlusVersion((int)ndpKey.GetValue("Release"));
                    Logging.Log($"This appliance's .NET Framework Version: {version}");
                    if(version == "4.8")
                    {
                        dotNetv48 = true;
                    }
                    // 393295 is the same threshold CheckFor45PlusVersion maps to "4.6", so
                    // anything it would name 4.5.x or below fails here.
                    if (((int)ndpKey.GetValue("Release")) < 393295)
                    {
                        error = ".Net Framework 4.6 and above is required";
                        Logging.Log(error);
                        return;
                    }
                }
                else
                {
                    error = ".Net Framework 4.6 and above is required";
                    Logging.Log(error);
                }
            }
        }

        // Checking the version using >= will enable forward compatibility.
        string CheckFor45PlusVersion(int releaseKey)
        {
            // Thresholds are tested from highest to lowest, so the first match wins; e.g. 461900
            // fails the 528040 test and passes 461808, giving "4.7.2".
            if (releaseKey >= 528040)
                return "4.8";
            if (releaseKey >= 461808)
                return "4.7.2";
            if (releaseKey >= 461308)
                return "4.7.1";
            if (releaseKey >= 460798)
                return "4.7";
            if (releaseKey >= 394802)
                return "4.6.2";
            if (releaseKey >= 394254)
                return "4.6.1";
            if (releaseKey >= 393295)
                return "4.6";
            if (releaseKey >= 379893)
                return "4.5.2";
            if (releaseKey >= 378675)
                return "4.5.1";
            if (releaseKey >= 378389)
                return "4.5";
            // This line should never execute. A non-null release key should mean
            // that 4.5 or later is installed.
            return "No 4.5 or later version detected";
        }
    }
}
