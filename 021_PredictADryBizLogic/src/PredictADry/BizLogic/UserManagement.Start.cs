using System;
using PredictADry.GlobalShare;
using ZenveTo.Common.Utils;

namespace PredictADry.BizLogic
{
    public partial class UserManagement
    {
        private const string CON_TIME_PERMISSION_TOKEN = "TORRERIO_GLOBAL_TIME";

        /// <summary>
        /// True when the user may set the program's time (the global time of the home window) in the franchise.
        /// </summary>
        public bool DoesSecurityTokenExists(string userName, string franId)
        {
            return DoesTokenExists(CON_TIME_PERMISSION_TOKEN, userName, franId);
        }

        /// <summary>
        /// True when the password is that of the current user (unlocking the locked screen).
        /// </summary>
        public bool GetUserValidity(string password)
        {
            return !string.IsNullOrEmpty(password) && Encodings.EncodeToBase64(password).Equals(UserData.UserChabikathi);
        }

        /// <summary>
        /// Signs in a user of single sign-on: the server checks the user and the licence as for any other user.
        /// </summary>
        public bool AuthenticateSSOUserInfo(string userName, string password, string licence, bool updateUserData)
        {
            return AuthenticateUserInfo(userName, password, licence, updateUserData);
        }
    }
}
