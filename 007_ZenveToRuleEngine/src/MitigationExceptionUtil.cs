/*
 * Finds MM exception conditions for a loss by running stored procedures and table functions
 * through GenericDataFactory, and caches most result tables on MMPoints. A cached table is reused
 * only while MMPoints.LossId matches the requested loss; MMPointsFor swaps in a new object when
 * the loss changes, so MMPoints no longer holds the tables of the previous loss. Area, point and
 * record lookups copy matching rows out of a whole-loss table with a DataView RowFilter on AreaId,
 * PointId, UniqueId or RecordId. The SetMMExceptionDatas_* methods fill the instance state
 * (MissingMMPoints, MMReadingIncreasingAreas, MoisturePoints, IsMoistureGoalSet, IsNoPoints) that
 * the Is* tests read, so they must run first; GetMMExceptionType_* does both steps and reduces the
 * flags to one MoistureMappingExceptionType. Most methods catch every exception and return null,
 * false or None instead, and optional procedure arguments equal to a default are left off so the
 * procedure's own default applies.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZenveTo.DataLayer;

namespace ZenveTo.RuleEngine
{
    /// <summary>
    /// Instances keep state between calls: tables set by one Set… call are read by later Is… calls,
    /// and the MMPoints cache carries over between calls for the same loss.
    /// </summary>
    public class MitigationExceptionUtil
    {
        /// <summary>
        /// Source of commands, parameters and query execution for every database call in this
        /// class.
        /// </summary>
        GenericDataFactory _dbFactory;

        const string CON_MISSING_MM_GROUP = "R";
        const string CON_MISSING_MM_POINTS_GROUP = "P";
        /// <summary>
        /// Result of the last SetMissingMMArea_* call, read by IsMMReadingNotFound_Area.
        /// </summary>
        DataTable _missingMMAreas;
        DataTable _mmReadingIncreasingAreas;
        DataTable _missingMMPoints;

        /// <summary>
        /// Per-loss cache of query results. Each cached getter checks LossId before reusing a
        /// table; ResetMMExceptionData sets it to null so every cache check misses and the queries
        /// run again.
        /// </summary>
        public MoisturePoints MMPoints { get; set; }

        /// <summary>
        /// Private, so an instance can only be built through the constructor that takes a data
        /// factory.
        /// </summary>
        private MitigationExceptionUtil() { }

        public MitigationExceptionUtil(GenericDataFactory dbFactory)
        {
            this.DBFactory = dbFactory;
        }

        public GenericDataFactory DBFactory
        {
            get { return _dbFactory; }
            set { _dbFactory = value; }
        }

        /// <summary>
        /// The cache for <paramref name="lossId"/>: MMPoints when it holds that loss, else a new one, so that no table
        /// of another loss is handed out under this loss's id.
        /// </summary>
        private MoisturePoints MMPointsFor(string lossId)
        {
            return (MMPoints != null && MMPoints.LossId == lossId) ? MMPoints : new MoisturePoints(lossId);
        }

        /// <summary>
        /// Always adds the parameter, whatever its value. Any exception while creating or attaching
        /// it is swallowed, and the command then runs without that parameter.
        /// </summary>
        private void AddParameter<ParamValueType>(IDbCommand command, string paramName, DbType paramType, ParamValueType paramValue)
        {
            try
            {
                IDbDataParameter param = DBFactory.CreateDataParameter(paramName, paramType);
                param.Value = paramValue;

                command.Parameters.Add(param);
            }
            catch
            {
            }
        }

        /// <summary>
        /// this overridden method should be used only when the parmeter is of bool or types having default value.
        /// If we dont mention the parameter the default value passed by DB would be applied for some SPs like One of the Up_TB_Get_Missing_MM_Areas. 
        /// Its not a safe approach to pass 0 i.e Guid.Empty to the DB in cases. So this method should be used only in those cases to be safe on behalf of the SP usage.
        /// </summary>
        /// <typeparam name="ParamValueType">param type</typeparam>
        /// <param name="command">Idbcommand to which the parameter should be appended</param>
        /// <param name="paramName">param name in the SP</param>
        /// <param name="paramType">param type</param>
        /// <param name="paramValue">param value passed</param>
        /// <param name="defaualtValue">Default value of the param</param>
        private void AddParameter<ParamValueType>(IDbCommand command, string paramName, DbType paramType, ParamValueType paramValue, ParamValueType defaualtValue)
        {
            try
            {
                // A null default adds nothing at all, whatever paramValue is.
                if (defaualtValue == null)
                    return;

                // Example: in GetMissingMMAreas a trip of 0 equals the default 0, so @P_Trip is
                // left off and the procedure's default applies, while a trip of 3 is sent; for
                // booleans with default false, only true is sent.
                if (!defaualtValue.Equals(paramValue))
                {
                    IDbDataParameter param = DBFactory.CreateDataParameter(paramName, paramType);
                    param.Value = paramValue;

                    command.Parameters.Add(param);
                }

            }
            catch
            {
            }
        }



        #region decrease in reading
        /// <summary>
        /// Holds the rows from the last SetMMReadingIncreasing_* call: the whole loss, one area or
        /// one point. Both the area and the point tests read this same table.
        /// </summary>
        public DataTable MMReadingIncreasingAreas
        {
            get { return _mmReadingIncreasingAreas; }
            set { _mmReadingIncreasingAreas = value; }
        }

        /// <summary>
        /// The not-decreasing readings of a point of the loss that MMPoints holds (the loss being worked on).
        /// </summary>
        public DataTable GetNotDecreasingMMReadings(string pointId)
        {
            // With no MMPoints the loss id is empty, and the bool overload then runs no query,
            // since it only executes for a non-empty id.
            return GetMMReadingExceptions(MMPoints != null ? MMPoints.LossId : string.Empty, pointId);
        }

        public DataTable GetMMReadingExceptions(string lossId, string pointId)
        {
            bool compareOnLastReading = false;
            // false equals the default in AddParameter, so @P_BlnLast is not sent; the whole-loss
            // decline table is loaded or reused, then filtered to the point.
            DataTable dt = GetNotDecreasingMMReadings(lossId, compareOnLastReading);
            if (dt != null)
            {
                DataView dv = dt.DefaultView;
                // RowFilter is set on the DefaultView of the cached table itself; ToTable copies
                // the matching rows into a new table, so the caller gets a copy and each filtering
                // call replaces the previous filter before copying.
                dv.RowFilter = "PointId='" + pointId + "'";
                dt = dv.ToTable();
            }
            return dt;
        }


        /// <summary>
        /// Differs from the (string, bool) overload only in the type of the second argument;
        /// passing a string picks this area filter.
        /// </summary>
        public DataTable GetNotDecreasingMMReadings(string lossId, string areaId)
        {
            bool compareOnLastReading = false;
            DataTable dt = GetNotDecreasingMMReadings(lossId, compareOnLastReading);
            if (dt != null)
            {
                DataView dv = dt.DefaultView;
                dv.RowFilter = "AreaId='" + areaId + "'";
                dt = dv.ToTable();
            }
            return dt;
        }

        public DataTable GetTripData(string lossId)
        {

            try
            {

                // The cached table is used only when MMPoints is for this exact non-empty loss id
                // and the table is set; otherwise the query runs.
                if ((MMPoints != null) && (!string.IsNullOrEmpty(lossId) && MMPoints.LossId.Equals(lossId)) && MMPoints.TripTable != null)
                    return MMPoints.TripTable;

                // The result is not stored in TripTable by this method, so repeated calls query
                // again unless a trip table is already cached.
                IDbCommand command = DBFactory.CreateCommand("Select * From dbo.FN_TB_Get_Trip(@P_Guid_Tx,8)");
                command.CommandType = CommandType.Text;
                // Uses the overload without a default, so @P_Guid_Tx is always sent, with null
                // turned into an empty string.
                AddParameter(command, "@P_Guid_Tx", DbType.String, lossId ?? string.Empty);
                return DBFactory.ExecuteTable(command);

            }
            catch
            {

            }
            return null;
        }


        public DataTable GetQuickEntryNotDecreasingMMReadings(string lossId, bool compareOnLastReading)
        {
            // DeclineTable is cleared because the cache check in GetNotDecreasingMMReadings
            // ignores compareOnLastReading; without this, a table fetched with the other flag
            // value would be returned.
            MMPoints = MMPointsFor(lossId);
            MMPoints.DeclineTable = null;


            return GetNotDecreasingMMReadings(lossId, compareOnLastReading);
        }

        public DataTable GetNotDecreasingMMReadings(string lossId, bool compareOnLastReading)
        {
            try
            {

                // The cache key is the loss id alone, not the compareOnLastReading value.
                if ((MMPoints != null) && (!string.IsNullOrEmpty(lossId) && MMPoints.LossId.Equals(lossId)) && MMPoints.DeclineTable != null)
                    return MMPoints.DeclineTable;


                // The logic is kept in a stored procedure so only one copy of it exists
                IDbCommand command = DBFactory.CreateCommand("UP_TB_MR_Decline");
                command.CommandType = CommandType.StoredProcedure;
                AddParameter(command, "@P_Guid_Tx", DbType.String, lossId, string.Empty);
                // Sent only when true, because false equals the default.
                AddParameter(command, "@P_BlnLast", DbType.Boolean, compareOnLastReading, false);

                // Assigned item to MMPoints fields. Added null check to avoid error.
                if (!string.IsNullOrEmpty(lossId))
                {
                    // Results are cached only for a non-empty loss id; MMPointsFor keeps the other
                    // cached tables when the loss is unchanged.
                    MMPoints = MMPointsFor(lossId);
                    MMPoints.DeclineTable = DBFactory.ExecuteTable(command);
                }

                // For an empty loss id the command is built but not run: the DeclineTable MMPoints
                // already holds is returned, or null via the catch when MMPoints is null.
                return MMPoints.DeclineTable;

            }
            catch (Exception)
            {
            }
            return null;
        }

        public DataTable GetNotDecreasingMMReadingsOnLatestRecords_Loss(string lossId)
        {
            return GetNotDecreasingMMReadingsOnLatestRecords(lossId);
        }

        public DataTable GetNotDecreasingMMReadingsOnLatestRecords_Area(string lossId, string areaId)
        {
            DataTable dt = null;

            // Loads the whole-loss latest-record table only when it is not cached for this loss;
            // either way the area's rows are then copied from the cached table.
            if (MMPoints == null || !MMPoints.LossId.Equals(lossId) || MMPoints.DeclineLatestRecord == null)
            {

                dt = GetNotDecreasingMMReadingsOnLatestRecords(lossId);
            }

            // If the load produced no cached table, for example an empty loss id with no MMPoints,
            // dt keeps the null or loaded value from above.
            if (MMPoints != null && MMPoints.DeclineLatestRecord != null)
            {
                DataView dv = MMPoints.DeclineLatestRecord.DefaultView;
                dv.RowFilter = "AreaId='" + areaId + "'";
                dt = dv.ToTable();
            }

            return dt;
        }

        public DataTable GetNotDecreasingMMReadingsOnLatestRecords_Point(string lossId, string pointId)
        {
            DataTable dt = null;
            // Same steps as the area version, filtered on PointId instead.
            if (MMPoints == null || !MMPoints.LossId.Equals(lossId) || MMPoints.DeclineLatestRecord == null)
            {
                dt = GetNotDecreasingMMReadingsOnLatestRecords(lossId);
            }

            if (MMPoints != null && MMPoints.DeclineLatestRecord != null)
            {
                DataView dv = MMPoints.DeclineLatestRecord.DefaultView;
                dv.RowFilter = "PointId='" + pointId + "'";
                dt = dv.ToTable();
            }

            return dt;
        }

        public DataTable GetNotDecreasingMMReadingsOnLatestRecords(string lossId)
        {

            try
            {

                if ((MMPoints != null) && (!string.IsNullOrEmpty(lossId) && MMPoints.LossId.Equals(lossId)) && MMPoints.DeclineLatestRecord != null)
                    return MMPoints.DeclineLatestRecord;

                // Same caching rule as the other decline query: runs and stores only for a
                // non-empty loss id.
                IDbCommand command = DBFactory.CreateCommand("UP_TB_MR_Decline_LatestRecord");
                command.CommandType = CommandType.StoredProcedure;
                AddParameter(command, "@P_Guid_Tx", DbType.String, lossId, string.Empty);

                // Assigned item to MMPoints fields. Added null check to avoid error.
                if (!string.IsNullOrEmpty(lossId))
                {
                    MMPoints = MMPointsFor(lossId);
                    MMPoints.DeclineLatestRecord = DBFactory.ExecuteTable(command);
                }

                // An empty loss id returns whatever MMPoints holds, or null via the catch when
                // MMPoints is null.
                return MMPoints.DeclineLatestRecord;

            }
            catch
            {
            }
            return null;
        }

        public bool IsMMReadingIncreasing_Area(string areaId)
        {
            try
            {

                DataTable dt = MMReadingIncreasingAreas;
                if (dt == null)
                    return false;


                // True when at least one row has this AreaId; a null table returns false and a
                // failing Select gives false through the catch.
                DataRow[] rows = dt.Select("AreaId='" + areaId + "'");
                return (rows != null && rows.Length > 0);

            }
            catch
            {
            }
            return false;
        }

        public bool IsMMReadingIncreasing_Point(string pointId)
        {
            // Reads the same MMReadingIncreasingAreas table as the area test, here matched on
            // PointId.
            return IsMMReadingIncreasing_Point(MMReadingIncreasingAreas, pointId);
        }

        public bool IsMMReadingIncreasing_Point(DataTable mmReadingIncreasingPoints, string pointId)
        {
            try
            {
                if(null == mmReadingIncreasingPoints)
                    return false;
                
                DataRow[] rows = mmReadingIncreasingPoints.Select("PointId='" + pointId + "'");
                return (rows != null && rows.Length > 0);

            }
            catch
            {
            }
            return false;
        }

        public bool IsMMReadingIncreasing_Record(DataTable exceptions, string recordId)
        {
            try
            {
                if(exceptions == null)
                    return false;

                // Matches on the RecordId column of the given table; no rows or a failing Select
                // gives false.
                DataRow[] rows = exceptions.Select("RecordId='" + recordId + "'");
                return (rows != null && rows.Length > 0);

            }
            catch
            {
            }
            return false;
        }


        public void SetMMReadingIncreasing_Loss(string lossId)
        {
            // Stores the whole-loss latest-record table, so later area or point tests search every
            // row of the loss.
            MMReadingIncreasingAreas = GetNotDecreasingMMReadingsOnLatestRecords_Loss(lossId);
        }

        public void SetMMReadingIncreasing_Area(string lossId, string areaId)
        {
            // Stores only this area's rows, so a later IsMMReadingIncreasing_Point finds only
            // points inside this area.
            MMReadingIncreasingAreas = GetNotDecreasingMMReadingsOnLatestRecords_Area(lossId, areaId);
        }

        public void SetMMReadingIncreasing_Point(string lossId, string pointId)
        {
            // Stores only this point's rows; an area test afterwards matches only that point's
            // area.
            MMReadingIncreasingAreas = GetNotDecreasingMMReadingsOnLatestRecords_Point(lossId, pointId);
        }


        #endregion

        #region missing area moisture point

        /// <summary>
        /// Filled by SetMissingMMArea_Loss or SetMissingMMArea_Chamber; null until one of them
        /// runs.
        /// </summary>
        public DataTable MissingMMAreas { get { return _missingMMAreas; } set { _missingMMAreas = value; } }

        public DataTable GetMissingMMAreas_Loss(string lossId)
        {
            return GetMissingMMAreas(lossId, "");
        }

        public DataTable GetMissingMMAreas_Chamber(string chamberId)
        {
            return GetMissingMMAreas("", chamberId);
        }

        public DataTable GetMissingMMAreas(string lossId, string chamberId)
        {
            string areaId = "";
            string group = CON_MISSING_MM_GROUP;
            long insuranceId = 0;
            long trip = 0;
            long tripDay = 0;
            bool isFinalTrip = true;


            // All three numbers are 0, so none of @P_InsuranceId, @P_Trip or @P_TripDay is sent;
            // isFinalTrip true sends @P_FinalTrip, and a group equal to CON_MISSING_MM_GROUP
            // leaves @P_GroupWise off.
            return GetMissingMMAreas(lossId, chamberId, areaId, trip, insuranceId, tripDay, isFinalTrip, group);

        }

        public DataTable GetMissingMMAreas(string lossId, string chamberId, string areaId, long insuranceId, long trip, long tripDay, bool isFinalTrip, string group)
        {
            try
            {

                IDbCommand command = DBFactory.CreateCommand("Up_TB_Get_Missing_MM_Areas");
                command.CommandType = CommandType.StoredProcedure;
                AddParameter(command, "@P_Guid_Tx", DbType.String, lossId, string.Empty);
                AddParameter(command, "@P_ChamberId", DbType.String, chamberId, string.Empty);
                AddParameter(command, "@P_AreaId", DbType.String, areaId, string.Empty);
                AddParameter(command, "@P_InsuranceId", DbType.Int64, insuranceId, 0);
                AddParameter(command, "@P_Trip", DbType.Int64, trip, 0);
                AddParameter(command, "@P_TripDay", DbType.Int64, tripDay, 0);
                // A positive trip together with a positive trip day forces isFinalTrip to false,
                // which is then left off. Example: trip 2 and tripDay 1 send both numbers and no
                // @P_FinalTrip; trip 2 and tripDay 0 keep the caller's isFinalTrip.
                if (trip > 0 && tripDay > 0)
                    isFinalTrip = false;
                AddParameter(command, "@P_FinalTrip", DbType.Boolean, isFinalTrip, false);
                // A blank group becomes CON_MISSING_MM_GROUP and so is not sent; a null group
                // throws on Trim and the method returns null.
                if (group.Trim().Equals(""))
                    group = CON_MISSING_MM_GROUP;
                AddParameter(command, "@P_GroupWise", DbType.String, group, CON_MISSING_MM_GROUP);
                return DBFactory.ExecuteTable(command);
            }
            catch
            {
            }
            return null;
        }

        public bool IsMMReadingNotFound_Area(string areaId)
        {
            try
            {

                // When MissingMMAreas is null, Select throws and the catch returns false.
                DataTable dt = MissingMMAreas;

                DataRow[] rows = dt.Select("AreaId='" + areaId + "'");
                return (rows != null && rows.Length > 0);

            }
            catch
            {
            }
            return false;
        }

        public void SetMissingMMArea_Loss(string lossId)
        {
            MissingMMAreas = GetMissingMMAreas_Loss(lossId);
        }

        public void SetMissingMMArea_Chamber(string chamberId)
        {
            MissingMMAreas = GetMissingMMAreas_Chamber(chamberId);
        }

        #endregion

        #region missing mm points

        public DataTable MissingMMPoints { get { return _missingMMPoints; } set { _missingMMPoints = value; } }
        /// <summary>
        /// Completion rows for the current area or point, copied out by the SetDryoutConfirmStatus
        /// methods; the goal flags and GetEMCGoalsMetExceptions read it.
        /// </summary>
        public DataTable MoisturePoints { get; set; }

        /// <summary>
        /// Set by SetMMGoalReached and SetPointMMGoalReached; DisposeMMDatas does not reset it or
        /// IsNoPoints.
        /// </summary>
        public bool IsMoistureGoalSet { get; set; }

        public bool IsNoPoints { get; set; }

        

        public DataTable GetMissingMMPoints_Loss(string lossId)
        {
            return GetMissingMMLoss(lossId);
        }

        public DataTable GetConTypeExceptions(string lossId)
        {
            try
            {
                // Reuses ConTyperTable when it is cached for this loss, but a freshly queried
                // table is returned without being stored there.
                if ((MMPoints != null) && (!string.IsNullOrEmpty(lossId) && MMPoints.LossId.Equals(lossId)) && MMPoints.ConTyperTable != null)
                    return MMPoints.ConTyperTable;

                IDbCommand command = DBFactory.CreateCommand("Up_TB_Get_MAT_DRYING_ON_CONTYPEPER");
                command.CommandType = CommandType.StoredProcedure;
                AddParameter(command, "@P_Guid_Tx", DbType.String, lossId, string.Empty);
                return DBFactory.ExecuteTable(command);
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Gets missing points for a given loss, area and point. NOte: this method is used only when Final area and no point is selected
        /// If a point is selected/saved in quick or area/ chamber context entry this method should neglected which will call the SP
        /// to get the missing points for a wrong input prams. it will cause the performance of quick entry
        /// </summary>
        /// <param name="lossId"></param>
        /// <param name="areaId"></param>
        /// <param name="pointId"></param>
        /// <returns></returns>
        public DataTable GetMissingMMPoints(string lossId, string areaId, string pointId)
        {
            return GetMissingMMArea(lossId, areaId);
           
        }

        public DataTable GetMissingMMArea(string lossId, string areaId)
        {
            DataTable dt = null;
            // Loads the whole-loss missing-points table only when it is not cached for this loss,
            // then copies out the area's rows.
            if (MMPoints == null || !MMPoints.LossId.Equals(lossId) || MMPoints.MissingPointsTable == null)
            {
                dt = GetMissingMMLoss(lossId);
                // GetMissingMMLoss caches only for a non-empty id; storing the table again here
                // also keeps it for an empty id, under a MoisturePoints made for that empty id.
                MMPoints = MMPointsFor(lossId);
                MMPoints.MissingPointsTable = dt;
            }

            // There is no catch here: when the query gives no table, DefaultView throws and the
            // exception reaches the caller, for example SetMMExceptionDatas_Area, which catches
            // it.
            DataView dv = MMPoints.MissingPointsTable.DefaultView;
            dv.RowFilter = "AreaId='" + areaId + "'";
            dt = dv.ToTable();
            return dt;
        }

        public DataTable GetMissingMMPoint(string lossId, string pointId)
        {
            DataTable dt = null;
            if (MMPoints == null || !MMPoints.LossId.Equals(lossId) || MMPoints.MissingPointsTable == null)
            {
                dt = GetMissingMMLoss(lossId);
                // A new MoisturePoints is made here, so MMPoints no longer holds any tables cached
                // earlier, even for the same loss.
                MMPoints = new MoisturePoints(lossId);
                MMPoints.MissingPointsTable = dt;
            }

            DataView dv = MMPoints.MissingPointsTable.DefaultView;
            dv.RowFilter = "PointId='" + pointId + "'";
            dt = dv.ToTable();
            return dt;
        }

        public DataTable GetMissingMMLoss(String lossId)
        {
            DataTable dt = null;
            try
            {
                // Check if global variable is set and  not empty, then return this value
                if (MMPoints != null && MMPoints.MissingPointsTable != null && MMPoints.LossId.Equals(lossId))
                {
                    dt = MMPoints.MissingPointsTable;
                }
                else
                {
                    // The loss id is left off when empty; @P_FinalTrip is always sent as true
                    // because true differs from the default false.
                    IDbCommand command = DBFactory.CreateCommand("Up_TB_Get_Missing_MM_Points");
                    command.CommandType = CommandType.StoredProcedure;
                    AddParameter(command, "@P_Loss_Guid_Tx", DbType.String, lossId, string.Empty);
                    AddParameter(command, "@P_FinalTrip", DbType.Boolean, true, false);

                    dt = DBFactory.ExecuteTable(command);

                    // Pruned before caching, so the cached MissingPointsTable, and every area or
                    // point copy taken from it, already lacks goal-met points.
                    RemoveGoalMetPtsFromMissingPts(lossId, dt);

                    // Assigned item to MMPoints fields. Added null check to avoid error.
                    if (!string.IsNullOrEmpty(lossId))
                    {
                        MMPoints = MMPointsFor(lossId);
                        MMPoints.MissingPointsTable = dt;
                    }

                }
            }
            catch { }

            return dt;
        }




        public void RemoveGoalMetPtsFromMissingPts(string lossId, DataTable dtCurrentMissingPoints)
        {
            try
            {
                // Empty chamber and area ids add no filter parameters, so this gets the goal-met
                // rows of the whole loss.
                DataTable dtGoalMetPoints = GetMMGoalMetPoints(lossId, string.Empty, string.Empty);

                // A null goal-met table throws on Rows, and the catch leaves the missing points
                // unchanged.
                foreach (DataRow dr in dtGoalMetPoints.Rows)
                {
                    // Scans from the end and stops at the first match, so each goal-met row
                    // removes at most one missing row. Example: missing PointIds [A, B, A] and
                    // goal-met UniqueId [A] leave [A, B].
                    for (int i = dtCurrentMissingPoints.Rows.Count - 1; i >= 0; i--)
                    {
                        if (dr["UniqueId"].ToString().Equals(dtCurrentMissingPoints.Rows[i]["PointId"].ToString()))
                        {
                            // Delete followed by AcceptChanges on the row takes it out of the
                            // table instead of leaving it marked deleted.
                            dtCurrentMissingPoints.Rows[i].Delete();
                            dtCurrentMissingPoints.Rows[i].AcceptChanges();
                            break;
                        }
                    }
                }
            }
            catch
            { }
        }

        public DataTable GetMMGoalMetPoints(string lossid, string chamberId, string areaId)
        {
            // Same procedure as GetDryoutConfirmStatus; chamber and area parameters are added only
            // when non-empty. There is no catch, so errors reach the caller.
            IDbCommand command = DBFactory.GetCommand("UP_GetMMCompletion");
            IDbDataParameter param = DBFactory.CreateDataParameter("@plossId", DbType.String);
            param.Value = lossid;
            command.Parameters.Add(param);

            if (!string.IsNullOrEmpty(chamberId))
            {
                param = DBFactory.CreateDataParameter("@pchamberId", DbType.String);
                param.Value = chamberId;
                command.Parameters.Add(param);
            }
            if (!string.IsNullOrEmpty(areaId))
            {
                param = DBFactory.CreateDataParameter("@pAreaId", DbType.String);
                param.Value = areaId;
                command.Parameters.Add(param);
            }

            command.CommandType = CommandType.StoredProcedure;

            DataTable dt = DBFactory.ExecuteTable(command);

            if (dt != null)
            {
                DataView dvFinalMetGoal = new DataView(dt);
                // Copies the rows whose ISMOISTUREGOALMET is 1 into a new table; a null query
                // result returns null.
                dvFinalMetGoal.RowFilter = "ISMOISTUREGOALMET = 1";
                return dvFinalMetGoal.ToTable();
            }

            return null;
        }

        public void SetMissingMMPoints_Loss(string lossId)
        {
            // Loss-wide missing points, later tested by area or point against every row of the
            // loss.
            MissingMMPoints = GetMissingMMLoss(lossId);
        }

        public void SetMissingMMPoints_Area(string lossId, string areaId)
        {
            MissingMMPoints = GetMissingMMArea(lossId, areaId);
        }

        public DataTable MissingAreaPoints { get; set; }

        public void SetMissingMMPoints_AreaAll(string lossid)
        {
            // The ?? keeps the first loaded table: neither DisposeMMDatas nor ResetMMExceptionData
            // clears MissingAreaPoints, so later calls return it unchanged whatever lossid they
            // pass.
            MissingAreaPoints = MissingAreaPoints ?? GetMissingMMPoints_Loss(lossid);
        }

        public void SetMissingMMPoints_Point(string lossId, string pointId)
        {
            MissingMMPoints = GetMissingMMPoint(lossId, pointId);
        }

        public bool IsMMPointsMissing_Area(string areaId)
        {
            // Reads MissingMMPoints, which holds whatever scope the last SetMissingMMPoints_* call
            // loaded.
            return IsMMPointsMissing_Area(MissingMMPoints, areaId);
        }

        public bool IsMMPointsMissing_Area(DataTable missingPoints, string areaId)
        {
            try
            {
                // A null table makes Select throw, and the catch turns that into false.
                DataRow[] rows = missingPoints.Select("AreaId='" + areaId + "'");
                return (rows != null && rows.Length > 0);

            }
            catch
            {
            }
            return false;
        }


        public bool IsMMPointsMissing_Point(string pointId)
        {
            // A null MissingMMPoints gives false without calling Select.
            return (MissingMMPoints != null) ? IsMMPointsMissing_Point(MissingMMPoints, pointId) : false;
        }

        public bool IsMMPointsMissing_Point(DataTable missingPoints, string pointId)
        {

            try
            {
                DataRow[] rows = missingPoints.Select("PointId='" + pointId + "'");
                return (rows != null && rows.Length > 0);

            }
            catch
            {
            }
            return false;

        }
        #endregion

        #region new generic methods based on type

        public void SetMMExceptionDatas_Loss(string lossId)
        {
            try
            {
                // Clears the two state tables first, so a failing query leaves them null and the
                // tests answer false rather than using results from an earlier scope.
                DisposeMMDatas();
                SetMissingMMPoints_Loss(lossId);
                SetMMReadingIncreasing_Loss(lossId);

            }
            catch
            {
            }
        }

        /// <summary>
        /// Resets the MMPoints (InMemory Data holding object).
        /// this method helps to force the system to call the database to retrieve the latest info, this is necessary
        /// to refresh the data when user navigates between the screens in the web rather than re-loading
        /// </summary>
        public void ResetMMExceptionData()
        {
            MMPoints = null;
        }


        public void SetMMExceptionDatas_Area(string areaId, string lossid)
        {
            try
            {
                // Each step fills state that GetMMExceptionType_Area reads: missing points and
                // increasing readings for the area, then the goal flags.
                DisposeMMDatas();
                SetMissingMMPoints_Area(lossid, areaId);
                SetMMReadingIncreasing_Area(lossid, areaId);
                SetMMGoalReached(lossid, areaId);
            }
            catch
            {
            }
        }

        private string CurrentAreaId { get; set; }

        private void SetMMGoalReached(string lossId, string areaId)
        {
            try
            {
                // To prevent an SP call with the same Records fetched from the previous call.
                // instead the previous variables is corrected and used..
                SetDryoutConfirmStatus(lossId, areaId);

                // When MoisturePoints is null both flags keep the values from the previous call.
                if (MoisturePoints != null)
                {
                    // ACTIVE must hold a boxed bool true and ISMOISTUREGOALMET a boxed int 1 for
                    // Equals to match; a value of another type compares false.
                    var activePoints = MoisturePoints.AsEnumerable().Where(e => e["ACTIVE"].Equals(true));

                    // Example: active rows with goal values 1 and 1 give true; 1 and 0 give false;
                    // no active rows give false.
                    IsMoistureGoalSet = (activePoints.Count() > 0) && activePoints.All(e => e["ISMOISTUREGOALMET"].Equals(1));
                    // Counts every row of the area, active or not, so an area with only inactive
                    // points is not treated as having no points.
                    IsNoPoints = MoisturePoints.Rows.Count == 0;
                }
            }
            catch
            {
            }

        }

        private void SetPointMMGoalReached(string lossId, string pointId)
        {
            // No try here; exceptions reach SetMMExceptionDatas_Point, which catches them.
            SetPointDryoutConfirmStatus(lossId, pointId);

            if (MoisturePoints != null)
            {
                DataRow dr = MoisturePoints.AsEnumerable().FirstOrDefault(e => e["UniqueId"].Equals(pointId));

                if (dr != null)
                {
                    // If the point has no row, IsMoistureGoalSet keeps the value from the previous
                    // call.
                    IsMoistureGoalSet = dr["ISMOISTUREGOALMET"].Equals(1);
                }

                IsNoPoints = MoisturePoints.Rows.Count == 0;
            }
        }

        /// <summary>
        /// This overloaded method is considered as worst method as we are not passing lossId to get the
        /// outstanding exception types, when not passed, The whole logic fails. So Point Context entry screen should be based on this method
        /// </summary>
        /// <param name="pointId"></param>
        public void SetMMExceptionDatas_Point(string pointId)
        {
            try
            {
                // Passes an empty loss id, so the queries built with AddParameter leave their loss
                // parameter off, and the loss-id cache checks that require a non-empty id miss.
                SetMMExceptionDatas_Point(pointId, string.Empty);
            }
            catch
            {
            }
        }

        public void SetMMExceptionDatas_Point(string pointId, string lossId)
        {
            try
            {
                DisposeMMDatas();
                // Order matters: missing points and increasing readings first, then the goal
                // flags, which GetMMExceptionType_Point reads afterwards.
                SetMissingMMPoints_Point(lossId, pointId);
                SetMMReadingIncreasing_Point(lossId, pointId);
                SetPointMMGoalReached(lossId, pointId);
            }
            catch
            {
            }
        }

        public MoistureMappingExceptionType GetMMExceptionType_Area(string areaId, string lossid)
        {
            try
            {
                SetMMExceptionDatas_Area(areaId, lossid);
                // The tests read state filled by the call above: MissingMMPoints and
                // MMReadingIncreasingAreas already hold only this area's rows.
                return GetMMExceptionType(IsMMPointsMissing_Area(areaId), IsMMReadingIncreasing_Area(areaId), IsMoistureGoalSet, IsNoPoints);
            }
            catch
            {
            }

            return MoistureMappingExceptionType.None;
        }


        public MoistureMappingExceptionType GetMMExceptionType_Point(string pointId)
        {
            try
            {
                SetMMExceptionDatas_Point(pointId);
                // Works with an empty loss id through SetMMExceptionDatas_Point(pointId).
                return GetMMExceptionType(IsMMPointsMissing_Point(pointId), IsMMReadingIncreasing_Point(pointId), IsMoistureGoalSet, IsNoPoints);
            }
            catch
            {
            }

            return MoistureMappingExceptionType.None;
        }

        public MoistureMappingExceptionType GetMMExceptionType_Point(string pointId, string lossId)
        {
            try
            {
                SetMMExceptionDatas_Point(pointId, lossId);
                return GetMMExceptionType(IsMMPointsMissing_Point(pointId), IsMMReadingIncreasing_Point(pointId), IsMoistureGoalSet, IsNoPoints);
            }
            catch
            {
            }

            return MoistureMappingExceptionType.None;
        }

        public MoistureMappingExceptionType GetMMExceptionType_Point(DataTable missingPoints, DataTable mmReadingIncreasingPoints, string pointId, string lossId)
        {
            try
            {
                // Still refreshes the instance state so the goal flags describe this point, but
                // the missing and not-decreasing tests use the tables passed in.
                SetMMExceptionDatas_Point(pointId, lossId);
                return GetMMExceptionType(IsMMPointsMissing_Point(missingPoints, pointId), IsMMReadingIncreasing_Point(mmReadingIncreasingPoints, pointId), 
                                          IsMoistureGoalSet, IsNoPoints);
            }
            catch
            {
            }

            return MoistureMappingExceptionType.None;
        }


        private MoistureMappingExceptionType GetMMExceptionType(bool isPointsMissing, bool isNotDecrerasing, bool isMoistureGoalsMet, bool isNoPoints)
        {
            // Precedence: no points, then goal met, then missing, then not decreasing. Example:
            // no-points false, goal false, missing true, not decreasing true gives
            // BothMissingAndNotDecreasing; goal true with missing true gives MetMoistureGoals.
            if (isNoPoints)
                return MoistureMappingExceptionType.None;
            else if (isMoistureGoalsMet)
                return MoistureMappingExceptionType.MetMoistureGoals;
            else if (isPointsMissing)
            {
                if (isNotDecrerasing)
                    return MoistureMappingExceptionType.BothMissingAndNotDecreasing;
                else
                    return MoistureMappingExceptionType.MoistureMappingPointReadingMissing;
            }
            else if (isNotDecrerasing)
                return MoistureMappingExceptionType.MoistureReadingNotDecreasing;

            return MoistureMappingExceptionType.None;
        }

        private void DisposeMMDatas()
        {
            // Only these two tables are cleared; MissingMMAreas, MoisturePoints and the goal flags
            // keep their values.
            MissingMMPoints = null;
            MMReadingIncreasingAreas = null;
        }

        #endregion

        /// <summary>
        /// Returns the No MM Points or not visited areas for a given loss. it removes Resceduled Loss and invalid for the queue.
        /// OK status = 100, client, complete, final = 99 The points which are Inactive in MM is considered as Completed.
        /// RE status = 0 - 98 eventhough if the point is in-active The points which are Inactive in MM is considered as !Completed.
        /// </summary>
        /// <param name="lossId">Handle of Loss</param>
        /// <returns>TABLE which is used by the caller</returns>
        public DataTable NoMMReadings(string lossId)
        {
            try
            {

                // Reuse the cached table for the same loss
                if ((MMPoints != null) && (!string.IsNullOrEmpty(lossId) && MMPoints.LossId.Equals(lossId)) && MMPoints.NoMMReading != null)
                    return MMPoints.NoMMReading;

                // Runs and caches only for a non-empty loss id; with an empty one, the NoMMReading
                // already held is returned, or null via the catch when MMPoints is null.
                IDbCommand command = DBFactory.CreateCommand("UP_TB_NO_MM_Records");
                command.CommandType = CommandType.StoredProcedure;
                AddParameter(command, "@P_Guid_Tx", DbType.String, lossId, string.Empty);

                // Assigned item to MMPoints fields. Added null check to avoid error.
                if (!string.IsNullOrEmpty(lossId))
                {
                    MMPoints = MMPointsFor(lossId);
                    MMPoints.NoMMReading = DBFactory.ExecuteTable(command);
                }

                return MMPoints.NoMMReading;

            }
            catch
            {
            }
            return null;
        }

        public void SetDryoutConfirmStatus(string lossId, string areaId)
        {


            // dt is the cached CompletionTable, so the RowFilter below is set on its shared
            // DefaultView.
            DataTable dt = GetDryoutConfirmStatus(lossId);

            DataView dv = dt.DefaultView;
            // With an empty areaId no filter is set, so the view keeps any RowFilter left on the
            // cached table by an earlier call.
            if (!string.IsNullOrEmpty(areaId))
            {
                dv.RowFilter = "AreaId='" + areaId + "'";
            }

            // The copy means later filtering of MoisturePoints does not touch the cached table.
            dt = dv.ToTable();
            MoisturePoints = dt;
        }

        public void SetDryoutConfirmStatusPoint(string lossId, string pointId)
        {


            DataTable dt = GetDryoutConfirmStatus(lossId);

            DataView dv = dt.DefaultView;
            if (!string.IsNullOrEmpty(pointId))
            {
                // Filters on UniqueId, the point id column of the completion table.
                dv.RowFilter = "UniqueId='" + pointId + "'";
            }

            dt = dv.ToTable();
            MoisturePoints = dt;
        }


        public DataTable GetDryoutConfirmStatus(string lossId)
        {
            // Reused previous datatable to get the info in lieu of new stored proc call
            if (MMPoints != null && !string.IsNullOrEmpty(lossId) && MMPoints.LossId.Equals(lossId) && MMPoints.CompletionTable != null)
            {
                return MMPoints.CompletionTable;
            }


            // Always sends @plossId, even when empty, but runs the command only for a non-empty
            // id; there is no catch, so an empty id with no MMPoints throws to the caller.
            IDbCommand command = DBFactory.GetCommand("UP_GetMMCompletion");
            IDbDataParameter param = DBFactory.CreateDataParameter("@plossId", DbType.String);
            param.Value = lossId;

            command.Parameters.Add(param);

            command.CommandType = CommandType.StoredProcedure;

            // Assigned item to MMPoints fields. Added null check to avoid error.
            if (!string.IsNullOrEmpty(lossId))
            {
                MMPoints = MMPointsFor(lossId);
                MMPoints.CompletionTable = DBFactory.ExecuteTable(command);
            }

            return MMPoints.CompletionTable;
        }


        public void SetAreaDryoutConfirmStatus(string lossId, string areaId)
        {
            // SetDryoutConfirmStatus(lossId, areaId) corrects the filter depending on area variable provided in the in-mem dt
            if (MMPoints != null && MMPoints.CompletionTable != null)
            {
                // Refreshes from the cache only when a completion table is held; otherwise the
                // filter below works on whatever MoisturePoints already contains.
                SetDryoutConfirmStatus(lossId, areaId);
            }

            // Apply the area filter to the previously held table in OBJECT.
            if (this.MoisturePoints != null)
            {
                // Filtering the copy held in MoisturePoints leaves the cached CompletionTable's
                // view unchanged.
                DataView dv = this.MoisturePoints.DefaultView;
                dv.RowFilter = "AreaId='" + areaId + "'";
                this.MoisturePoints = dv.ToTable();
            }

            CurrentAreaId = areaId;
        }

        public void SetPointDryoutConfirmStatus(string lossId, string pointId)
        {

            DataTable dt = GetDryoutConfirmStatus(lossId);

            DataView dv = dt.DefaultView;
            dv.RowFilter = "UniqueId='" + pointId + "'";

            dt = dv.ToTable();
            MoisturePoints = dt;
        }


        public DataTable GetRuleList(string lossId, long userId)
        {
            // Not cached and has no catch; the result is stored by SetRuleList and read by
            // DetermineVisibility.
            IDbCommand dbcmd = DBFactory.GetCommand("UP_MX_GET_RULE_LIST");

            IDbDataParameter param = DBFactory.CreateDataParameter("@p_Loss_Guid_Tx", DbType.String);
            param.Value = lossId;
            dbcmd.Parameters.Add(param);

            param = DBFactory.CreateDataParameter("@P_UserId", DbType.Int64);
            param.Value = userId;
            dbcmd.Parameters.Add(param);

            dbcmd.CommandType = CommandType.StoredProcedure;

            return DBFactory.ExecuteTable(dbcmd);
        }

        public DataTable GetEMCGoalsMetExceptions(string lossId, string pointId)
        {
            // Loads only when no completion table is cached. Otherwise the point is looked up in
            // the current MoisturePoints, which may hold only one area's rows left by
            // SetMMGoalReached, so a point outside that area gives an empty table.
            if (MMPoints == null || MMPoints.CompletionTable == null)
            {
                SetDryoutConfirmStatusPoint(lossId, pointId);
            }
            if (this.MoisturePoints != null)
            {
                DataView dv = this.MoisturePoints.DefaultView;
                dv.RowFilter = "UniqueId='" + pointId + "'";
                return dv.ToTable();
            }
            return null;
        }


        public DataTable GetPsychrometricLogExceptions_Loss(string lossId)
        {
            string chamberId = "";
            // An empty chamber id is left off, so the procedure checks the whole loss.
            return GetPsychrometricLogExceptions(lossId, chamberId);
        }


        public DataTable GetPsychrometricLogExceptions_Chamber(string chamberId)
        {
            // An empty loss id is left off, so only the chamber id is sent.
            string lossId = "";
            return GetPsychrometricLogExceptions(lossId, chamberId);
        }


        public DataTable GetPsychrometricLogExceptions(string lossId, string chamberId)
        {

            string logId = "";
            bool finalTrip = true;

            // An empty logId is not sent; finalTrip true sends @P_FinalTrip.
            return GetPsychrometricLogExceptions(lossId, chamberId, logId, finalTrip);

        }

        #region scope warning

        public DataTable GetMoistureMapWarning(string lossId)
        {
            try
            {

                // Check if global variable is not empty, then return this value
                if ((MMPoints != null) && (!string.IsNullOrEmpty(lossId) && MMPoints.LossId.Equals(lossId)) && MMPoints.MaterialDryingTable != null)
                    return MMPoints.MaterialDryingTable;
                
                // An empty loss id runs no query and returns null.
                IDbCommand command = DBFactory.CreateCommand("Up_TB_Get_MATERIALS_DRYING");
                command.CommandType = CommandType.StoredProcedure;
                AddParameter(command, "@P_Guid_Tx", DbType.String, lossId, string.Empty);

                // Assigned item to MMPoints fields. Added null check to avoid error.
                if (!string.IsNullOrEmpty(lossId))
                {
                    MMPoints = MMPointsFor(lossId);
                    MMPoints.MaterialDryingTable = DBFactory.ExecuteTable(command);
                    return MMPoints.MaterialDryingTable;
                }
            }
            catch {}

            return null;
        }

        public DataTable GetWASmartFormWarning(string lossid)
        {
            try
            {

                // Reused previous datatable to get the info in lieu of new stored proc call.
                if (MMPoints != null && MMPoints.LossId.Equals(lossid) && MMPoints.ModuleValidateTable != null)
                {
                    return MMPoints.ModuleValidateTable;
                }

                // Unlike most cached getters this runs and caches even for an empty loss id, in
                // which case @P_LossGuid_Tx is left off.
                IDbCommand command = DBFactory.CreateCommand("UP_CHECK_MODULE_VALIDATE");
                command.CommandType = CommandType.StoredProcedure;
                AddParameter(command, "@P_LossGuid_Tx", DbType.String, lossid, string.Empty);

                // Assigned item to MMPoints fields.
                MMPoints = MMPointsFor(lossid);
                MMPoints.ModuleValidateTable = DBFactory.ExecuteTable(command);

                return MMPoints.ModuleValidateTable;

            }
            catch { }

            return null;
        }



        #endregion













        public DataTable GetPsychrometricLogExceptions(string lossId, string chamberId, string logId, bool finalTrip)
        {
            try
            {

                // Both are 0, equal to the defaults, so @P_Trip and @P_TripDay are never sent from
                // this method.
                long trip = 0;
                long tripDay = 0;

                IDbCommand command = DBFactory.CreateCommand("UP_TB_Missing_PSychrometric");
                command.CommandType = CommandType.StoredProcedure;

                AddParameter(command, "@P_Guid_Tx", DbType.String, lossId, string.Empty);
                AddParameter(command, "@P_ChamberId", DbType.String, chamberId, string.Empty);
                AddParameter(command, "@P_DryLogGuid_Tx", DbType.String, logId, string.Empty);
                AddParameter(command, "@P_Trip", DbType.Int64, trip, 0);
                AddParameter(command, "@P_TripDay", DbType.Int64, tripDay, 0);
                // Sent only when finalTrip is true.
                AddParameter(command, "@P_FinalTrip", DbType.Boolean, finalTrip, false);


                return DBFactory.ExecuteTable(command);

            }
            catch
            {
            }
            return null;
        }

        public DataTable ValidatePsychrometricReading(string lossId, string recordId, string chamberId, string logType)
        {
            try
            {

                IDbCommand command = DBFactory.CreateCommand("Up_TB_Check_PSychrometric_Read");
                command.CommandType = CommandType.StoredProcedure;

                AddParameter(command, "@P_Loss_Guid_Tx", DbType.String, lossId, string.Empty);


                // Optional parameters are added only when non-empty; empty values would be skipped
                // by AddParameter's default check as well.
                if (!string.IsNullOrEmpty(recordId))
                    AddParameter(command, "@P_Guid_Tx", DbType.String, recordId, string.Empty);

                if (!string.IsNullOrEmpty(logType))
                    AddParameter(command, "@P_Log_Type", DbType.String, logType, string.Empty);

                if (!string.IsNullOrEmpty(chamberId))
                    AddParameter(command, "@P_ChamberGuid_Tx", DbType.String, chamberId, string.Empty);

                return DBFactory.ExecuteTable(command);

            }
            catch
            {
            }
            return null;
        }

        public DataTable GetClass3AreasWhoseMoisturePointHeightLessThan24Inches(string lossId, string areaId)
        {
            try
            {
                // Loads or reuses the whole-loss table, then copies out the area's rows; a null
                // table throws on DefaultView and the catch returns null.
                DataTable dt = GetClass3AreasWhoseMoisturePointHeightLessThan24Inches(lossId);
                DataView dv = dt.DefaultView;
                dv.RowFilter = "AreaId='" + areaId + "'";
                dt = dv.ToTable();

                return dt;
            }
            catch
            {

            }
            return null;

        }

        public DataTable GetValidatePsychrometricTable(string lossId)
        {
            try
            {
                if (MMPoints != null && MMPoints.LossId.Equals(lossId) && MMPoints.ValidateReadingTable != null)
                {
                    return MMPoints.ValidateReadingTable;
                }

                MMPoints = MMPointsFor(lossId);
                // The null record, chamber and log type leave only the loss parameter, so the
                // cached table covers the whole loss.
                MMPoints.ValidateReadingTable = ValidatePsychrometricReading(lossId, null, null, null);

                return MMPoints.ValidateReadingTable;
            }
            catch
            {

            }
            return null;

        }

        

        public DataTable GetClass3AreasWhoseMoisturePointHeightLessThan24Inches(string lossId)
        {
            try
            {
                if (MMPoints != null && MMPoints.LossId.Equals(lossId) && MMPoints.Class3AlertTable != null)
                {
                    return MMPoints.Class3AlertTable;
                }

                IDbCommand command = DBFactory.CreateCommand("UP_TB_GetMMClass3Status");
                command.CommandType = CommandType.StoredProcedure;

                AddParameter(command, "@p_LossId", DbType.String, lossId, string.Empty);

                DataTable dt = DBFactory.ExecuteTable(command);

                // Caches even for an empty loss id, under a MoisturePoints made for that id.
                MMPoints = MMPointsFor(lossId);
                MMPoints.Class3AlertTable = dt;
                return MMPoints.Class3AlertTable;
            }
            catch
            {

            }
            return null;

        }

        #region Newly added







        public DataTable RuleList { get; set; }

        public void SetRuleList(string lossid,long userid)
        {
            // Replaces RuleList on every call; DetermineVisibility calls this when it loads rules
            // for a loss.
            RuleList = GetRuleList(lossid, userid);
        }



        #endregion


        /// <summary>
        /// THis is a key method in Visibility logic to render/hide the UI
        /// It returns KEY as the message of the rule and VALUE (boolean) tells whether the rule was found.
        /// This method or the method calling this should handle ALL the necessary log.
        /// </summary>
        /// <param name="lossid"></param>
        /// <param name="userId"></param>
        /// <param name="groupKey"></param>
        /// <returns></returns>
        public KeyValuePair<string, bool> DetermineVisibility(string lossid,long userId, string groupKey)
        {
            // Reloads rules when MMPoints is for another loss or has no rules yet. This is outside
            // the try, so a failure in GetRuleList, or a null RuleList, reaches the caller.
            if(!(MMPoints != null && MMPoints.LossId.Equals(lossid)) || MMPoints.VisibilityRules==null )
            {
                MMPoints = MMPointsFor(lossid);

                SetRuleList(lossid, userId);
                // AsEnumerable wraps the rows of the RuleList table; FirstOrDefault below walks
                // them on each call.
                MMPoints.VisibilityRules = RuleList.AsEnumerable();
            }

            try
            {
                // With no row whose VALID_TYPE equals groupKey, drRule is null, reading
                // ErrorMessage throws, and the catch falls through to the not-found result.
                DataRow drRule = MMPoints.VisibilityRules.FirstOrDefault(e => e["VALID_TYPE"].ToString().Equals(groupKey));
                string errorMessage = drRule["ErrorMessage"].ToString();

                KeyValuePair<string, bool> kvp = new KeyValuePair<string, bool>(errorMessage, true);
                return kvp;
            }
            catch
            {

            }

            // Example: groupKey "X" with no matching rule returns the pair ("X", false), so the
            // key is the group key rather than a message.
            return new KeyValuePair<string, bool>(groupKey, false);
        }










    }



}
