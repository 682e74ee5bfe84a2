using System;

namespace PredictADry.BizLogic
{
    public partial class CommonDataUtils
    {
        /// <summary>
        /// Runs a rule's query (stored SQL, e.g. RULE_STATUS.QUERY_TX): true when it returns a value that is not
        /// empty, 0 or false.
        /// </summary>
        public bool GetQueryValue(string sql)
        {
            try
            {
                object value = Bridge.DBFactory.ExecuteScalar(sql);
                if (value == null || value == DBNull.Value)
                    return false;
                string text = value.ToString().Trim();
                return text.Length > 0 && text != "0" && !text.Equals(bool.FalseString, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                return false;
            }
        }
    }
}
