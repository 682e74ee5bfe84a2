using System;
using System.Data;
using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The rules: macro rules of the line items (RULE_NAME, a named set of category items of a vendor in RULE_ITEM,
    /// applied to a room at once) and the workflow's rules by type (RULE_STATUS, e.g. ACTITEM for action items).
    /// </summary>
    public class RuleManagement
    {
        private DataView _ruleNames;

        public RuleManagement(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }

        private GenericDataFactory DBFactory
        {
            get { return Bridge.DBFactory; }
        }

        /// <summary>
        /// The rule names that GetRuleNames read last; set it to null to read them again.
        /// </summary>
        public DataView RuleNames
        {
            get { return _ruleNames; }
            set { _ruleNames = value; }
        }

        #region Macro rules
        /// <summary>
        /// The macro rules of the vendor (GUID_TX, RULE_NM, RULE_DESC, VENDOR_CODE); with reload, read again even when
        /// RuleNames holds them.
        /// </summary>
        public DataView GetRuleNames(string vendorCode, bool reload)
        {
            if (_ruleNames == null || reload)
            {
                IDbCommand command = DBFactory.GetCommand("SELECT * FROM RULE_NAME WHERE IsNull(ACTIVE, 1) = 1 AND IsNull(VENDOR_CODE, '') = @VendorCode");
                DBFactory.AddParameter(command, "@VendorCode", DbType.String, vendorCode ?? string.Empty);
                _ruleNames = DBFactory.ExecuteTable(command).DefaultView;
            }
            return _ruleNames;
        }

        public DataTable GetRuleNameDetails(string ruleId)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM RULE_NAME WHERE GUID_TX = @RuleId");
            DBFactory.AddParameter(command, "@RuleId", DbType.String, ruleId);
            return DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// Adds a macro rule (empty id) or renames the rule of the id. A new rule's name must be unused for the vendor.
        /// </summary>
        public ReturnMessage<bool> SaveRuleName(string ruleId, string ruleName, string description, string vendorCode)
        {
            ReturnMessage<bool> result = new ReturnMessage<bool>();
            try
            {
                IDbCommand command;
                if (string.IsNullOrEmpty(ruleId))
                {
                    command = DBFactory.GetCommand("SELECT COUNT(*) FROM RULE_NAME WHERE RULE_NM = @RuleName AND IsNull(VENDOR_CODE, '') = @VendorCode AND IsNull(ACTIVE, 1) = 1");
                    DBFactory.AddParameter(command, "@RuleName", DbType.String, ruleName);
                    DBFactory.AddParameter(command, "@VendorCode", DbType.String, vendorCode ?? string.Empty);
                    if (Convert.ToInt32(DBFactory.ExecuteScalar(command)) > 0)
                    {
                        result.TextMessage = string.Format("A macro named '{0}' exists already.", ruleName);
                        return result;
                    }
                    command = DBFactory.GetCommand("INSERT INTO RULE_NAME (GUID_TX, RULE_NM, RULE_DESC, VENDOR_CODE, ACTIVE) VALUES (@RuleId, @RuleName, @Description, @VendorCode, 1)");
                    ruleId = Guid.NewGuid().ToString();
                }
                else
                    command = DBFactory.GetCommand("UPDATE RULE_NAME SET RULE_NM = @RuleName, RULE_DESC = @Description, VENDOR_CODE = @VendorCode WHERE GUID_TX = @RuleId");
                DBFactory.AddParameter(command, "@RuleId", DbType.String, ruleId);
                DBFactory.AddParameter(command, "@RuleName", DbType.String, ruleName);
                DBFactory.AddParameter(command, "@Description", DbType.String, description ?? string.Empty);
                DBFactory.AddParameter(command, "@VendorCode", DbType.String, vendorCode ?? string.Empty);
                DBFactory.ExecuteNonQuery(command);
                result.Status = true;
                result.Tag = ruleId;
                result.TextMessage = "Macro saved successfully.";
            }
            catch (Exception ex)
            {
                ex.LogThis();
                result.TextMessage = result.ExceptionMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// The items of the macro rule.
        /// </summary>
        public DataTable GetRuleItemByParentId(string ruleId)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM RULE_ITEM WHERE PARENT_ID_TX = @RuleId AND IsNull(ACTIVE, 1) = 1 ORDER BY CAT_CD, ITEM_CD");
            DBFactory.AddParameter(command, "@RuleId", DbType.String, ruleId);
            return DBFactory.ExecuteTable(command);
        }

        /// <summary>
        /// Adds the category item to the macro rule; an item that the rule holds already is not added twice.
        /// </summary>
        public ReturnMessage<bool> SaveRuleItem(string ruleId, string categoryCode, string itemCode, string description, string calculation, string vendorCode, bool active)
        {
            ReturnMessage<bool> result = new ReturnMessage<bool>();
            try
            {
                IDbCommand command = DBFactory.GetCommand("SELECT COUNT(*) FROM RULE_ITEM WHERE PARENT_ID_TX = @RuleId AND CAT_CD = @CategoryCode AND ITEM_CD = @ItemCode AND IsNull(ACTIVE, 1) = 1");
                DBFactory.AddParameter(command, "@RuleId", DbType.String, ruleId);
                DBFactory.AddParameter(command, "@CategoryCode", DbType.String, categoryCode);
                DBFactory.AddParameter(command, "@ItemCode", DbType.String, itemCode);
                if (Convert.ToInt32(DBFactory.ExecuteScalar(command)) > 0)
                {
                    result.TextMessage = string.Format("The macro has item {0} {1} already.", categoryCode, itemCode);
                    return result;
                }
                command = DBFactory.GetCommand("INSERT INTO RULE_ITEM (GUID_TX, PARENT_ID_TX, CAT_CD, ITEM_CD, ITEM_DESC, CALC_TX, VENDOR_CODE, ACTIVE) " +
                    "VALUES (@ItemId, @RuleId, @CategoryCode, @ItemCode, @Description, @Calculation, @VendorCode, @Active)");
                DBFactory.AddParameter(command, "@ItemId", DbType.String, Guid.NewGuid().ToString());
                DBFactory.AddParameter(command, "@RuleId", DbType.String, ruleId);
                DBFactory.AddParameter(command, "@CategoryCode", DbType.String, categoryCode);
                DBFactory.AddParameter(command, "@ItemCode", DbType.String, itemCode);
                DBFactory.AddParameter(command, "@Description", DbType.String, description ?? string.Empty);
                DBFactory.AddParameter(command, "@Calculation", DbType.String, calculation ?? string.Empty);
                DBFactory.AddParameter(command, "@VendorCode", DbType.String, vendorCode ?? string.Empty);
                DBFactory.AddParameter(command, "@Active", DbType.Boolean, active);
                DBFactory.ExecuteNonQuery(command);
                result.Status = true;
                result.TextMessage = string.Format("Item {0} {1} added to the macro.", categoryCode, itemCode);
            }
            catch (Exception ex)
            {
                ex.LogThis();
                result.TextMessage = result.ExceptionMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Deletes the macro rule's item of this id.
        /// </summary>
        public void DeleteRuleItems(string ruleItemId)
        {
            IDbCommand command = DBFactory.GetCommand("DELETE FROM RULE_ITEM WHERE GUID_TX = @ItemId");
            DBFactory.AddParameter(command, "@ItemId", DbType.String, ruleItemId);
            DBFactory.ExecuteNonQuery(command);
        }

        /// <summary>
        /// The item categories of the vendor (CAT_CD, CAT_DESC).
        /// </summary>
        public DataTable GetCategoryList(string vendorCode)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT CAT_CD, CAT_DESC FROM ITEM_CATEGORY WHERE IsNull(VENDOR_CODE, '') = @VendorCode ORDER BY CAT_DESC");
            DBFactory.AddParameter(command, "@VendorCode", DbType.String, vendorCode ?? string.Empty);
            return DBFactory.ExecuteTable(command);
        }
        #endregion

        #region Workflow rules
        /// <summary>
        /// The active rules of the type (TEXT_CODE, TEXT_MESSAGE, QUERY_TX) that apply to the loss: those of every
        /// franchise and those of the loss's franchise.
        /// </summary>
        public DataTable GetRuleStatusTableByTextCode(string lossId, string ruleType)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT R.* FROM RULE_STATUS R WHERE R.RULE_TYPE_CD = @RuleType AND IsNull(R.ACTIVE, 1) = 1 " +
                "AND (IsNull(R.FRANID, '') = '' OR R.FRANID IN (SELECT L.FRANID FROM LOSS L WHERE L.GUID_TX = @LossId)) ORDER BY R.RULE_ID_NB");
            DBFactory.AddParameter(command, "@RuleType", DbType.String, ruleType);
            DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            return DBFactory.ExecuteTable(command);
        }
        #endregion
    }
}
