/*
 * Wraps one ANNOTATION row, looked up by GUID_TX, and gives typed access to its loss, level,
 * position and text. The constructor runs a parameterized select and, when no row comes back,
 * fills in the id and the ACTIVE flag of a new row. Annotations loads the active rows of one loss
 * and level into a table in a single query.
 */
using System;
using System.Data;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using AnnotationDataTable = PredictADry.BizLogic.PredictADryDataModel.ANNOTATIONDataTable;
using AnnotationRow = PredictADry.BizLogic.PredictADryDataModel.ANNOTATIONRow;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// A text note placed on the sketch pad of a level (table ANNOTATION): where it sits and what it says.
    /// </summary>
    public class Annotation : BFTableRow<AnnotationRow, AnnotationDataTable>
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public Annotation() { }

        /// <summary>
        /// The stored annotation of this id; a new active one with a new id, saved by Save, when none is stored.
        /// </summary>
        public Annotation(string annotationId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM ANNOTATION WHERE GUID_TX = @GlobalId");
            // A null id is passed as an empty string, so the parameter always carries a string
            // value.
            DBFactory.AddParameter(command, "@GlobalId", DbType.String, annotationId ?? string.Empty);
            SetRow(command);
            if (NewRow)
            {
                // Null and empty ids both get a fresh Guid, while a given but unstored id is kept.
                // For example, null becomes a new Guid, and "abc" with no stored row stays "abc".
                Row.GUID_TX = string.IsNullOrEmpty(annotationId) ? Guid.NewGuid().ToString() : annotationId;
                // The new row is marked active so that the Annotations query includes it once it
                // is saved.
                Row.ACTIVE = true;
            }
        }

        #region Properties
        public string AnnotationId
        {
            get { return Row.GetDataRowColumnValue("GUID_TX", string.Empty); }
        }

        public string LossId
        {
            get { return Row.GetDataRowColumnValue("LOSS_ID_TX", string.Empty); }
            set { Row.LOSS_ID_TX = value; }
        }

        public string LevelId
        {
            get { return Row.GetDataRowColumnValue("LEVEL_ID_TX", string.Empty); }
            set { Row.LEVEL_ID_TX = value; }
        }

        public double PositionX
        {
            get { return Row.GetDataRowColumnValue("AnnotationPointX", 0d); }
            set { Row.AnnotationPointX = value; }
        }

        public double PositionY
        {
            get { return Row.GetDataRowColumnValue("AnnotationPointY", 0d); }
            set { Row.AnnotationPointY = value; }
        }

        public string Text
        {
            get { return Row.GetDataRowColumnValue("ANNOTATION_TX", string.Empty); }
            set { Row.ANNOTATION_TX = value; }
        }
        #endregion
    }

    /// <summary>
    /// The active annotations of a level of a loss.
    /// </summary>
    public class Annotations : BFTableRows<Annotation, AnnotationDataTable, AnnotationRow>
    {
        public Annotations(string lossId, string levelId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            // ISNULL(ACTIVE, 1) treats a NULL flag as active, so only rows whose ACTIVE is
            // explicitly false are left out.
            IDbCommand command = DBFactory.GetCommand("SELECT * FROM ANNOTATION WHERE LOSS_ID_TX = @LossId AND LEVEL_ID_TX = @LevelId AND ISNULL(ACTIVE, 1) = 1");
            DBFactory.AddParameter(command, "@LossId", DbType.String, lossId);
            DBFactory.AddParameter(command, "@LevelId", DbType.String, levelId);
            FillTable(command);
        }
    }
}
