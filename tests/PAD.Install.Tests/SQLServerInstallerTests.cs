using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using PAD.Install;
using Xunit;

namespace PAD.Install.Tests
{
    public class SQLServerInstallerTests
    {
        /// <summary>
        /// The installer runs the assembly's [RunInstaller] classes: one of them starts the SQL Server set-up for this
        /// machine's processor, patching up to the version of the SQL\ scripts that ship beside it. Setup.exe and the
        /// server are not here: the set-up's command line is read from its log.
        /// </summary>
        [Fact]
        public void InstallStartsTheSetUpForThisProcessorUpToTheShippedScriptsVersion()
        {
            var installer = typeof(SQLServer).Assembly.GetTypes()
                .Where(t => t.GetCustomAttribute<RunInstallerAttribute>()?.RunInstaller == true)
                .Select(Activator.CreateInstance).OfType<SQLServerInstaller>().Single();
            var log = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(log);
            try
            {
                // As the installer runs custom actions (Mono's Installer.Install does not call this step).
                typeof(Installer).GetMethod("OnAfterInstall", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(installer, new object[] { new Hashtable() });
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Contains((Environment.Is64BitOperatingSystem ? @"64BIT\" : @"32BIT\") + "setup.exe /q ", log.ToString());
            Assert.Equal(317, installer.GetSQLServer().MaxVersion);
            Assert.Contains("VALUES (317,", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SQL", "Database_Script.sql")));
        }
    }
}
