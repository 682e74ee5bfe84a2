using System;
using System.Data;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The claim processors a loss can come from (Loss.ClaimSource).
    /// </summary>
    public static class ClaimSource
    {
        public const string Xactanalysis = "Xactanalysis";
        public const string Symbility = "Symbility";
    }

    public partial class UserManagement
    {
        /// <summary>
        /// True when the user holds the permission token (e.g. TORRERIO_XACTIMATE_EXPORT) in the franchise (table USER_TOKENS).
        /// </summary>
        public static bool DoesTokenExists(string token, string userName, string franId)
        {
            try
            {
                GenericDataFactory dbFactory = DataManager.DbFactory;
                IDbCommand command = dbFactory.GetCommand("SELECT COUNT(*) FROM USER_TOKENS WHERE TOKEN_NM = @Token AND USER_NAME = @UserName AND FRANID = @FranId");
                dbFactory.AddParameter(command, "@Token", DbType.String, token);
                dbFactory.AddParameter(command, "@UserName", DbType.String, userName);
                dbFactory.AddParameter(command, "@FranId", DbType.String, franId);
                return Convert.ToInt32(dbFactory.ExecuteScalar(command)) > 0;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return false;
            }
        }
    }
}
