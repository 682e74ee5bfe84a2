using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using ConfigurationsDataTable = PredictADry.BizLogic.PredictADryDataModel.UserConfigurationsDataTable;
using ConfigurationsRow = PredictADry.BizLogic.PredictADryDataModel.UserConfigurationsRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// One setting (table UserConfigurations): a key (USER_ID: a setting's name, or a user's
    /// "{primary account}_{franchise}_{user id}_{name}"), its TYPE code and its value.
    /// </summary>
    public class UserConfiguration : BFTableRow<ConfigurationsRow, ConfigurationsDataTable>
    {
        public override void initialize()
        {
            AddKeys("USER_ID,TYPE");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public UserConfiguration() { }

        /// <summary>
        /// The setting of this key and type; a new one, saved by Save, when none is stored.
        /// </summary>
        public UserConfiguration(string userId, string type, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM UserConfigurations WHERE USER_ID = @UserId AND TYPE = @Type");
            DBFactory.AddParameter(command, "@UserId", DbType.String, userId);
            DBFactory.AddParameter(command, "@Type", DbType.String, type);
            SetRow(command);
            if (NewRow)
            {
                Row.USER_ID = userId;
                Row.TYPE = type;
            }
        }
    }

    /// <summary>
    /// Settings of table UserConfigurations: all of them, those of one user's key, or those of some types.
    /// </summary>
    public class UserConfigurations : BFTableRows<UserConfiguration, ConfigurationsDataTable, ConfigurationsRow>
    {
        public UserConfigurations(GenericDataFactory dbFactory) : base(dbFactory)
        {
            FillTable("SELECT * FROM UserConfigurations");
        }

        /// <summary>
        /// The settings whose key starts with the user's key ("{primary account}_{franchise}_{user id}").
        /// </summary>
        public UserConfigurations(string userKey, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM UserConfigurations WHERE USER_ID LIKE @UserKey");
            DBFactory.AddParameter(command, "@UserKey", DbType.String, userKey + "%");
            FillTable(command);
        }

        /// <summary>
        /// The settings of the given types, an SQL list of quoted type codes (e.g. "'MFATOKEN'").
        /// </summary>
        public UserConfigurations(GenericDataFactory dbFactory, string types) : base(dbFactory)
        {
            FillTable(string.Format("SELECT * FROM UserConfigurations WHERE TYPE IN ({0})", types));
        }
    }
}
