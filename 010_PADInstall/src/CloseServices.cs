using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;

namespace PAD.Install
{
    /// <summary>
    /// This class executes after installation.
    /// It kills all running processes whose name starts with PAD.
    /// </summary>
    [RunInstaller(true)]
    public class CloseServices : System.Configuration.Install.Installer
    {
        protected override void OnBeforeInstall(IDictionary savedState)
        {
            base.OnBeforeInstall(savedState);
        }

        protected override void OnAfterInstall(IDictionary savedState)
        {
            KillProcess("PAD");
            base.OnAfterInstall(savedState);
        }

        private bool IsProcessExists(string processname)
        {
            foreach (Process process in Process.GetProcesses())
            {
                if (process.ProcessName.Equals(processname, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        private void KillProcess(string processname)
        {
            foreach (Process process in Process.GetProcesses())
            {
                if (process.ProcessName.StartsWith(processname))
                {
                    try
                    {
                        // Kill all processes with name starting as "PAD".
                        process.Kill();
                    }
                    catch
                    {
                        // Ignore if any exception occurs.
                    }
                }
            }
        }
    }
}
