/*
 * Loads every UserInfo row whose FRANID and PRI_ACCT_CD columns match the given values into a
 * collection of rows. The constructor is private, so GetUsers is the way to obtain one.
 */
namespace TORRERIO.Timecard.Data.TableClasses         
{
    using System;   
    using System.Data;
    using ZenveTo.Common.Utils;
    using ZenveTo.DataLayer;
    using ZenveTo.BaseClasses;
    using TimecardDataModel;
   
    public class UserInfos : BFTableRows<UserInfo, UserInfoDataTable, UserInfoRow>
    {
        #region Constructors

        private UserInfos(string franId, string primaryAccount, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            // The table name is fixed to "UserInfo" here rather than taken from the table, and
            // both filters are bound as string parameters.
            var sql = string.Format(@"Select {0}.* From {0} 
                                               Where {0}.FRANID = @FranId
                                               And {0}.PRI_ACCT_CD = @PrimaryAccount", "UserInfo");

            var dbc = base.DBFactory.GetCommand(sql);

            var para = DBFactory.CreateDataParameter("@FranId", DbType.String);
            para.Value = franId;
            dbc.Parameters.Add(para);


            para = DBFactory.CreateDataParameter("@PrimaryAccount", DbType.String);
            para.Value = primaryAccount;
            dbc.Parameters.Add(para);


            // Loads every row returned by the query into the collection, which is empty when
            // nothing matches.
            FillTable(dbc);

        }

        #endregion Constructors

        #region Static Methods

        public static UserInfos GetUsers(string franId, string primaryAccount, GenericDataFactory dbFactory)
        {
            return new UserInfos(franId, primaryAccount, dbFactory);
        }

        #endregion Static Methods
       
    }
}
