using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.IO;

namespace PAD.Install
{
    /// <summary>
    /// This class executes after installation.
    /// It installs SQL Server Express Edition and creates or updates the database - <see cref="SQLServer"/>.
    /// </summary>
    [RunInstaller(true)]
    public class SQLServerInstaller : System.Configuration.Install.Installer
    {
        protected override void OnAfterInstall(IDictionary savedState)
        {
            GetSQLServer().RunDatabaseInstaller();
            base.OnAfterInstall(savedState);
        }

        /// <summary>
        /// Creates the set-up for the processor type of this machine, up to the installer's database version (SQL\VersionInfo.xml).
        /// </summary>
        public SQLServer GetSQLServer()
        {
            InstallerUtil util = new InstallerUtil();
            util.SetProcessorType();

            DataSet versionInfo = new DataSet();
            versionInfo.ReadXml(Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "SQL", "VersionInfo.xml"));

            return new SQLServer(util.CurrentProcessorType) { MaxVersion = Convert.ToInt32(versionInfo.Tables[0].Rows[0]["Version"]) };
        }
    }
}
