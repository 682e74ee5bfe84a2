/*
 * Runs maintenance and recovery T-SQL against a SQL Server database: reindexing, shrinking,
 * corruption repair and backup. Each operation builds its command text from DatabaseName and runs
 * it through RunCommand. Where the name is an identifier it is escaped with QuoteName, and where
 * it sits inside quotes it is escaped with EscapeLiteral. Routine work uses the DbFactory given to
 * the constructor, while the database-state changes in RepairDatabase go through a separate
 * factory passed in by the caller. RepairDatabase chains the private helpers into escalating
 * repair steps and turns the final outcome into an exception.
 */
using System;
using System.Data;
using ZenveTo.BaseClasses;

namespace ZenveTo.DataLayer
{
    public class RecoveryUtil
    {
        public GenericDataFactory DbFactory { get; set; }
        public string DatabaseName { get; set; }
        public RecoveryUtil(string dbName, GenericDataFactory dbFactory)
        {
            DbFactory = dbFactory;
            DatabaseName = dbName;

        }

        public void ReindexDb()
        {
            // sp_MSforeachtable runs @command1 once per user table, replacing each ? with that
            // table's name, so DBCC DBREINDEX rebuilds every index of every table with a fill
            // factor of 80.
            string sql = "sp_MSforeachtable";
            IDbCommand cmd = DbFactory.GetCommand(sql, true);
            cmd.CommandType = CommandType.StoredProcedure;
            DbFactory.AddParameter(cmd, "@command1", DbType.String, "DBCC DBREINDEX ('?', ' ', 80)");
            cmd.ExecuteNonQuery();
            
        }

        /// <summary>
        /// Brackets an identifier and doubles any closing bracket, so a]b becomes [a]]b]; null is
        /// treated as empty.
        /// </summary>
        private static string QuoteName(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Doubles single quotes for a value placed inside a quoted literal, so O'Neil becomes
        /// O''Neil; null is treated as empty.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Runs against DbFactory; the other overload lets the database-state helpers run on the
        /// factory passed to RepairDatabase.
        /// </summary>
        private void RunCommand(string sql)
        {
            RunCommand(sql, DbFactory);
        }

        private void RunCommand(string sql, GenericDataFactory dbFactory)
        {
            IDbCommand cmd = dbFactory.GetCommand(sql, true);
            cmd.ExecuteNonQuery();
        }
        
        public void ShrinkAndRecover()
        {
            // The 10 is the percentage of free space DBCC SHRINKDATABASE leaves in the database
            // files after shrinking.
            string sql = string.Format("DBCC SHRINKDATABASE ('{0}', 10)", EscapeLiteral(this.DatabaseName));
            RunCommand(sql);
        }

        private void RunCheckDb()
        {
            // Any error raised by the check surfaces here as an exception, which RepairDatabase
            // uses to decide whether to start repairing.
            string sql = string.Format("dbcc checkdb('{0}') with no_infomsgs", EscapeLiteral(this.DatabaseName));
            RunCommand(sql);
        }

        private void SetDatabaseSingleUser(GenericDataFactory masterDataFactory)
        {
            // ROLLBACK IMMEDIATE rolls back other connections' open transactions so the switch
            // does not wait for them; DBCC CHECKDB repair options need single-user mode.
            string sql = string.Format("Alter database {0} set SINGLE_USER WITH ROLLBACK IMMEDIATE", QuoteName(this.DatabaseName));
            RunCommand(sql,masterDataFactory);
        }

        private void SetDatabaseMultiUser(GenericDataFactory masterDataFactory)
        {
            string sql = string.Format("Alter database {0} set MULTI_USER WITH ROLLBACK IMMEDIATE", QuoteName(this.DatabaseName));
            RunCommand(sql, masterDataFactory);
        }

        private void SetDatabaseEmergency(GenericDataFactory masterDataFactory)
        {
            string sql = string.Format("Alter database {0} set EMERGENCY", QuoteName(this.DatabaseName));
            RunCommand(sql, masterDataFactory);
        }

        private void SetDatabaseOffline(GenericDataFactory masterDataFactory)
        {
            string sql = string.Format("Alter database {0} set OFFLINE", QuoteName(this.DatabaseName));
            RunCommand(sql, masterDataFactory);
        }

        private void SetDatabaseOnline(GenericDataFactory masterDataFactory)
        {
            string sql = string.Format("Alter database {0} set ONLINE", QuoteName(this.DatabaseName));
            RunCommand(sql, masterDataFactory);
        }


        private void RebuildDatabase(GenericDataFactory masterDataFactory)
        {
            string sql = string.Format("dbcc checkdb('{0}',REPAIR_REBUILD)", EscapeLiteral(this.DatabaseName));
            RunCommand(sql, masterDataFactory);
        }

        private void RebuildAllowDataLossDatabase(GenericDataFactory masterDataFactory)
        {
            string sql = string.Format("dbcc checkdb('{0}',REPAIR_ALLOW_DATA_LOSS)", EscapeLiteral(this.DatabaseName));
            RunCommand(sql, masterDataFactory);
        }

        private void RebuildAllowDataLossWithInfoDatabase(GenericDataFactory masterDataFactory)
        {
            string sql = string.Format("dbcc checkdb('{0}',REPAIR_ALLOW_DATA_LOSS) WITH NO_INFOMSGS, ALL_ERRORMSGS", EscapeLiteral(this.DatabaseName));
            RunCommand(sql, masterDataFactory);
        }
        
        /// <summary>
        /// Attempts to recover a corrupt SQL server database
        /// </summary>
        /// <param name="masterDataFactory"></param>
        public void RepairDatabase(GenericDataFactory masterDataFactory)
        {
            // The flag records whether the latest step succeeded. A check that completes leaves it
            // true, and the method returns at once with nothing repaired; only a check that throws
            // goes on to the repair steps.
            bool isCorrupt = true;

            // Step 1 Check if this is really corrupt.
            try
            {
                RunCheckDb();
            }
            catch
            {
                isCorrupt = false;
            }
            if (isCorrupt)
                return;

            // Try to set this to SINGLE_USER
            try
            {
               // If single-user mode cannot be set, the flag becomes false, every repair step is
               // skipped, and the method throws at the end.
               SetDatabaseSingleUser(masterDataFactory);
               isCorrupt = true;
            }
            catch
            {
                // can't set this to single user. we are done.
                isCorrupt = false;
            }

            if (isCorrupt)
            {
                // Step 2 dbcc checkdb('DBNAME',REPAIR_REBUILD)
                try
                {
                    RebuildDatabase(masterDataFactory);
                    isCorrupt = true;
                }
                catch
                {
                    isCorrupt = false;
                }

                // Each fallback runs only when the previous step threw, and the first step that
                // completes skips the rest.
                if (!isCorrupt)
                {
                    //Step 3 If step 2 fails then dbcc checkdb('Db',REPAIR_ALLOW_DATA_LOSS)
                    try
                    {
                        RebuildAllowDataLossDatabase(masterDataFactory);
                        isCorrupt = true;
                    }
                    catch
                    {
                        isCorrupt = false;
                    }

                    if (!isCorrupt)
                    {
                        //Step 4. set emergency, CC CHECKDB ('DBNAME',REPAIR_ALLOW_DATA_LOSS) WITH NO_INFOMSGS, ALL_ERRORMSGS, offline then online
                        try
                        {
                            // These four statements run in order inside one try, so a failure in
                            // any of them skips the ones after it and marks the repair as failed.
                            SetDatabaseEmergency(masterDataFactory);
                            RebuildAllowDataLossWithInfoDatabase(masterDataFactory);
                            SetDatabaseOffline(masterDataFactory);
                            SetDatabaseOnline(masterDataFactory);
                            isCorrupt = true;
                        }
                        catch
                        {
                            isCorrupt = false;
                        }
                    }
                }

                // step 5.  set this back to MULTI_User
                try
                {
                  // This is attempted whenever single-user mode was set, even after every repair
                  // step failed, so the database is not left in single-user mode; a failure here
                  // also fails the whole repair.
                  SetDatabaseMultiUser(masterDataFactory);
                }
                catch
                {
                    isCorrupt = false;
                }


            }

            if (!isCorrupt)
                throw new InvalidOperationException("Database repair failed.");

        }


        /// <summary>
        /// Backs up the Db
        /// </summary>
        /// <returns>string representing the location of the backup on Disk</returns>
        public string BackupDatabase()
        {

            // The file name is the database name plus the current local time as a file-time tick
            // count, so successive backups get distinct names; the path has no directory part.
            string sql = string.Format("BACKUP DATABASE {0} TO DISK = '{1}{2}.bak'", QuoteName(this.DatabaseName), EscapeLiteral(this.DatabaseName), DateTime.Now.ToFileTime());
            RunCommand(sql);
            // Reads back the device path that msdb recorded for this database's backups;
            // ExecuteScalar takes the first row, which the descending order makes the most
            // recently finished backup.
            sql = @"SELECT          physical_device_name
                    FROM msdb.dbo.backupset b
                    JOIN msdb.dbo.backupmediafamily m ON b.media_set_id = m.media_set_id
                    WHERE database_name = @dbName
                    ORDER BY backup_finish_date DESC";

            IDbCommand cmd = DbFactory.GetCommand(sql, true);
            DbFactory.AddParameter(cmd, "@dbName", DbType.String, this.DatabaseName ?? string.Empty);
            object retval = cmd.ExecuteScalar();

            string returnString = string.Empty;

            // ExecuteScalar gives null when no backup row matches, and the method then returns an
            // empty string.
            if (retval != null)
                returnString = retval.ToString();

            return returnString;

        }
    }
}
