/*
 * Loads the active workorder types of one franchise and primary account from WorkOrderTypes,
 * ordered by Type and then by name. The three static factories pick the filter: all types, only
 * the non-job code, or all except it.
 */
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using System;
using System.Data;

namespace TORRERIO.Timecard.Data.TableClasses
{
    public class WorkorderTypes : BFTableRows<WorkorderType, TimecardDataModel.WorkOrderTypesDataTable, TimecardDataModel.WorkOrderTypesRow>
    {
        private WorkorderTypes(string franId, string primaryAccount, WOTypes woType, GenericDataFactory dbFactory) : base(dbFactory)
        {
            // Only this filter text is placed into the SQL, and it is built from the constant;
            // franchise and account go in as parameters. Any value other than NonJob or Other,
            // such as All, adds no condition.
            string wotypeCondition = string.Empty;
            switch (woType)
            {
                case WOTypes.NonJob:
                    wotypeCondition = string.Format(" And Type = '{0}'", WorkorderType.CON_NON_JOB_CODE);
                    break;
                case WOTypes.Other:
                    wotypeCondition = string.Format(" And Type != '{0}'", WorkorderType.CON_NON_JOB_CODE);
                    break;
            }

            // A NULL Active counts as active, matching WorkorderType.Active. Rows whose Type is
            // NULL fail both the = and != tests, so only the unfiltered list returns them. Add
            // stores Type trimmed and uppercased, so the exact match on the code finds those rows.
            var qry = string.Format(@"Select WorkOrderTypes.* From WorkOrderTypes 
                                 Where IsNull(Active, 1) = 1 
                                       And FranId = @FranId 
                                       And PrimaryAccount = @PrimaryAccount
                                      {0} 
                                Order By Type, WorkOrderTypeName", wotypeCondition);

            IDbCommand dCommand = DBFactory.GetCommand(qry);
            IDbDataParameter param = DBFactory.CreateDataParameter("@FranId", DbType.String);
            param.Value = franId;
            dCommand.Parameters.Add(param);
            param = DBFactory.CreateDataParameter("@PrimaryAccount", DbType.String);
            param.Value = primaryAccount;
            dCommand.Parameters.Add(param);

            FillTable(dCommand);
        }

        public static WorkorderTypes GetWorkorderTypes(string franId, string primaryAccount, GenericDataFactory dbFactory)
        {
            return (new WorkorderTypes(franId, primaryAccount, WOTypes.All, dbFactory));
        }

        public static WorkorderTypes GetOtherWorkorderTypes(string franId, string primaryAccount, GenericDataFactory dbFactory)
        {
            return (new WorkorderTypes(franId, primaryAccount, WOTypes.Other, dbFactory));
        }

        public static WorkorderTypes GetNonJobWorkorderTypes(string franId, string primaryAccount, GenericDataFactory dbFactory)
        {
            return (new WorkorderTypes(franId, primaryAccount, WOTypes.NonJob, dbFactory));
        }
    }
}
