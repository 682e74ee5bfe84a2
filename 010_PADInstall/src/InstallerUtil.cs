/*
 * Detects whether SQL Server is registered on the machine by reading its key under
 * HKEY_LOCAL_MACHINE, and whether the ZENVETO_TORRERIO instance is among its entries.
 * IsExpressEditionInstalled first calls SetProcessorType, which picks CurrentProcessorType and the
 * starting RegistryRoot from the process and OS bitness, then reads the subkeys of that root.
 * Results are left in the public properties, so callers read IsTorrerioInstalled after the call
 * returns.
 */
using System;
using System.Data.SqlClient;
using System.Security.AccessControl;
using Microsoft.Win32;


namespace PAD.Install
{
    /// <summary>
    /// This is a utility class containing common utility method.
    /// </summary>
    public class InstallerUtil
    {
        public ProcessorType CurrentProcessorType { get; set; }
        public string RegistryRoot { get; set; }


        /// <summary>
        /// Only ever set to true in this class and never cleared, so a true result persists across
        /// repeated calls.
        /// </summary>
        public bool IsTorrerioInstalled { get; set; }

        /// <summary>
        /// Set Processor type based on the OS.
        /// if the processor type is 64 bit, for all keys, "Wow6432Node" to be included in registry root.
        /// </summary>
        public void SetProcessorType()
        {
            string registryroot = string.Empty;

            // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one; for any other size
            // CurrentProcessorType keeps its prior value and RegistryRoot becomes empty.
            if (IntPtr.Size == 4)
            {
                CurrentProcessorType = Environment.Is64BitOperatingSystem ? ProcessorType.BIT64 : ProcessorType.BIT32;
                registryroot = @"Software\Microsoft\Microsoft SQL Server\";
            }
            else if (IntPtr.Size == 8)
            {
                CurrentProcessorType = ProcessorType.BIT64;
                registryroot = @"Software\Wow6432Node\Microsoft\Microsoft SQL Server\";
            }

            RegistryRoot = registryroot;
        }

        /// <summary>
        /// Check if express edition is installed, we search registry for the keys.
        /// Additionally also check if TORRERIO instance is present.
        /// </summary>
        public bool IsExpressEditionInstalled()
        {
            LogExtensions.LogThis("Searching the system for Sql Server Express Edition installation.");

            try
            {
                SetProcessorType();

                LogExtensions.LogThis(string.Format("We have detected Processor Type = {0}",
                    CurrentProcessorType.ToString()));

                var key = Registry.LocalMachine.OpenSubKey(RegistryRoot,
                    RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);

                // A 32-bit process on a 64-bit OS reads the redirected 32-bit registry view, so if
                // that root is missing or empty the plain path is retried explicitly in the 64-bit
                // view.
                if (CurrentProcessorType == ProcessorType.BIT64 && (key == null || key.GetSubKeyNames().Length == 0))
                {
                    if (key != null)
                        key.Close();
                    RegistryRoot = @"Software\Microsoft\Microsoft SQL Server\";
                    key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(RegistryRoot,
                        RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);
                }

                // Disposing a null key is allowed, and this using block closes whichever key was
                // opened on every return path.
                using (key)
                if (key != null)
                {
                    string[] keyNames = key.GetSubKeyNames();

                    if (keyNames.Length == 0)
                    {
                        LogExtensions.LogThis("Sql Server Express Edition not installed.");
                        return false;
                    }

                    foreach (var keyName in keyNames)
                    {
                        if (keyName.ToUpper().ToUpper().Equals("ZENVETO_TORRERIO"))
                        {
                            LogExtensions.LogThis(string.Format("We found {0} in registry {1}, hence we induce TORRERIO Is installed.",
                                keyName, RegistryRoot));
                            IsTorrerioInstalled = true;
                            break;
                        }
                        else if (keyName.StartsWith("MSSQL."))
                        {
                            // GetValue with a default of "" yields an empty string when the key
                            // has no default value, so ToString cannot fail here.
                            using (var key2 = key.OpenSubKey(keyName.ToString(), RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey))
                            if (key2 != null && key2.GetValue("", "").ToString().ToUpper() == "ZENVETO_TORRERIO")
                            {
                                LogExtensions.LogThis(string.Format("We found {0} in registry {1}, hence we induce TORRERIO Is installed.",
                                    keyName, RegistryRoot));
                                IsTorrerioInstalled = true;
                                break;
                            }
                        }
                    }
                    // True means at least one subkey exists, whether or not the instance was
                    // found.
                    return true;

                }
            }
            catch (Exception e)
            {
                LogExtensions.LogThis(e);
                // Logged then rethrown, so registry errors reach the caller instead of being
                // reported as false.
                throw;
            }

            // Reached only when no key could be opened under any lookup tried.
            return false;
        }
    }
}
