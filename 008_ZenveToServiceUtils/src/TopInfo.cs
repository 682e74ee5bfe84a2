/*
 * Holds header values as text in the one row of a DataTable, with one string column per known key
 * plus any custom keys added later. The parameterless constructor builds the fixed columns and
 * that row. The string constructor starts from the same layout and copies in matching values from
 * a DataString, while the object constructor adopts an existing DataTable as it is. Every read
 * goes to row 0 and returns an empty string on any exception, and every named setter goes through
 * the string indexer, which drops writes to unknown columns. ToString serialises the table through
 * DataString without its schema, which is the form the string constructor reads back.
 */
using System.Data;

namespace ZenveTo.ServiceUtils
{
    /// <summary>
    /// Provides a structure to share header information between the Mobile and the Server without embedding the mechanism
    /// inside the SOAP/XML string. The header values are held in a single row of an underlying DataTable.
    /// </summary>
    public class TopInfo
    {
        /// <summary>
        /// Backing store for HeaderData and read directly by ToString; if the object constructor is
        /// given null, every getter and indexer read returns "" because their catch blocks absorb
        /// the failure.
        /// </summary>
        private DataTable _dt;

        /// <summary>
        /// Also becomes the table name carried into the serialised form.
        /// </summary>
        private const string CON_TABLE_NAME = "ServiceHeader";

        /// <summary>
        /// These short names are the keys in the serialised form, and the string constructor
        /// matches source values by column name, so renaming one stops that value from being read
        /// from headers written with the old name.
        /// </summary>
        private const string CON_COL_SERVICE_NAME = "SN";
        private const string CON_COL_USER_NAME = "UN";
        private const string CON_COL_PASSWORD = "PWD";
        private const string CON_COL_TIMEZONE = "TZ";
        private const string CON_COL_FRANID = "FranId";
        private const string CON_COL_PRIMARY_ACCOUNT = "PAC";
        private const string CON_COL_UTCOFFSET = "UTO";
        private const string CON_COL_VERSION = "VN";
        private const string CON_COL_SOURCE = "SRC";
        private const string CON_COL_DEVICE_VERSION = "DV";
        private const string CON_COL_DEVICE_ID = "DI";
        private const string CON_COL_DATABASE_VERSION = "DBV";
        private const string CON_COL_OPERATING_SYSTEM = "OS";
        private const string CON_COL_LICENCE_NUMBER = "LN";
        private const string CON_COL_PACKET_NUMBER = "PN";
        private const string CON_COL_LANGUAGE = "LG";
        private const string CON_COL_MESSAGEFROMSERVER = "MS";
        private const string CON_COL_PASSWORDENCRYPTED = "PE";
        /// <summary>
        /// No named property uses this column, so it is reached only through the indexers or
        /// HeaderData.
        /// </summary>
        private const string CON_COL_PASSWORDENCRYPTIONTYPE = "PET";
        private const string CON_COL_LASTDOWNLOADTIME = "LDTS";
        private const string CON_COL_MODULECODE = "MC";

        #region Constructors

        /// <summary>
        /// Creates an empty instance of the TopInfo
        /// </summary>
        public TopInfo()
        {
            // Every column is typed string, so all values are stored and returned as text.
            HeaderData = new DataTable(CON_TABLE_NAME);

            HeaderData.Columns.Add(CON_COL_SERVICE_NAME, typeof(string));
            HeaderData.Columns.Add(CON_COL_USER_NAME, typeof(string));
            HeaderData.Columns.Add(CON_COL_PASSWORD, typeof(string));
            HeaderData.Columns.Add(CON_COL_TIMEZONE, typeof(string));
            HeaderData.Columns.Add(CON_COL_FRANID, typeof(string));
            HeaderData.Columns.Add(CON_COL_PRIMARY_ACCOUNT, typeof(string));
            HeaderData.Columns.Add(CON_COL_UTCOFFSET, typeof(string));
            HeaderData.Columns.Add(CON_COL_VERSION, typeof(string));
            HeaderData.Columns.Add(CON_COL_SOURCE, typeof(string));
            HeaderData.Columns.Add(CON_COL_DEVICE_VERSION, typeof(string));
            HeaderData.Columns.Add(CON_COL_DEVICE_ID, typeof(string));
            HeaderData.Columns.Add(CON_COL_DATABASE_VERSION, typeof(string));
            HeaderData.Columns.Add(CON_COL_OPERATING_SYSTEM, typeof(string));
            HeaderData.Columns.Add(CON_COL_LICENCE_NUMBER, typeof(string));
            HeaderData.Columns.Add(CON_COL_PACKET_NUMBER, typeof(string));
            HeaderData.Columns.Add(CON_COL_LANGUAGE, typeof(string));
            HeaderData.Columns.Add(CON_COL_MESSAGEFROMSERVER, typeof(string));
            HeaderData.Columns.Add(CON_COL_PASSWORDENCRYPTED, typeof(string));
            HeaderData.Columns.Add(CON_COL_PASSWORDENCRYPTIONTYPE, typeof(string));
            HeaderData.Columns.Add(CON_COL_LASTDOWNLOADTIME, typeof(string));
            HeaderData.Columns.Add(CON_COL_MODULECODE, typeof(string));

            // Exactly one row is created, and all access uses Rows[0]; a new row holds DBNull in
            // every column, and DBNull.ToString() gives "", so a fresh header reads "" for every
            // field.
            DataRow newRow = HeaderData.NewRow();

            HeaderData.Rows.Add(newRow);
        }

        /// <summary>
        /// Builds a TopInfo from a serialized DataString
        /// </summary>
        /// <param name="header"></param>
        public TopInfo(string header) : this()
        {
            // Any failure here, such as unparsable text, no table or no row in the parsed data,
            // leaves the empty header built by this() in place instead of throwing.
            try
            {
                DataString ds = new DataString(header);

                // Only the first row of the first table in the parsed data is used.
                DataRow r = ds.GetDataSet().Tables[0].Rows[0];

                // The loop runs over this header's own columns, not the source's, so a column
                // present only in the source is not copied into this header.
                foreach (DataColumn dc in HeaderData.Columns)
                {
                    try
                    {
                        // The inner try means a column missing from the source skips just that
                        // value; a DBNull in the source arrives as "".
                        this[dc.ColumnName] = r[dc.ColumnName].ToString();
                    }
                    catch
                    {
                        // ignore missing columns in the source header
                    }
                }
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// Casts a DataTable to a TopInfo
        /// </summary>
        /// <param name="header"></param>
        public TopInfo(object header)
        {
            // The argument is kept by reference, with no copy and no check of its columns, so
            // writes through this header change the caller's table. A non-DataTable argument
            // throws InvalidCastException, and a table with no rows makes every read return "".
            HeaderData = (DataTable)header;
        }

        #endregion Constructors

        #region Custom Header Functions

        /// <summary>
        /// Convenience method for adding a custom header value.
        /// This will automatically call the AddColumn function to insert a column into the underlying DataTable.
        /// </summary>
        /// <param name="headername"></param>
        /// <param name="value"></param>
        public void AddHeader(string headername, string value)
        {
            // The column is added first so the assignment below can find it; if the column already
            // exists, AddColumn ignores the error and the existing value is overwritten. This
            // assignment has no catch, so a table with no row 0 throws here.
            AddColumn(headername);
            HeaderData.Rows[0][headername] = value;
        }

        #endregion Custom Header Functions

        #region Convenience Header Properties

        /// <summary>
        /// OSVersion - Operating sysytem version
        /// </summary>
        public string OperatingSystem
        {
            // Every named property follows this pattern: the getter reads row 0 and returns "" on
            // any exception, and the setter writes through the string indexer, which ignores
            // failures.
            get { try { return HeaderData.Rows[0][CON_COL_OPERATING_SYSTEM].ToString(); } catch { return ""; } }
            set { this[CON_COL_OPERATING_SYSTEM] = value; }
        }

        /// <summary>
        /// DatabaseVersion - Used to report the device database version to the Synch Server.
        /// </summary>
        public string DatabaseVersion
        {
            get { try { return HeaderData.Rows[0][CON_COL_DATABASE_VERSION].ToString(); } catch { return ""; } }
            set { this[CON_COL_DATABASE_VERSION] = value; }
        }

        /// <summary>
        /// Gets or sets the LicenceNumber
        /// </summary>
        public string LicenceNumber
        {
            get { try { return HeaderData.Rows[0][CON_COL_LICENCE_NUMBER].ToString(); } catch { return ""; } }
            set { this[CON_COL_LICENCE_NUMBER] = value; }
        }

        /// <summary>
        /// Language - 'English', 'French' etc
        /// </summary>
        public string Language
        {
            get { try { return HeaderData.Rows[0][CON_COL_LANGUAGE].ToString(); } catch { return ""; } }
            set { this[CON_COL_LANGUAGE] = value; }
        }

        /// <summary>
        /// Gets or sets the ServiceName
        /// </summary>
        public string ServiceName
        {
            get { try { return HeaderData.Rows[0][CON_COL_SERVICE_NAME].ToString(); } catch { return ""; } }
            set { this[CON_COL_SERVICE_NAME] = value; }
        }

        /// <summary>
        /// Gets or sets the Mobile User Name
        /// </summary>
        public string UserName
        {
            get { try { return HeaderData.Rows[0][CON_COL_USER_NAME].ToString(); } catch { return ""; } }
            set { this[CON_COL_USER_NAME] = value; }
        }

        /// <summary>
        /// Gets or sets the Mobile Password
        /// </summary>
        public string Chabikathi
        {
            get { try { return HeaderData.Rows[0][CON_COL_PASSWORD].ToString(); } catch { return ""; } }
            set { this[CON_COL_PASSWORD] = value; }
        }

        /// <summary>
        /// Gets or sets the Timezone
        /// </summary>
        public string Timezone
        {
            get { try { return HeaderData.Rows[0][CON_COL_TIMEZONE].ToString(); } catch { return ""; } }
            set { this[CON_COL_TIMEZONE] = value; }
        }

        /// <summary>
        /// Gets or sets the UTCOffset
        /// </summary>
        public string UtcOffset
        {
            get { try { return HeaderData.Rows[0][CON_COL_UTCOFFSET].ToString(); } catch { return ""; } }
            set { this[CON_COL_UTCOFFSET] = value; }
        }

        /// <summary>
        /// Gets or sets the Version
        /// </summary>
        public string Version
        {
            get { try { return HeaderData.Rows[0][CON_COL_VERSION].ToString(); } catch { return ""; } }
            set { this[CON_COL_VERSION] = value; }
        }

        /// <summary>
        /// Gets or sets the LastDownloadTime
        /// </summary>
        public string LastDownloadTime
        {
            get { try { return HeaderData.Rows[0][CON_COL_LASTDOWNLOADTIME].ToString(); } catch { return ""; } }
            set { this[CON_COL_LASTDOWNLOADTIME] = value; }
        }

        /// <summary>
        /// Gets or sets the FranId
        /// </summary>
        public string FranId
        {
            // From FranId through PasswordEncrypted the getters trim, for example a stored " 12 "
            // reads as "12". The setters store values untrimmed, so the indexer still returns " 12
            // ".
            get { try { return HeaderData.Rows[0][CON_COL_FRANID].ToString().Trim(); } catch { return ""; } }
            set { this[CON_COL_FRANID] = value; }
        }

        /// <summary>
        /// Gets or sets the PrimaryAccount
        /// </summary>
        public string PrimaryAccount
        {
            get { try { return HeaderData.Rows[0][CON_COL_PRIMARY_ACCOUNT].ToString().Trim(); } catch { return ""; } }
            set { this[CON_COL_PRIMARY_ACCOUNT] = value; }
        }

        /// <summary>
        /// Gets or sets the Source
        /// </summary>
        public string Source
        {
            get { try { return HeaderData.Rows[0][CON_COL_SOURCE].ToString().Trim(); } catch { return ""; } }
            set { this[CON_COL_SOURCE] = value; }
        }

        /// <summary>
        /// Gets or sets the mobile version
        /// </summary>
        public string DeviceVersion
        {
            get { try { return HeaderData.Rows[0][CON_COL_DEVICE_VERSION].ToString().Trim(); } catch { return ""; } }
            set { this[CON_COL_DEVICE_VERSION] = value; }
        }

        /// <summary>
        /// Gets or sets the device hardware id.
        /// </summary>
        public string DeviceId
        {
            get { try { return HeaderData.Rows[0][CON_COL_DEVICE_ID].ToString().Trim(); } catch { return ""; } }
            set { this[CON_COL_DEVICE_ID] = value; }
        }

        /// <summary>
        /// Gets or sets the message from the server.
        /// </summary>
        public string MessageFromServer
        {
            get { try { return HeaderData.Rows[0][CON_COL_MESSAGEFROMSERVER].ToString().Trim(); } catch { return ""; } }
            set { this[CON_COL_MESSAGEFROMSERVER] = value; }
        }

        /// <summary>
        /// Gets or sets the PacketNumber.
        /// </summary>
        public string PacketNumber
        {
            get { try { return HeaderData.Rows[0][CON_COL_PACKET_NUMBER].ToString().Trim(); } catch { return ""; } }
            set { this[CON_COL_PACKET_NUMBER] = value; }
        }

        /// <summary>
        /// Reads and writes the PE column, trimmed on read like the properties above.
        /// </summary>
        public string PasswordEncrypted
        {
            get { try { return HeaderData.Rows[0][CON_COL_PASSWORDENCRYPTED].ToString().Trim(); } catch { return ""; } }
            set { this[CON_COL_PASSWORDENCRYPTED] = value; }
        }

        /// <summary>
        /// ModuleCode
        /// </summary>
        public string MC
        {
            // Unlike the properties just above, this getter does not trim.
            get { try { return HeaderData.Rows[0][CON_COL_MODULECODE].ToString(); } catch { return ""; } }
            set { this[CON_COL_MODULECODE] = value; }
        }

        /// <summary>
        /// Retrieve the headers DataTable
        /// </summary>
        public DataTable HeaderData
        {
            // Assigning a new table changes what every property and indexer reads; no columns or
            // row are added to a replacement, so reads of keys it lacks return "".
            get { return this._dt; }
            set { this._dt = value; }
        }

        /// <summary>
        /// Gets or sets a value in the HeaderData DataTable using an string index
        /// </summary>
        public string this[string colName]
        {
            // An unknown name or a missing row gives "" on read, and a write to an unknown name is
            // silently dropped, so a custom key needs AddHeader or AddColumn before it can be set
            // here.
            get { try { return HeaderData.Rows[0][colName].ToString(); } catch { return ""; } }
            set { try { HeaderData.Rows[0][colName] = value; } catch { } }
        }

        /// <summary>
        /// Gets or sets a value in the HeaderData DataTable using an integer index
        /// </summary>
        public string this[int colIndex]
        {
            // For a table built by the parameterless constructor, indexes follow the order of the
            // Columns.Add calls, for example 0 is SN, 12 is OS and 20 is MC, and custom columns
            // follow in the order they were added. An index out of range reads "" and writes to it
            // are dropped.
            get { try { return HeaderData.Rows[0][colIndex].ToString(); } catch { return ""; } }
            set { try { HeaderData.Rows[0][colIndex] = value; } catch { } }
        }

        #endregion Convenience Header Properties

        /// <summary>
        /// Render the TopInfo into a readable string portable to the LAN or Mobile environments.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // IgnoreSchema writes only the data, not the column definitions, so the reading side
            // depends on its own column layout, as the string constructor does. All columns are
            // included, custom ones too.
            return new DataString(this._dt, XmlWriteMode.IgnoreSchema).ToString();
        }

        /// <summary>
        /// Method used to add a new column to the HeaderData DataTable
        /// </summary>
        /// <param name="columnName"></param>
        public void AddColumn(string columnName)
        {
            try
            {
                // Adding a name that already exists throws, and that exception is swallowed, so
                // calling this twice with the same name leaves one column and its current value.
                HeaderData.Columns.Add(columnName, typeof(string));
            }
            catch
            {
                // Ignore any error caused by adding a column that already exists
            }
        }
    }
}
