/*
 * Installs or upgrades a SQL Server database from script files in the application directory. Main
 * connects to the local instance and hands the open connection to CreateDatabase. CreateDatabase
 * looks for the database named in VersionInfo.xml, creates it with Database_Script.sql if it is
 * absent, and switches the connection to it. SelectUpdateFileVersion then reads the stored version
 * and runs the numbered scripts from the next version up to MaxVersion, recording each number, and
 * finally writes the service URL configuration row. The first row of VersionInfo.xml's first table
 * is loaded once and cached, and it supplies Version, dbname and SERVICEURL; the exit code reports
 * how the run ended.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using System.Security;
using Microsoft.Data.SqlClient;
using Microsoft.SqlServer.Server;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using TORRERIO.InstallDB.Properties;


namespace TORRERIO.InstallDB
{
    /// <summary>
    /// The only instance state is the cached version data, database name and version number. Main
    /// creates a single instance, and all of its work runs on the one connection Main passes in.
    /// </summary>
    class Program
    {
        #region constants
        /// <summary>
        /// The connection string for the database server
        /// </summary>
        private const string MS_CON_STRING = @"Data Source=(local)\ZENVETO_TORRERIO;Trusted_Connection=True;UID=sa;PWD=<password>;Initial Catalog=master;";

        /// <summary>
        /// Successful update of database
        /// </summary>
        private const Int32 RETURN_SUCCESS = 0;
        /// <summary>
        /// Generic error in updating the database
        /// </summary>
        private const Int32 RETURN_FAILURE_GENERIC = 10001;
        /// <summary>
        /// Security related error on updating the database
        /// </summary>
        private const Int32 RETURN_FAILURE_SECURITY = 10002;
        /// <summary>
        /// Server error on updating the database (when we're working with virtual servers)
        /// </summary>
        private const Int32 RETURN_FAILURE_SERVER = 10003;
        #endregion

        /// <summary>
        /// Set by SetDatabaseVersion. GetDatabaseVersion yields -1 when the version row can't be
        /// read.
        /// </summary>
        private int _dbVersion;
        /// <summary>
        /// Filled from the XML on first use and kept once it is non-empty.
        /// </summary>
        private string _dataBaseName;

        /// <summary>
        /// Assigned before ReadXml runs, so after a failed read, later accesses get this possibly
        /// empty DataSet instead of reading the file again.
        /// </summary>
        private DataSet _versionInfoDataSet;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is in verbose mode.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is in verbose mode; otherwise, <c>false</c>.
        /// </value>
        private static Boolean IsInVerboseMode
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the backup file path.
        /// </summary>
        /// <value>The backup file path.</value>
        private static string BackupFilePath
        {
            get;
            set;
        }

        /// <summary>
        /// Defines the entry point of the application.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private static Int32 Main(string[] args)
        {
            // Each exception type maps to its own exit code. SmoException derives from Exception,
            // so its handler has to come before the general one.
            try
            {

                "Starting patching database, please wait...".LogThis();

                SqlConnection cn = new Microsoft.Data.SqlClient.SqlConnection(MS_CON_STRING);
                // ServerConnection wraps cn, so SqlConnectionObject below hands back that same
                // connection; closing it and disposing cn release one connection.
                ServerConnection svrConn = new ServerConnection(cn);
                Server _server = new Server(svrConn);

                Program program = new Program();

                SqlConnection connection = null;
                connection = svrConn.SqlConnectionObject;

                // False means creating or upgrading failed. The connection is released and the
                // generic failure code is returned.
                if (!program.CreateDatabase(connection))
                {
                    connection.Close();
                    cn.Dispose();
                    return RETURN_FAILURE_GENERIC;
                }
                connection.Close();
                cn.Dispose();
            }
            catch (System.Security.SecurityException ex)
            {
                ex.LogThis();
                return RETURN_FAILURE_SECURITY;
            }
            catch (Microsoft.SqlServer.Management.Smo.SmoException ex)
            {
                ex.LogThis();
                return RETURN_FAILURE_SERVER;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return RETURN_FAILURE_GENERIC;

            }
            finally
            {

            }
            // Reached only when CreateDatabase returned true and nothing threw.
            return RETURN_SUCCESS;

        }

        /// <summary>
        /// Creates the database.
        /// </summary>
        /// <param name="connection">The connection.</param>
        private bool CreateDatabase(SqlConnection connection)
        {
            try
            {
                bool dbExists = false;

                string checkDBQuery = string.Empty;

                "Trying to connect to the database ...".LogThis();

                // The connection stays open after this, and every later script and version query
                // in this class runs on it.
                if (connection.State != ConnectionState.Open)
                    connection.Open();

                // When no row matches, ExecuteScalar yields null and checkDBQuery stays empty, so
                // the database is treated as missing.
                SqlCommand checkCommand = new SqlCommand("SELECT Name FROM sys.databases where name=@name", connection);
                checkCommand.Parameters.AddWithValue("@name", DatabaseName ?? string.Empty);
                object item = checkCommand.ExecuteScalar();
                if (item != null)
                {
                    checkDBQuery = item.ToString();
                }

                // The names are compared case-insensitively, so a stored name that differs only in
                // case still counts as existing.
                if (string.Equals(checkDBQuery, this.DatabaseName, StringComparison.OrdinalIgnoreCase))
                {
                    dbExists = true;
                    // Switching databases makes the version queries and scripts that follow run
                    // inside the target database instead of master.
                    connection.ChangeDatabase(DatabaseName);
                }
                if (!dbExists)
                {
                    "Creating the new database from Database_Script.sql".LogThis();

                    // If the script does not create DatabaseName, the ChangeDatabase call below
                    // throws, and the catch returns false.
                    RunSqlScript("Database_Script.sql", connection);

                    connection.ChangeDatabase(DatabaseName);
                }

                // Upgrade problems come back as false here. A thrown exception is logged and also
                // yields false.
                if (!SelectUpdateFileVersion(connection))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return false;
            }
            return true;
        }

        //
        // Summary:
        //     Stores the failed Sps in a specific location for analysis.
        //
        // Parameters:
        //   scriptfilename:
        //     The name of the file the failed statements are appended to.
        //
        //   directoryName:
        //     The directory holding the file.
        //
        //   errorSqls:
        //     The failed statements.
        //
        // Returns:
        //     true if the statements were stored; otherwise, false.
        public bool StoreFailedSps(string scriptfilename, string directoryName, StringBuilder errorSqls)
        {
            try
            {
                // RunSqlScript passes a relative directory, so it resolves against the process
                // working directory, not the application directory.
                if (!Directory.Exists(directoryName))
                    Directory.CreateDirectory(directoryName);

                string finalFilePath = Path.Combine(directoryName, scriptfilename);

                // The text is appended, so failures from repeated runs of the same script add up
                // in one file. Any IO error yields false.
                File.AppendAllText(finalFilePath, errorSqls.ToString());
                return true;
            }
            catch
            {

                return false;
            }
        }

        //
        // Summary:
        //     Runs the SQL statements from the specified SQL file.
        //
        // Parameters:
        //   scriptfilename:
        //     The name of the SQL file in the application directory.
        //
        //   cn:
        //     The connection the statements are executed on.
        private void RunSqlScript(string scriptfilename, SqlConnection cn)
        {

            // Gathers each failed batch followed by a GO line, in the same batch format as the
            // input script.
            StringBuilder errorSqls = new StringBuilder();
            SqlTransaction transaction = null;
            SqlCommand sqlcmd;

            try
            {
                sqlcmd = null;
                // Scripts are read from the application base directory.
                string tempSqlFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, scriptfilename);
                FileInfo fi = new FileInfo(tempSqlFile);

                string.Format("Trying to locate file : {0}", tempSqlFile).LogThis();

                // Every script except Database_Script.sql (matched case-insensitively through
                // ToUpper) runs inside one transaction. The creation script runs without one.
                if (scriptfilename.ToUpper() != "DATABASE_SCRIPT.SQL")
                {
                    transaction = cn.BeginTransaction();
                }


                string.Format("Trying to open file {0}...", scriptfilename).LogThis();

                using (TextReader textReader = fi.OpenText())
                {
                    string callandfaxline;
                    String commandString = String.Empty;
                    string.Format("Starting to execute scripts from {0}...", scriptfilename).LogThis();

                    // Lines pile up in commandString until a trimmed line starts with GO in any
                    // case, or the file ends; either one runs the pending batch. For example, the
                    // lines "CREATE TABLE T(a int)" and "GO" run one batch, and the GO line itself
                    // is dropped.
                    do
                    {
                        callandfaxline = textReader.ReadLine();

                        // A null line at end of file falls to the else branch, so a last batch
                        // with no trailing GO still runs.
                        if (callandfaxline != null && !callandfaxline.Trim().StartsWith("GO", true, null))
                        {
                            commandString += callandfaxline + "\n";
                        }
                        else
                        {

                            // A leading GO or two GO lines in a row leave commandString empty, and
                            // nothing is executed.
                            if (!(string.IsNullOrEmpty(commandString)))
                            {
                                try
                                {
                                    sqlcmd = new SqlCommand(commandString, cn);
                                    if (scriptfilename.ToUpper() != "DATABASE_SCRIPT.SQL")
                                    {
                                        sqlcmd.Transaction = transaction;
                                    }

                                    // A failing batch does not stop the script. It is logged and
                                    // saved to errorSqls, reading goes on, and inside a
                                    // transaction the later batches still run on it.
                                    sqlcmd.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    commandString.LogThis();
                                    ex.LogThis();

                                    errorSqls.Append(commandString);
                                    errorSqls.Append(Environment.NewLine);
                                    errorSqls.Append("GO");
                                    errorSqls.Append(Environment.NewLine);

                                }
                                // Reset after every attempt, successful or not, so a failed batch
                                // is never joined to the next one.
                                commandString = string.Empty;
                            }
                        }

                    } while ((callandfaxline != null));

                    textReader.Close();

                    // The failed batches are written to SQLStore under the script's own file name,
                    // and only when at least one batch failed.
                    if (errorSqls.Length > 0)
                        StoreFailedSps(scriptfilename, "SQLStore", errorSqls);

                    // This message is logged whether or not any batches ended up in errorSqls.
                    string.Format("Update to database file {0} completed successfully...", scriptfilename).LogThis();
                }

                if (scriptfilename.ToUpper() != "DATABASE_SCRIPT.SQL")
                {
                    // The commit comes after all batches have been tried, so the batches that
                    // succeeded are kept.
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                // Errors from opening the file or committing are logged and rolled back only for
                // transactional scripts. For Database_Script.sql they are swallowed without
                // logging.
                if (scriptfilename.ToUpper() != "DATABASE_SCRIPT.SQL")
                {
                    ex.LogThis();
                    string.Format("Rolling back transaction Exception : {0}", ex.Message).LogThis();
                    transaction.Rollback();
                }
            }

        }

        /// <summary>
        /// Brings the database from its stored version up to MaxVersion one numbered script at a
        /// time. It returns false only when the version reads as -1 or an exception leaves the
        /// loop, and the finally block always runs UpdateUserConfiguration.
        /// </summary>
        private bool SelectUpdateFileVersion(SqlConnection cn)
        {
            try
            {
                try
                {
                    this.SetDatabaseVersion(cn);

                    // -1 gets here only when MaxVersion is below 108, because SetDatabaseVersion
                    // replaces -1 with 107 otherwise.
                    if (this.DBVersion == -1)
                    {
                        return false;
                    }
                    else if (this.DBVersion == this.MaxVersion)
                    {
                        "Database version is already up to date ...".LogThis();
                        return true;
                    }

                    string.Format("Current database version is {0}, updating to {1}...", this.DBVersion, this.MaxVersion).LogThis();
                    // When DBVersion is above MaxVersion, nothing runs and the method still
                    // returns true.
                    if (this.DBVersion < this.MaxVersion)
                    {
                        // For example, DBVersion 3 with MaxVersion 5 runs 4.sql and then 5.sql,
                        // recording 4 and then 5.
                        for (int i = this.DBVersion + 1; i <= this.MaxVersion; i++)
                        {
                            try
                            {
                                string.Format("Running the file No. {0}.sql", i).LogThis();

                                // RunSqlScript reports no failure to this loop, so the version
                                // update below runs after every script.
                                RunSqlScript(i + ".sql", cn);

                                // The table holds one row. The row is updated in place when one
                                // exists, otherwise a row is inserted with the current date; the
                                // update leaves UpdateDate as it was.
                                string updateCmd = string.Format("IF EXISTS (SELECT * FROM DatabaseVersion) BEGIN Update DatabaseVersion Set VersionNo = {0} END ELSE BEGIN INSERT INTO DatabaseVersion Values({0}, GETDATE()) END", i);
                                new SqlCommand(updateCmd, cn).ExecuteNonQuery();


                            }
                            catch (Exception ex)
                            {
                                // The error is logged and the loop moves on to the next version
                                // number.
                                ex.LogThis();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                    return false;
                }
                return true;
            }
            finally
            {
                // Runs on every exit path, including the early returns above.
                UpdateUserConfiguration(cn);
            }

        }

        private void UpdateUserConfiguration(SqlConnection cn)
        {
            string.Format("Updating user configuration to {0}...", this.ServiceURL).LogThis();
            string updateCmd;
            SqlCommand cmd = null;

            try
            {
                // The service URL row is inserted only when no row of type 'SU' exists, so a later
                // install never overwrites an existing value.
                updateCmd = @"IF NOT EXISTS (SELECT * FROM UserConfigurations WHERE TYPE = 'SU')
                    BEGIN
                        INSERT INTO UserConfigurations(USER_ID, TYPE, CONFIG_VALUE)
                        VALUES('ServiceUrl','SU', @serviceUrl)
                    END";

                cmd = new SqlCommand(updateCmd, cn);
                // ServiceURL is empty when the XML has no SERVICEURL column or could not be read.
                cmd.Parameters.AddWithValue("@serviceUrl", this.ServiceURL ?? string.Empty);
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                ex.LogThis();

            }
            finally
            {
                if (cmd != null)
                    cmd.Dispose();
            }
        }

        public void SetDatabaseVersion(SqlConnection cn)
        {
            this.DBVersion = GetDatabaseVersion(cn);
            // The condition holds when MaxVersion is below 108 or DBVersion already reaches 108.
            // Otherwise DBVersion is set to 107, so the upgrade loop starts at 108.sql. For
            // example, a stored 50 with MaxVersion 110 becomes 107, and scripts 108 to 110 run.
            if (!(this.MaxVersion < 108 ? true : this.DBVersion >= 108))
            {
                this.DBVersion = 107;
            }

        }
        private int GetDatabaseVersion(SqlConnection sqlcn)
        {
            try
            {
                string tableName = "";
                // Checks the current database for a user table named DatabaseVersion.
                SqlCommand sqlcmd = new SqlCommand("SELECT Name FROM sys.objects WHERE object_id = OBJECT_ID(N'DatabaseVersion') AND type in (N'U')", sqlcn);
                object tableCheckObj = sqlcmd.ExecuteScalar();
                if (tableCheckObj != null)
                {
                    tableName = tableCheckObj.ToString().ToUpper();
                }
                else
                {

                    // A missing table is created and given version 1, so a fresh database reports
                    // 1 and upgrades begin at 2.sql, unless SetDatabaseVersion raises the starting
                    // point.
                    sqlcmd = new SqlCommand("CREATE TABLE DatabaseVersion(VersionNo int, UpdateDate datetime)", sqlcn);
                    sqlcmd.ExecuteNonQuery();
                    sqlcmd = new SqlCommand("Insert Into DatabaseVersion Values(1, GetDate())", sqlcn);
                    sqlcmd.ExecuteNonQuery();

                    return 1;
                }

                if (tableName.Equals("DATABASEVERSION"))
                {
                    // Closing brackets are doubled so the name can't close the [ ] quoting early
                    // in the formatted query.
                    string safeDatabaseName = (DatabaseName ?? string.Empty).Replace("]", "]]");
                    // ExecuteScalar returns only the first row's VersionNo.
                    object vernoCount = new SqlCommand(string.Format("SELECT VersionNo FROM [{0}].[dbo].[DatabaseVersion]", safeDatabaseName), sqlcn).ExecuteScalar();
                    if (vernoCount != null)
                    {
                        return Convert.ToInt32(vernoCount.ToString());
                    }

                }

            }
            catch (Exception ex)
            {

                ex.LogThis();
                // Rethrown so that SelectUpdateFileVersion's catch logs it again and returns
                // false.
                throw;
            }
            // Reached when the table exists but holds no row.
            return -1;
        }
        public Int32 DBVersion
        {
            get
            {
                return _dbVersion;
            }
            set
            {
                _dbVersion = value;
            }
        }

        public Int32 MaxVersion
        {
            get
            {
                Int32 versionNo = 0;
                try
                {
                    // Read from the Version column of the first row. Any failure, such as a
                    // missing file, table, row or column or non-numeric text, is logged and gives
                    // 0, and then no upgrade script runs.
                    versionNo = Convert.ToInt32(VersionInfoDataTable.Rows[0]["Version"].ToString());
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                return versionNo;
            }
        }

        public string DatabaseName
        {
            get
            {
                try
                {
                    // Cached once non-empty. An empty or missing dbname is read again on every
                    // access.
                    if (string.IsNullOrEmpty(_dataBaseName))
                        _dataBaseName = Convert.ToString(VersionInfoDataTable.Rows[0]["dbname"]);
                    return _dataBaseName;
                }
                catch
                {
                    // Any failure while reading the XML falls back to this fixed name.
                    return "MICAWIN";
                }


            }
        }

        public string ServiceURL
        {
            get
            {
                string url = string.Empty;
                try
                {
                    // Errors leave the URL empty instead of throwing.
                    url = Convert.ToString(VersionInfoDataTable.Rows[0]["SERVICEURL"]);
                }
                catch
                {
                }

                return url;
            }
        }

        private DataSet VersionInfoDataSet
        {
            get
            {
                try
                {
                    if (_versionInfoDataSet == null)
                    {
                        _versionInfoDataSet = new DataSet();

                        // The file is read from the application base directory, next to the
                        // scripts.
                        _versionInfoDataSet.ReadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VersionInfo.xml"));
                    }
                    return _versionInfoDataSet;
                }
                catch
                {
                    return null;
                }
            }
        }

        private DataTable VersionInfoDataTable
        {
            get
            {
                try
                {


                    if (VersionInfoDataSet != null)
                    {

                        // Only the first table is used. A DataSet with no tables throws here, and
                        // the catch returns null; callers that index into the result catch the
                        // resulting error themselves.
                        return VersionInfoDataSet.Tables[0];

                    }

                }
                catch
                {
                }

                return null;
            }
        }
    }
}
