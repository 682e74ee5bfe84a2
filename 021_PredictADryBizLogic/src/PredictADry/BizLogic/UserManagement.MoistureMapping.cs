using System;
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class UserManagement
    {
        /// <summary>
        /// True when the user holds a permission token in the franchise (table USER_TOKENS): such a user may change
        /// the time of readings.
        /// </summary>
        public bool DoesSecurityTokenExists(string userName, string franId)
        {
            try
            {
                IDbCommand command = Bridge.DBFactory.GetCommand("SELECT COUNT(*) FROM USER_TOKENS WHERE USER_NAME = @UserName AND FRANID = @FranId");
                Bridge.DBFactory.AddParameter(command, "@UserName", DbType.String, userName ?? string.Empty);
                Bridge.DBFactory.AddParameter(command, "@FranId", DbType.String, franId ?? string.Empty);
                return Convert.ToInt32(Bridge.DBFactory.ExecuteScalar(command)) > 0;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return false;
            }
        }
    }
}
