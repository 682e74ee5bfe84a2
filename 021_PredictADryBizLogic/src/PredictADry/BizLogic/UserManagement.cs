using System;
using System.Data;
using PredictADry.BizLogic.Services;
using PredictADry.GlobalShare;
using TORRERIO.Timecard.Data;
using TORRERIO.Timecard.Data.TableClasses;
using ZenveTo.Common.Utils;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// Signs users in through the master service (service ISVALWOUSR, which checks the user, the password and the
    /// licence), keeps them in table USERS and makes the signed-in one the current user (UserData).
    /// </summary>
    public partial class UserManagement
    {
        private const string CON_SIGN_IN = "ISVALWOUSR";
        private const string CON_USER_TABLE = "userinfo";

        public UserManagement(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }

        /// <summary>
        /// The handler of the last request, whose Message tells why a sign-in failed.
        /// </summary>
        public ServiceHandlerUtil ServiceHandler
        {
            get { return Bridge.ServiceHandler; }
        }

        /// <summary>
        /// True once the server accepted the user's sign-in in this run.
        /// </summary>
        public bool IsUserValidated { get; set; }

        /// <summary>
        /// True while no user's sign-in was accepted: the program shows its log-in first.
        /// </summary>
        public bool NeedLogin
        {
            get { return !IsUserValidated; }
        }

        /// <summary>
        /// True when the server asks this user for a second factor.
        /// </summary>
        public bool IsUserMFA { get; set; }

        /// <summary>
        /// The trusted-device token of the second factor.
        /// </summary>
        public string MFAToken { get; set; }

        #region Sign-in
        public bool Authenticate(string userName, string password, string licence)
        {
            return AuthenticateUserInfo(userName, password, licence, true);
        }

        /// <summary>
        /// Asks the server whether the user, the password and the licence are valid. When they are, the user is stored
        /// in USERS and, with updateUserData, becomes the current user; when not, ServiceHandler.Message says why.
        /// </summary>
        public bool AuthenticateUserInfo(string userName, string password, string licence, bool updateUserData)
        {
            ServiceHandlerUtil handler = ServiceHandler;
            handler.SetServiceHeader(CON_SIGN_IN);
            handler.Header.UserName = userName;
            handler.Header.Chabikathi = password;
            handler.Header.LicenceNumber = licence;
            if (!handler.ProcessService() || !handler.ReturnDataset.Tables.Contains(CON_USER_TABLE)
                || handler.ReturnDataset.Tables[CON_USER_TABLE].Rows.Count == 0)
                return false;

            DataRow info = handler.ReturnDataset.Tables[CON_USER_TABLE].Rows[0];
            User user = new User(DataUtil.GetDataRowColumnValue(info, "id", 0L), Bridge.DBFactory);
            user.Row.USER_NAME = userName;
            user.Row.USER_PWD = Encodings.EncodeToBase64(password);
            user.Row.FRANID = DataUtil.GetDataRowColumnValue(info, "fcd", string.Empty).Trim();
            user.Row.PRI_ACCT_CD = DataUtil.GetDataRowColumnValue(info, "pac", string.Empty).Trim();
            user.Row.FIRST_NAME = DataUtil.GetDataRowColumnValue(info, "fn", string.Empty).Trim();
            user.Row.LAST_NAME = DataUtil.GetDataRowColumnValue(info, "ln", string.Empty).Trim();
            user.Row.USER_ACTIVE_IN = true;
            user.Save();
            IsUserMFA = DataUtil.GetDataRowColumnValue(info, "mfa", false);
            Bridge.CommonDataUtils.SaveConfig(CommonDataUtils.CON_LICENCE_STATUS_KEY, CommonDataUtils.CON_LICENCE_STATUS_TYPE,
                DataUtil.GetDataRowColumnValue(info, "ls", string.Empty));
            if (updateUserData)
            {
                UpdateUserData(user);
                UserData.LicenceNumber = licence;
                Bridge.CommonDataUtils.SaveConfig(CommonDataUtils.CON_LAST_USER_KEY, CommonDataUtils.CON_LAST_USER_TYPE, user.Row.USER_ID.ToString());
            }
            return true;
        }

        /// <summary>
        /// Makes the stored user the current user, of the timecard data layer too (its requests' header).
        /// </summary>
        public void UpdateUserData(User user)
        {
            UserData.UserId = user.Row.USER_ID;
            UserData.Username = user.Row.GetDataRowColumnValue("USER_NAME", string.Empty);
            UserData.UserChabikathi = user.Row.GetDataRowColumnValue("USER_PWD", string.Empty);
            UserData.FranId = user.Row.GetDataRowColumnValue("FRANID", string.Empty);
            UserData.PrimaryAccount = user.Row.GetDataRowColumnValue("PRI_ACCT_CD", string.Empty);
            UserData.FullName = (user.Row.GetDataRowColumnValue("FIRST_NAME", string.Empty) + " " + user.Row.GetDataRowColumnValue("LAST_NAME", string.Empty)).Trim();
            UserData.Email = user.Row.GetDataRowColumnValue("EMAIL_ID", string.Empty);
            UserData.PhoneNumber = user.Row.GetDataRowColumnValue("PHONE_N", string.Empty);
            UserData.FranList = user.Row.GetDataRowColumnValue("FRAN_LIST", string.Empty);
            UserData.AccessToken = user.Row.GetDataRowColumnValue("ACCESS_TOKEN", string.Empty);
            CurrentTimecardUser.Id = UserData.UserId;
            CurrentTimecardUser.UserId = UserData.Username;
            CurrentTimecardUser.Name = UserData.FullName;
            CurrentTimecardUser.FranId = UserData.FranId;
            CurrentTimecardUser.PrimaryAccount = UserData.PrimaryAccount;
            CurrentTimecardUser.TimecardChabikathi = UserInfo.EncryptPassword(Encodings.DecodeFrom64(UserData.UserChabikathi));
        }

        /// <summary>
        /// Makes the user who last signed in on this machine the current user, from what that sign-in stored (for the
        /// tray program, which has no log-in of its own); false while nobody has signed in.
        /// </summary>
        public bool TakeOverLastUser()
        {
            long userId;
            if (!long.TryParse(CommonDataUtils.GetConfigValue(CommonDataUtils.CON_LAST_USER_KEY, CommonDataUtils.CON_LAST_USER_TYPE, Bridge.DBFactory), out userId))
                return false;
            UpdateUserData(new User(userId, Bridge.DBFactory));
            return true;
        }

        /// <summary>
        /// True when the current user's screen was locked and not unlocked since.
        /// </summary>
        public bool GetUserLockedstatus()
        {
            return new User(UserData.UserId, Bridge.DBFactory).Row.GetDataRowColumnValue("ISLOCKED", false);
        }

        /// <summary>
        /// Ends the sign-in: the program asks for the log-in again.
        /// </summary>
        public void LogOut()
        {
            IsUserValidated = false;
        }
        #endregion
    }
}
