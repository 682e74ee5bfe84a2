using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;


/// <summary>
/// Custom Dll to create database instance and database during installation.
/// </summary>
namespace PAD.Install
{
    /// <summary>
    /// This class helps users in installing SQL Server Express Edition & Creating database.
    /// </summary>
    public class SQLServer
    {
        public SQLServerProcessStarter PStarter { get; set; }
        public int DBVersion { get; set; }
        public int MaxVersion { get; set; }
        public ProcessorType CurrentProcessor { get; set; }
        InstallerUtil IUtil = new InstallerUtil();

        public SQLServer(ProcessorType currentProcessor)
        {
            CurrentProcessor = currentProcessor;
        }

        /// <summary>
        /// Install Sql Server Database
        /// </summary>
        public void RunDatabaseInstaller()
        {
            ExtractFiles();
            CreateSQLInstance();
            CreateDatabase();
        }

        /// <summary>
        /// Create SQL Express instance starter object - <see cref="SQLServerProcessStarter"/>. 
        /// </summary>
        SQLServerProcessStarter GetSqlProcessStarter()
        {
            return new SQLServerProcessStarter("Install"
                        , "ZENVETO_TORRERIO"
                        , "SQL"
                        , "TorrerioWinAdmin"
                        , "<SQL_SERVICE_PASSWORD>"
                        , "<SA_PASSWORD>"
                        , "SQL");
        }

        /// <summary>
        /// Reads and executes the contents of .Sql files.
        /// </summary>
        /// <param name="scriptfilename">.sql File name</param>
        /// <param name="cn">Connection object associated with the current connection</param>
        void RunSqlScript(string scriptfilename, SqlConnection cn)
        {
            SqlTransaction transaction = null;
            try
            {
                SqlCommand cm = null;
                FileInfo file = new FileInfo(Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), scriptfilename));

                LogExtensions.LogThis(string.Format("Reading SQL File: {0}", file.Name));

                if (Path.GetFileName(scriptfilename).ToUpper() != "DATABASE_SCRIPT.SQL")
                {
                    //Transaction object for each file execution. Its mainly because for some database script.
                    //we get following error for all sql in that file.
                    //The specified schema name "dbo" either does not exist or you do not have permission to use it.
                    transaction = cn.BeginTransaction();
                }

                using (TextReader tr = file.OpenText())
                {
                    string line = null;
                    string sql = string.Empty;

                    LogExtensions.LogThis("Creating/Updating database objects.");

                    //Read the file line by line.
                    while ((line = tr.ReadLine()) != null || line == null)
                    {
                        //Check if new sql block starts or file has ended.
                        //If any above conditions are met, we execute the previous sql sql which holds the sql.
                        //to be executed successfully. 
                        if (line == null || line.Trim().StartsWith("GO", StringComparison.OrdinalIgnoreCase))
                        {
                            if (!string.IsNullOrEmpty(sql))
                            {
                                try
                                {

                                    cm = new SqlCommand(sql, cn);
                                    if (Path.GetFileName(scriptfilename).ToUpper() != "DATABASE_SCRIPT.SQL")
                                    {
                                        //Assign a transaction before executing a sql statement.
                                        cm.Transaction = transaction;
                                    }
                                    LogExtensions.LogThis(string.Format("Executing {0}", sql));
                                    cm.ExecuteNonQuery();

                                }
                                catch (Exception e)
                                {
                                    //Exceptions will be ignored. We execute file line by line.
                                    //We want to execute all sql statement irrespective , whether it failed or passed.
                                    //ignore any detected exceptions.
                                    LogExtensions.LogThis(e);
                                }

                                sql = string.Empty;
                            }
                        }
                        else
                        {
                            //keep adding to the sql until the block reaches "GO" statement.
                            sql += line + "\n";
                        }

                        if (line == null)
                        {
                            //end of file. Break.
                            break;
                        }
                    }
                    tr.Close();
                }

                if (Path.GetFileName(scriptfilename).ToUpper() != "DATABASE_SCRIPT.SQL")
                {
                    //commit the transaction.
                    transaction.Commit();
                }
            }
            catch (Exception e)
            {
                if (Path.GetFileName(scriptfilename).ToUpper() != "DATABASE_SCRIPT.SQL")
                {
                    //rollback incase if any exception occurs.
                    transaction.Rollback();
                }

                LogExtensions.LogThis(e);
                throw;
            }

        }

        /// <summary>
        /// Creates database. Installs new database or updates existing database.
        /// Files : Database_Script.sql and the numbered update scripts up to MaxVersion are read and its content executed in sql server database.
        /// </summary>
        bool CreateDatabase()
        {
            if (!IUtil.IsExpressEditionInstalled())
            {
                LogExtensions.LogThis("SQL Server Express Edition not installed properly. Installation aborted.");
                return false;
            }

            LogExtensions.LogThis("Starting database creation.");

            try
            {
                bool createdb = false;
                string result = "";

                using (SqlConnection cn = new SqlConnection(@"Data Source=(local)\ZENVETO_TORRERIO;Integrated Security=SSPI;"))
                {
                    cn.Open();

                    LogExtensions.LogThis("SQL Server connected successfully.");

                    //check if database exists.
                    SqlCommand cm = new SqlCommand("SELECT Name FROM sys.databases where name='MICAWIN'", cn);
                    object ob = cm.ExecuteScalar();

                    if (ob != null)
                    {
                        result = ob.ToString();
                    }

                    if (result.ToUpper() == "MICAWIN")
                    {
                        //database exists.
                        createdb = true;
                        cn.ChangeDatabase("MICAWIN");
                    }

                    if (!createdb)
                    {
                        LogExtensions.LogThis("Installing database.");
                        RunSqlScript(@"SQL\Database_Script.sql", cn);

                        cn.ChangeDatabase("MICAWIN");
                        LogExtensions.LogThis("TORRERIOWin database created.");
                    }

                    if (SelectUpdateFileVersion(cn))
                    {
                        LogExtensions.LogThis("TORRERIOWin database creation completed successfully.");
                    }
                    else
                    {
                        LogExtensions.LogThis("TORRERIOWin database creation is not successfull.");
                        return false;
                    }
                }

            }
            catch (Exception e)
            {
                LogExtensions.LogThis(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts sql server installer and creates instance.
        /// </summary>
        bool CreateSQLInstance()
        {
            LogExtensions.LogThis("Starting SQL Server Installation.");

            try
            {
                //for now supports atmost one instance per server
                PStarter = PStarter ?? GetSqlProcessStarter();

                //set batch processor.
                PStarter.CurrentProcessor = CurrentProcessor;

                string cmd = PStarter.GetFullPath();


                LogExtensions.LogThis(HideSecret(HideSecret(cmd, PStarter.UserPassword), PStarter.SAPassword));


                using (Process proc = new Process())
                {
                    int separator = cmd.IndexOf(' ');
                    proc.StartInfo = separator < 0
                        ? new ProcessStartInfo(cmd)
                        : new ProcessStartInfo(cmd.Substring(0, separator), cmd.Substring(separator + 1));
                    proc.Start();
                    proc.WaitForExit();
                }
            }
            catch (Exception e)
            {
                LogExtensions.LogThis(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Replaces a secret in a text before it is written to the log.
        /// </summary>
        static string HideSecret(string text, string secret)
        {
            return string.IsNullOrEmpty(secret) ? text : text.Replace(secret, "****");
        }

        /// <summary>
        /// Checks database version and updates the change.
        /// </summary>
        bool SelectUpdateFileVersion(SqlConnection cn)
        {
            try
            {
                SetDatabaseVersion(cn);

                if (DBVersion == -1)
                {
                    return false;
                }
                else if (DBVersion == MaxVersion)
                {
                    //MaxVersion is the installer version.
                    //DBVersion is the local database version.
                    LogExtensions.LogThis("Database version is same as the installer version. No database changes has been done");
                    return true;
                }
                else if (DBVersion < MaxVersion)
                {
                    //If DBVersion is less than installer version, we update db until dbversion is equal to installer db version..
                    for (int i = DBVersion + 1; i <= MaxVersion; i++)
                    {
                        try
                        {
                            RunSqlScript(@"SQL\" + i.ToString() + ".sql", cn);
                            SqlCommand cmd = new SqlCommand("Update DatabaseVersion Set VersionNo = " + i.ToString() + " ", cn);
                            cmd.ExecuteNonQuery();
                        }
                        catch (Exception e)
                        {
                            LogExtensions.LogThis(e);
                            return false;
                        }
                    }

                }
            }
            catch (Exception e)
            {
                LogExtensions.LogThis(e);
                return false;
            }

            return true;

        }

        /// <summary>
        /// Set Database Version
        /// </summary>
        /// <param name="cn">SQL Connection</param>
        public void SetDatabaseVersion(SqlConnection cn)
        {
            DBVersion = GetDatabaseVersion(cn);
            if (MaxVersion >= 55 && DBVersion != -1 && DBVersion < 55)
            {
                DBVersion = 54;
            }
        }

        /// <summary>
        /// Get Database Version from DatabaseVersion table.
        /// </summary>
        int GetDatabaseVersion(SqlConnection sqlcn)
        {
            LogExtensions.LogThis("Checking database version information.");

            try
            {

                string result = "";

                SqlCommand cmd = new SqlCommand("SELECT Name FROM sys.objects WHERE object_id = OBJECT_ID(N'DatabaseVersion') AND type in (N'U')", sqlcn);

                object ob = cmd.ExecuteScalar();

                if (ob != null)
                {
                    result = ob.ToString().ToUpper();
                }
                else
                {
                    LogExtensions.LogThis("Creating database version information.");

                    SqlCommand cm1 = new SqlCommand("CREATE TABLE DatabaseVersion" + "(VersionNo int, UpdateDate datetime)", sqlcn);
                    cm1.ExecuteNonQuery();

                    SqlCommand cm = new SqlCommand("Insert Into DatabaseVersion Values(1, GetDate())", sqlcn);
                    cm.ExecuteNonQuery();

                    LogExtensions.LogThis("Current database version - 1");

                    return 1;
                }

                if (result.Equals("DATABASEVERSION"))
                {
                    SqlCommand cm = new SqlCommand("SELECT VersionNo FROM [MICAWIN].[dbo].[DatabaseVersion]", sqlcn);

                    ob = cm.ExecuteScalar();

                    if (ob != null)
                    {
                        LogExtensions.LogThis(String.Format("Current database version - " + ob.ToString()));
                        return Convert.ToInt32(ob.ToString());
                    }
                }

            }
            catch (Exception e)
            {
                LogExtensions.LogThis(e);
                throw;
            }

            LogExtensions.LogThis("Unable to ascertain database version.");

            return -1;
        }

        /// <summary>
        /// Extracts Sql Files.
        /// </summary>
        bool ExtractFiles()
        {
            try
            {
                using (Process myProcess = new Process())
                {

                    ProcessStartInfo info = new ProcessStartInfo();

                    switch (CurrentProcessor)
                    {
                        case ProcessorType.BIT32:
                            info.FileName = "SQLEXPR32_x86_ENU.exe";
                            info.Arguments = "/x:32BIT";
                            break;

                        case ProcessorType.BIT64:
                            info.FileName = "SQLEXPR_x64_ENU.exe";
                            info.Arguments = "/x:64BIT";
                            break;
                    }

                    myProcess.StartInfo = info;
                    myProcess.Start();
                    myProcess.WaitForExit();

                }
                return true;
            }
            catch
            {
            }

            return false;
        }
    }
}
