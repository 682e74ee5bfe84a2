/*
 * Reads, saves and deletes a room's tracking items in TRACKING_ITEM through the Bridge's
 * DBFactory. GetTrackingItems lists only active items. SaveTrackingItem checks the amounts first,
 * then inserts or updates depending on whether an id is given. DeleteTrackingItem removes the row
 * itself.
 */
using System;
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class LevelAreaLineItems
    {
        /// <summary>
        /// The tracking items of the room (TRACKING_ITEM): the affected and demolished amount of each material.
        /// </summary>
        public DataTable GetTrackingItems(string areaId)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM TRACKING_ITEM WHERE AREA_ID = @AreaId AND IsNull(ACTIVE, 1) = 1 ORDER BY MATERIAL_NM");
            DBFactory.AddParameter(command, "@AreaId", DbType.String, areaId);
            return DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// Saves a tracking item of the room (a new one when the id is empty). The affected amount must be above 0 and
        /// not below the demolished amount; otherwise nothing is saved and ExceptionMessage says why. ReturnValue is
        /// the item's id.
        /// </summary>
        public ReturnMessage<string> SaveTrackingItem(string trackingItemId, string areaId, string materialId, string materialName,
            double affectedValue, double demolitionValue)
        {
            ReturnMessage<string> result = new ReturnMessage<string>();
            // Validation runs before any database call. For example, affected 10 with demolished
            // 12 is refused, affected 10 with demolished 0 or 10 is accepted, and affected 0 is
            // always refused.
            if (affectedValue <= 0 || demolitionValue < 0 || demolitionValue > affectedValue)
            {
                result.TextMessage = result.ExceptionMessage = "The affected amount must be above 0 and not below the demolished amount.";
                return result;
            }
            try
            {
                // A null or empty id chooses INSERT, which also stores ACTIVE as 1. A given id
                // chooses UPDATE, which leaves ACTIVE as it is stored.
                bool isNew = string.IsNullOrEmpty(trackingItemId);
                IDbCommand command = DBFactory.GetCommand(isNew
                    ? "INSERT INTO TRACKING_ITEM (GUID_TX, AREA_ID, MATERIAL_ID, MATERIAL_NM, AFFECTED_VAL, DEMOLITION_VAL, ACTIVE) VALUES (@Id, @AreaId, @MaterialId, @MaterialName, @Affected, @Demolition, 1)"
                    : "UPDATE TRACKING_ITEM SET AREA_ID = @AreaId, MATERIAL_ID = @MaterialId, MATERIAL_NM = @MaterialName, AFFECTED_VAL = @Affected, DEMOLITION_VAL = @Demolition WHERE GUID_TX = @Id");
                // The id is fixed before the parameters are added, so one value both keys the row
                // and goes back to the caller. For a new item it is a fresh Guid string.
                result.ReturnValue = isNew ? Guid.NewGuid().ToString() : trackingItemId;
                DBFactory.AddParameter(command, "@Id", DbType.String, result.ReturnValue);
                DBFactory.AddParameter(command, "@AreaId", DbType.String, areaId);
                DBFactory.AddParameter(command, "@MaterialId", DbType.String, materialId);
                DBFactory.AddParameter(command, "@MaterialName", DbType.String, materialName);
                DBFactory.AddParameter(command, "@Affected", DbType.Double, affectedValue);
                DBFactory.AddParameter(command, "@Demolition", DbType.Double, demolitionValue);
                DBFactory.ExecuteNonQuery(command);
                // Status stays false on refusal or on an exception. ReturnValue is set before the
                // command runs, so it can hold a new id even when the insert throws.
                result.Status = true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
                result.TextMessage = result.ExceptionMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Deletes the row outright instead of setting ACTIVE to 0, so the item is gone from
        /// GetTrackingItems whatever its flag was.
        /// </summary>
        public void DeleteTrackingItem(string trackingItemId)
        {
            IDbCommand command = DBFactory.GetCommand("DELETE FROM TRACKING_ITEM WHERE GUID_TX = @Id");
            DBFactory.AddParameter(command, "@Id", DbType.String, trackingItemId);
            DBFactory.ExecuteNonQuery(command);
        }
    }
}
