/*
 * Reads and writes rows of the Segments table. SegmentsTable loads sets of segments in three ways:
 * by parent, by grandparent through FloorObject, or by floor, parent and segment type.
 * SegmentsDataRow wraps a single row with keyed saving. All three table queries treat a null
 * Active as active. Saving a row is skipped while IsInDrawingMode is set. A new row gets a GUID id
 * and Active = true just before the base save.
 */
using System;
using ZenveTo.DataLayer;
using ZenveTo.BaseClasses;
using static ZenveTo.FloorPlanner.DataUtil.Data.FloorPlannerDataModel;

namespace ZenveTo.FloorPlanner.DataUtil
{
    public class SegmentsTable : BFTableRows<SegmentsDataRow, SegmentsDataTable, SegmentsRow>
    {
        public SegmentsTable(string parentId, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            string sql = "Select * From Segments Where ParentId ='" + SqlText.Escape(parentId) + "' And (Active = 1 Or Active Is Null)";

            FillTable(sql);
        }

        /// <summary>
        /// Returns segments one level further down: those whose parent is a FloorObject whose own
        /// ParentId equals parentId.
        /// </summary>
        public SegmentsTable(string parentId, bool isInsideWall, GenericDataFactory dbFactory)
        :base(dbFactory)
        {
            string sql = string.Format(@"SELECT Segments.* from Segments 
                        INNER JOIN FloorObject on FloorObject.UniqueId = Segments.ParentId  
                        AND FloorObject.ParentId = '{0}'
                        And IsNull(Segments.Active, 1) = 1", SqlText.Escape(parentId));

            FillTable(sql);
        }

        public SegmentsTable(string floorId, string parentId, string type, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            string sql = "Select * From Segments Where FloorId ='" + SqlText.Escape(floorId) + "' And ParentId ='" + SqlText.Escape(parentId) + "' And SegmentType='" + SqlText.Escape(type) + "'" +
            "And IsNull(Active, 1) = 1";

            FillTable(sql);
        }
    }

    public class SegmentsDataRow : BFTableRow<SegmentsRow, SegmentsDataTable>
    {
        /// <summary>
        /// UniqueId is the key column registered with the base class, and this row type sets
        /// MaintainTransactionLog to false.
        /// </summary>
        public override void initialize()
        {
            AddKey("UniqueId");

            TableName = "Segments";
            MaintainTransactionLog = false;
        }

        public SegmentsDataRow()
        { 
        }

        public SegmentsDataRow(SegmentsRow dr, GenericDataFactory dbfactory)
            : base(dr, dbfactory)
        {
        }

        /// <summary>
        /// Id is assigned after SetRow so the row carries the id that was asked for.
        /// </summary>
        public SegmentsDataRow(string id, GenericDataFactory dbFactory)
            : base(dbFactory)
        {
            string sql = "Select * From Segments Where UniqueId ='" + SqlText.Escape(id) + "'";

            SetRow(sql);

            this.Id = id;
        }
        
        #region "Properties"

        /// <summary>
        /// Returns the stored id with whitespace trimmed. Any failure while reading it, such as a
        /// null UniqueId, yields an empty string, which Save treats as having no id.
        /// </summary>
        public string Id
        {
            get
            {
                try
                {
                    return Row.UniqueId.Trim();
                }
                catch
                {
                    return "";
                }
            }
            set { Row.UniqueId = value; }
        }

        public string ParentId
        {
            get { return Row.ParentId; }
            set { Row.ParentId = value; }
        }

        public string SegmentType
        {
            get { return Row.SegmentType; }
            set { Row.SegmentType = value; }
        }

        public string Segment
        {
            get { return Row.Segment; }
            set { Row.Segment = value; }
        }

        /// <summary>
        /// A failed read counts as active, matching the IsNull(Active, 1) rule used in the queries.
        /// </summary>
        public bool Active
        {
            get
            {
                try
                {
                    return Row.Active;
                }
                catch
                {
                    return true;
                }
            }
            set { Row.Active = value; }
        }

        public bool IsInDrawingMode { get; set; }

        #endregion

        /// <summary>
        /// For new rows the order matters: the id and the Active flag are set before base.Save
        /// runs.
        /// </summary>
        public override void Save()
        {
            if (!IsInDrawingMode)
            {
                if (this.NewRow)
                {
                    if (string.IsNullOrEmpty(this.Id))
                        this.Id = Guid.NewGuid().ToString();

                    this.Active = true;
                }

                base.Save();
            }
        }
    }
}
