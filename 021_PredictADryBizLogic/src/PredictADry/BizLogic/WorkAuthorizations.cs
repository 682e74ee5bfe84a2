using System;
using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using Model = PredictADry.BizLogic.PredictADryDataModel;

namespace PredictADry.BizLogic
{
    #region Row classes
    /// <summary>
    /// A work-authorization template (table WORKAUTH_TYPE), as the master service hands them out per franchise.
    /// </summary>
    public class WorkAuthType : BFTableRow<Model.WORKAUTH_TYPERow, Model.WORKAUTH_TYPEDataTable>
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public WorkAuthType() { }

        public WorkAuthType(string globalId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            WorkAuthorizations.Load(this, "SELECT * FROM WORKAUTH_TYPE WHERE GUID_TX = @p0", globalId);
            if (NewRow)
                Row.GUID_TX = globalId;
        }

        public string WorkAuthorizationName
        {
            get { return Row.WORK_NM; }
        }
    }

    /// <summary>
    /// A kind of signature (table SIGNATURE_DETAILS), e.g. the owner's or the technician's.
    /// </summary>
    public class SignatureDetail : BFTableRow<Model.SIGNATURE_DETAILSRow, Model.SIGNATURE_DETAILSDataTable>
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        /// <summary>
        /// The signature's name, which a template writes between ** to place it.
        /// </summary>
        public string SIG_NM
        {
            get { return Row.SIG_NM; }
        }
    }

    /// <summary>
    /// A signature that a template asks for (table WORKTYPE_SIGNTYPE_REL).
    /// </summary>
    public class WorkTypeSignTypeRelationship : BFTableRow<Model.WORKTYPE_SIGNTYPE_RELRow, Model.WORKTYPE_SIGNTYPE_RELDataTable>
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }
    }

    /// <summary>
    /// A value filled in a template for a job (table WORKAUTH_MANUALDATA): a manual field (##KEY##) or a check box ([[KEY]]).
    /// </summary>
    public class WorkAuthManualData : BFTableRow<Model.WORKAUTH_MANUALDATARow, Model.WORKAUTH_MANUALDATADataTable>
    {
        public override void initialize()
        {
            AddKeys("TEMPLATE_ID,JOB_NO,FRANID,KEYCODE");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public WorkAuthManualData() { }

        public WorkAuthManualData(string templateId, string jobNo, string franId, string keyCode, GenericDataFactory dbFactory) : base(dbFactory)
        {
            WorkAuthorizations.Load(this, "SELECT * FROM WORKAUTH_MANUALDATA WHERE TEMPLATE_ID = @p0 AND JOB_NO = @p1 AND FRANID = @p2 AND KEYCODE = @p3",
                templateId, jobNo, franId, keyCode);
            if (NewRow)
            {
                Row.TEMPLATE_ID = templateId;
                Row.JOB_NO = jobNo;
                Row.FRANID = franId;
                Row.KEYCODE = keyCode;
            }
        }
    }

    /// <summary>
    /// A template as it was when it was signed for a loss (table WORKAUTH_TEMPLATE_STORE).
    /// </summary>
    public class WorkAuthorizationSaveTemplateStore : BFTableRow<Model.WORKAUTH_TEMPLATE_STORERow, Model.WORKAUTH_TEMPLATE_STOREDataTable>
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public WorkAuthorizationSaveTemplateStore() { }

        public WorkAuthorizationSaveTemplateStore(string lossId, string templateId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            WorkAuthorizations.Load(this, "SELECT * FROM WORKAUTH_TEMPLATE_STORE WHERE LOSS_GUID = @p0 AND TEMPLATE_GUID = @p1", lossId, templateId);
            if (NewRow)
            {
                Row.GUID_TX = Guid.NewGuid().ToString();
                Row.LOSS_GUID = lossId;
                Row.TEMPLATE_GUID = templateId;
            }
        }
    }

    /// <summary>
    /// A signature given on a loss for one signature of a template (table WORKAUTH_SIGNATURE); its strokes are
    /// the sketch (SketchName, SketchDetail) whose parent it is.
    /// </summary>
    public class WorkAuthSignature : BFTableRow<Model.WORKAUTH_SIGNATURERow, Model.WORKAUTH_SIGNATUREDataTable>
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public WorkAuthSignature() { }

        /// <summary>
        /// The signature of the loss for this signature of a template (relationship); a new one when none is stored.
        /// </summary>
        public WorkAuthSignature(string lossId, string relGuid, GenericDataFactory dbFactory) : base(dbFactory)
        {
            WorkAuthorizations.Load(this, "SELECT * FROM WORKAUTH_SIGNATURE WHERE LOSS_GUID = @p0 AND REL_GUID = @p1", lossId, relGuid);
            if (NewRow)
            {
                Row.GUID_TX = Guid.NewGuid().ToString();
                Row.LOSS_GUID = lossId;
                Row.REL_GUID = relGuid;
            }
        }
    }

    /// <summary>
    /// A drawing (table SKETCH_NAME): here the strokes of a signature, under the signature's id (PARENT_GUID).
    /// </summary>
    public class SketchName : BFTableRow<Model.SKETCH_NAMERow, Model.SKETCH_NAMEDataTable>
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public SketchName() { }

        /// <summary>
        /// The drawing of this parent (a signature); a new one when none is stored.
        /// </summary>
        public SketchName(string parentId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            WorkAuthorizations.Load(this, "SELECT * FROM SKETCH_NAME WHERE PARENT_GUID = @p0", parentId);
            if (NewRow)
            {
                Row.GUID_TX = Guid.NewGuid().ToString();
                Row.PARENT_GUID = parentId;
            }
        }
    }

    /// <summary>
    /// One stroke of a drawing (table SKETCH_DETAIL): its colour "R,G,B" and its points "x,y$x,y$...".
    /// </summary>
    public class SketchDetail : BFTableRow<Model.SKETCH_DETAILRow, Model.SKETCH_DETAILDataTable>
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public SketchDetail() { }

        /// <summary>
        /// A new one, stored by Save.
        /// </summary>
        public SketchDetail(GenericDataFactory dbFactory) : base(dbFactory) { }
    }

    /// <summary>
    /// An e-mail of work authorizations (table WORKAUTH_EMAIL): sent, or queued until it can be sent.
    /// </summary>
    public class WorkAuthEmail : BFTableRow<Model.WORKAUTH_EMAILRow, Model.WORKAUTH_EMAILDataTable>
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public WorkAuthEmail() { }

        /// <summary>
        /// A new one, stored by Save.
        /// </summary>
        public WorkAuthEmail(GenericDataFactory dbFactory) : base(dbFactory) { }

        /// <summary>
        /// Takes the e-mail off the list (it stays stored, inactive).
        /// </summary>
        public void Deactivate()
        {
            Row.ACTIVE = false;
            Save();
        }
    }
    #endregion

    #region Collections
    /// <summary>
    /// Rows of one of the work-authorization tables, with a current row chosen by its id (GUID_TX).
    /// </summary>
    public class WorkAuthorizations<TItem, TTable, TRow> : BFTableRows<TItem, TTable, TRow>
        where TItem : BFTableRow<TRow, TTable>, new()
        where TTable : DataTable, new()
        where TRow : DataRow
    {
        public WorkAuthorizations(GenericDataFactory dbFactory, string sql, params object[] values) : base(dbFactory)
        {
            FillTable(WorkAuthorizations.Command(dbFactory, sql, values));
        }

        /// <summary>
        /// Makes the row of this id the current one (none when it is not in the list).
        /// </summary>
        public virtual void SetCurrentRow(string globalId)
        {
            CurrentRow = this[globalId];
        }
    }

    /// <summary>
    /// The signatures that a template asks for; choosing one also chooses its kind of signature in SignatureDetails.
    /// </summary>
    public class WorkTypeSignTypeRelationships : WorkAuthorizations<WorkTypeSignTypeRelationship, Model.WORKTYPE_SIGNTYPE_RELDataTable, Model.WORKTYPE_SIGNTYPE_RELRow>
    {
        private readonly WorkAuthorizationUtils _utils;

        public WorkTypeSignTypeRelationships(string workTypeId, WorkAuthorizationUtils utils)
            : base(utils.Bridge.DBFactory, "SELECT * FROM WORKTYPE_SIGNTYPE_REL WHERE WORK_TYPE_GUID = @p0 ORDER BY GUID_TX", workTypeId)
        {
            _utils = utils;
        }

        public override void SetCurrentRow(string globalId)
        {
            base.SetCurrentRow(globalId);
            if (CurrentRow != null)
                _utils.SignatureDetails.SetCurrentRow(CurrentRow.Row.SIGN_TYPE_GUID);
        }
    }

    /// <summary>
    /// Helpers of the work-authorization rows: parameterised queries (@p0, @p1 ... take the values in order).
    /// </summary>
    internal static class WorkAuthorizations
    {
        internal static IDbCommand Command(GenericDataFactory dbFactory, string sql, params object[] values)
        {
            IDbCommand command = dbFactory.GetCommand(sql);
            for (int i = 0; i < values.Length; i++)
                dbFactory.AddParameter(command, "@p" + i, DbType.String, values[i] ?? string.Empty);
            return command;
        }

        internal static void Load<TRow, TTable>(BFTableRow<TRow, TTable> item, string sql, params object[] values)
            where TRow : DataRow
            where TTable : DataTable, new()
        {
            item.SetRow(Command(item.DBFactory, sql, values));
        }
    }
    #endregion
}
