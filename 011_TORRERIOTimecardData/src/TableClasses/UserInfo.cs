/*
 * Wraps one row of the local user table, keyed by CLIENTID and looked up by user name, franchise
 * id and primary account. Add takes the server's userinfo row, upserts the matching local record
 * with its password encrypted, and copies the result into CurrentTimecardUser, which the service
 * handler reads for request headers. EncryptPassword and DecryptPassword are a matched TripleDES
 * pair whose key comes from the Chabi app setting, so both directions depend on that same setting.
 */
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Security.Cryptography;

namespace TORRERIO.Timecard.Data.TableClasses
{
    public class UserInfo : BFTableRow<TimecardDataModel.UserInfoRow, TimecardDataModel.UserInfoDataTable>
    {
        /// <summary>
        /// CLIENTID is the row key; transaction logging and the creation/update user columns are
        /// turned off for this table.
        /// </summary>
        public override void initialize()
        {

            AddKey("CLIENTID");
            TableName = base.Table.TableName;
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public UserInfo() : base()
        {
        }

        /// <summary>
        /// Looks up the row by the three identifying values with a parameterized query. The values
        /// are written back after SetRow, so a row not found in the database still carries them
        /// when saved.
        /// </summary>
        private UserInfo(string userName, string franId, string primaryAccount, GenericDataFactory dbFactory) : base(dbFactory)
        {
            var qry = string.Format(@"Select {0}.* From {0} 
                                               Where {0}.USER_NAME = @UserName
                                               And {0}.FRANID = @FranId
                                               And {0}.PRI_ACCT_CD = @PrimaryAccount", TableName);
            IDbCommand dCommand = DBFactory.GetCommand(qry);

            IDbDataParameter param = DBFactory.CreateDataParameter("@UserName", DbType.String);
            param.Value = userName;
            dCommand.Parameters.Add(param);

            param = DBFactory.CreateDataParameter("@FranId", DbType.String);
            param.Value = franId;
            dCommand.Parameters.Add(param);

            param = DBFactory.CreateDataParameter("@PrimaryAccount", DbType.String);
            param.Value = primaryAccount;
            dCommand.Parameters.Add(param);

            SetRow(dCommand);
            this.UserName = userName;
            this.FranId = franId;
            this.PrimaryAccount = primaryAccount;
        }

        /// <summary>
        /// Getters pass a fallback to GetDataRowColumnValue: an empty string for text columns, 0
        /// for USER_ID and false for SUPERVISOR.
        /// </summary>
        public string Id
        {
            get { return Row.GetDataRowColumnValue("CLIENTID", string.Empty); }
            set { Row.CLIENTID = value; }
        }

        public long UserId
        {
            get { return Row.GetDataRowColumnValue("USER_ID", 0L); }
            set { Row.USER_ID = value; }
        }

        public string UserName
        {
            get { return Row.GetDataRowColumnValue("USER_NAME", string.Empty); }
            set { Row.USER_NAME = value; }
        }

        /// <summary>
        /// Holds the encrypted form written by Add, not the plain password.
        /// </summary>
        public string Password
        {
            get { return Row.GetDataRowColumnValue("USER_PWD", string.Empty); }
            set { Row.USER_PWD = value; }
        }

        public string FranId
        {
            get { return Row.GetDataRowColumnValue("FRANID", string.Empty); }
            set { Row.FRANID = value; }
        }

        public string PrimaryAccount
        {
            get { return Row.GetDataRowColumnValue("PRI_ACCT_CD", string.Empty); }
            set { Row.PRI_ACCT_CD = value; }
        }

        public string FirstName
        {
            get { return Row.GetDataRowColumnValue("FIRST_NAME", string.Empty); }
            set { Row.FIRST_NAME = value; }
        }

        public string LastName
        {
            get { return Row.GetDataRowColumnValue("LAST_NAME", string.Empty); }
            set { Row.LAST_NAME = value; }
        }

        /// <summary>
        /// First and last name joined by one space: FirstName "A" and LastName "B" give "A B", and
        /// with neither set the result is a single space.
        /// </summary>
        public string FullName
        {
            get { return string.Format("{0} {1}", FirstName, LastName); }
        }

        public bool Supervisor
        {
            get { return Row.GetDataRowColumnValue("SUPERVISOR", false); }
            set { Row.SUPERVISOR = value; }
        }

        /// <summary>
        /// A new row without a key gets a fresh GUID as its CLIENTID; existing rows keep the key
        /// they have.
        /// </summary>
        public override void Save()
        {
            if (NewRow && string.IsNullOrEmpty(Id)) Id = Guid.NewGuid().ToString();
            base.Save();
        }

        public static UserInfo GetUser(string userName, string franId, string primaryAccount, GenericDataFactory dbFactory)
        {
            return new UserInfo(userName, franId, primaryAccount, dbFactory);
        }

        /// <summary>
        /// Reads only the first row of the server's table (columns id, fcd, pac, fn, ln and sup,
        /// trimmed), so an empty table throws. sup must be exactly "1" for a supervisor. When the
        /// record is stored, its values, including the encrypted password, become the current
        /// timecard user. When it is rejected, CurrentTimecardUser is left as it was and null is
        /// returned.
        /// </summary>
        public static UserInfo Add(string userName, string password, DataTable userInformation, GenericDataFactory dbFactory)
        {
            DataRow infoRow = userInformation.Rows[0];
            long userId = infoRow.GetDataRowColumnValue("id", 0L);
            string franId = infoRow.GetDataRowColumnValue("fcd", string.Empty).Trim();
            string primaryAccount = infoRow.GetDataRowColumnValue("pac", string.Empty).Trim();
            string firstName = infoRow.GetDataRowColumnValue("fn", string.Empty).Trim();
            string lastName = infoRow.GetDataRowColumnValue("ln", string.Empty).Trim();
            bool isSupervisor = infoRow.GetDataRowColumnValue("sup", string.Empty).Trim().Equals("1");

            UserInfo newUser = UserInfo.Add(userId, userName, password, franId, primaryAccount, firstName, lastName, isSupervisor, dbFactory);

            if (newUser != null)
            {
                CurrentTimecardUser.Id = newUser.UserId;
                CurrentTimecardUser.UserId = newUser.UserName;
                CurrentTimecardUser.TimecardChabikathi = newUser.Password;
                CurrentTimecardUser.FranId = newUser.FranId;
                CurrentTimecardUser.PrimaryAccount = newUser.PrimaryAccount;
                CurrentTimecardUser.IsSupervisor = newUser.Supervisor;
                CurrentTimecardUser.Name = newUser.FullName;
                CurrentTimecardUser.ClientId = newUser.Id;
            }

            return newUser;
        }

        /// <summary>
        /// Returns null without touching the database unless userId is non-zero and user name,
        /// franchise id and primary account are all non-empty. Otherwise it loads the row for those
        /// three values, overwrites the other fields, encrypts the password and saves.
        /// </summary>
        public static UserInfo Add(long userId, string userName, string password, string franId, string primaryAccount, string firstName, string lastName, bool supervisor, GenericDataFactory dbFactory)
        {
            UserInfo userInfo = null;

            if (!userId.Equals(0L) && !string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(franId) && !string.IsNullOrEmpty(primaryAccount))
            {
                userInfo = GetUser(userName, franId, primaryAccount, dbFactory);
                userInfo.UserId = userId;
                userInfo.FirstName = firstName;
                userInfo.LastName = lastName;
                userInfo.Password = EncryptPassword(password);
                userInfo.Supervisor = supervisor;
                userInfo.Save();
            }

            return userInfo;
        }

        /// <summary>
        /// Reads the Chabi app setting. When the setting is missing the value is null, and
        /// Encoding.UTF8.GetBytes throws during key derivation.
        /// </summary>
        public static string PranBhomra
        {
            get
            {
                return ConfigurationManager.AppSettings["Chabi"];
            }
        }

        /// <summary>
        /// The key that new PasswordDeriveBytes(password, no salt).CryptDeriveKey("RC2", "MD5", 128, zero IV) gives
        /// through the Windows CryptoAPI: the MD5 hash of the password's UTF-8 bytes. Mono has no CryptoAPI key
        /// derivation (it throws NotSupportedException), so the hash is taken here.
        /// </summary>
        private static byte[] CryptDeriveKey(string password)
        {
            return MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(password));
        }

        /// <summary>
        /// Encrypts the UTF-8 bytes with TripleDES, using the provider's default mode and padding,
        /// a fixed IV and the 16-byte MD5 key, and returns Base64. The IV and key must match
        /// DecryptPassword's. Output is rounded up to whole 8-byte blocks: a 5-byte password gives
        /// 8 bytes (12 Base64 characters), and an 8-byte one gives 16 bytes (24 characters).
        /// </summary>
        public static string EncryptPassword(string strToEncrypt)
        {
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();

            des.IV = new byte[8];

            des.Key = CryptDeriveKey(PranBhomra);

            MemoryStream ms = new MemoryStream(strToEncrypt.Length * 2);
            CryptoStream encStream = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);

            byte[] plainBytes = System.Text.Encoding.UTF8.GetBytes(strToEncrypt);
            encStream.Write(plainBytes, 0, plainBytes.Length);
            encStream.FlushFinalBlock();

            // The ciphertext is copied out before Close, because closing the CryptoStream also
            // closes the MemoryStream beneath it.
            byte[] encryptedBytes = new byte[ms.Length];
            ms.Position = 0;
            ms.Read(encryptedBytes, 0, (int)ms.Length);
            encStream.Close();
            return Convert.ToBase64String(encryptedBytes);
        }

        /// <summary>
        /// Reverses EncryptPassword with the same key setting and IV. Input that is not Base64
        /// throws FormatException. Text encrypted under another key setting fails at
        /// FlushFinalBlock or decodes to the wrong text.
        /// </summary>
        public static string DecryptPassword(string strToDecrypt)
        {
            TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();

            des.IV = new byte[8];

            des.Key = CryptDeriveKey(PranBhomra);

            byte[] encryptedData = Convert.FromBase64String(strToDecrypt);
            // The initial capacity is only a size hint; the stream grows as decrypted bytes are
            // written.
            MemoryStream ms = new MemoryStream(strToDecrypt.Length);
            CryptoStream decStream = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);

            decStream.Write(encryptedData, 0, encryptedData.Length);
            decStream.FlushFinalBlock();

            byte[] plainBytes = new byte[ms.Length];
            ms.Position = 0;
            ms.Read(plainBytes, 0, (int)ms.Length);
            decStream.Close();

            return System.Text.Encoding.UTF8.GetString(plainBytes);
        }
    }
}
