using System;
using System.Data;

namespace PredictADry.BizLogic
{
    public partial class ChamberUtil
    {
        #region Floor plan
        /// <summary>
        /// The air scrubbers of the franchise (table EQUIPMENT, type AIRSCRUBBER) that the floor planner recommends from.
        /// </summary>
        public DataView GetActiveAirScrubbers(string franId)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM EQUIPMENT WHERE EQUIPMENT_TYPE = 'AIRSCRUBBER' AND (FRANID IS NULL OR FRANID = @FranId) ORDER BY EQUIPMENT_NM");
            DBFactory.AddParameter(command, "@FranId", DbType.String, franId ?? string.Empty);
            return DBFactory.ExecuteTable(command).DefaultView;
        }

        /// <summary>
        /// Sets the class factor of every chamber of the loss again from the highest class of its rooms (the CLASS
        /// factor of the dehumidifier calculation; 1 when that class has none), as the rooms' classes may have changed.
        /// </summary>
        public void ResetClassFactors(string lossId)
        {
            foreach (Chamber chamber in new Chambers(lossId, DBFactory))
            {
                IDbCommand command = DBFactory.GetCommand("SELECT FACTOR_ITEM_VALUE FROM DEHU_CALC_FACTOR_DETAILS WHERE DEHU_FACTOR = 'CLASS' AND FACTOR_ITEM_ID = @ClassId AND ACTIVE = 1");
                DBFactory.AddParameter(command, "@ClassId", DbType.Int32, GetMaxClassId(chamber.ChamberId));
                object value = DBFactory.ExecuteScalar(command);
                chamber.Row.CLASS_FACTOR = value == null || value == DBNull.Value ? 1d : Convert.ToDouble(value);
                chamber.Save();
            }
        }
        #endregion
    }
}
