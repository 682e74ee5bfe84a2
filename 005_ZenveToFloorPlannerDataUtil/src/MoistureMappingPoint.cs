/*
 * Wraps one row of the MoistureMappingPoints table as a drawable point inside a moisture area. X
 * and Y are stored in feet and turned into screen pixels through FloorObjectDimension at the
 * point's ZoomFactor; MoisturePoint, the hit test and Drag all rely on this conversion. Drag turns
 * a pixel offset back into feet and saves the point. Save first fills in missing values (active
 * flag, a default material looked up by LossID, a new GUID id) and does nothing while
 * IsInDrawingMode is set. Most getters fall back to empty text, zero or a default when reading the
 * row throws.
 */
using System;
using System.Drawing;
using System.Linq;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using ZenveTo.FloorPlanner.DataUtil.Data;
using System.Data;

namespace ZenveTo.FloorPlanner.DataUtil
{
    /// <summary>
    /// Class to Handle  MoistureMapping Points Data
    /// </summary>
    public class MoistureMappingPoint : BFTableRow<FloorPlannerDataModel.MoistureMappingPointsRow,
            FloorPlannerDataModel.MoistureMappingPointsDataTable>
    {
        #region Variables

        /// <summary>
        /// Kept only in memory; LabelColor never writes it to the row.
        /// </summary>
        Object _labelColor;
        MoistureAreaRow _moistureArea;
        bool _isSelected;
        /// <summary>
        /// Zoom percentage used to turn stored feet into pixels; the default 100 gives one pixel
        /// per inch.
        /// </summary>
        public float ZoomFactor { get; set; } = 100;
        #endregion

        #region Constructor

        public MoistureMappingPoint() : base() { }
        /// <summary>
        /// Constructor of MoistureMappingPoint
        /// </summary>
        /// <param name="dr">MoistureMappingPointsRow</param>
        /// <param name="dbfactory">GenericDataFactory for Storing/Retrieving/Processing Database</param>
        private MoistureMappingPoint(FloorPlannerDataModel.MoistureMappingPointsRow dr, GenericDataFactory dbfactory)
            : base(dr, dbfactory)
        {
        }

        /// <summary>
        /// Wraps an existing row and sets the zoom in one step, since the two-argument row
        /// constructor is private.
        /// </summary>
        public MoistureMappingPoint(FloorPlannerDataModel.MoistureMappingPointsRow dr, GenericDataFactory dbfactory, float zoomFactor)
            : this(dr, dbfactory)
        {
            ZoomFactor = zoomFactor;
        }

        /// <summary>
        /// Constructor of MoistureMappingPoint
        /// </summary>
        /// <param name="id">Id of MMP</param>
        /// <param name="dbfactory">GenericDataFactory for Storing/Retrieving/Processing Database</param>
        public MoistureMappingPoint(string id, GenericDataFactory dbfactory)
            : base(dbfactory)
        {
            // Loads the row whose UniqueId matches id through a parameterized command, then writes
            // the given id into the row's UniqueId.
            IDbCommand cmd = base.DBFactory.GetCommand("select * from MoistureMappingPoints where UniqueId=@ID");
            base.DBFactory.AddParameter(cmd, "@ID", System.Data.DbType.String, id);
            SetRow(cmd);
            Id = id;
        }

        /// <summary>
        /// Same lookup as the constructor above, but also records the loss id. Save later passes
        /// this loss id to GetDefaultMaterial when no material is set.
        /// </summary>
        public MoistureMappingPoint(string id, GenericDataFactory dbfactory, string lossid)
            : base(dbfactory)
        {
            IDbCommand cmd = base.DBFactory.GetCommand("select * from MoistureMappingPoints where UniqueId =@ID");
            base.DBFactory.AddParameter(cmd, "@ID", System.Data.DbType.String, id);
            SetRow(cmd);
            Id = id;
            LossID = lossid;
        }

        /// <summary>
        /// Empty by default, which makes GetDefaultMaterial use the query that does not depend on a
        /// loss.
        /// </summary>
        public string LossID { get; set; } = string.Empty;
        /// <summary>
        /// While true, Save does nothing, so drags and edits stay in the in-memory row only.
        /// </summary>
        public bool IsInDrawingMode { get; set; }
        #endregion

        #region Properties
        /// <summary>
        /// Get Set Moisture Mapping Point Id
        /// </summary>
        private string Id
        {
            // Returns the trimmed id, or empty text when reading the row throws. Save treats empty
            // as missing and assigns a new GUID.
            get { try { return Row.UniqueId.Trim(); } catch { return ""; } }
            set { Row.UniqueId = value; }
        }
        public string UniqueId
        {
            // Public face of the private Id, with the same trimming and empty-on-error reading.
            get => Id;
            set { Id = value; }
        }

        /// <summary>
        /// Get Set Moisture Mapping Point Parent Id. Parent Id is the moisture area Id 
        /// Updateing Parent id of the object will completely change the moisture point fro one moisture area to another.
        /// it is more like Drag and Drop of the moisture mapping points.
        /// </summary>
        public string ParentId
        {
            get
            {
                try { return Row.ParentId.Trim(); } catch { return ""; }
            }
            set { Row.ParentId = value; }
        }

        public MoistureAreaRow MoistureArea
        {
            get
            {
                // Built once from the ParentId current at first read and then cached; a later
                // ParentId change does not replace the cached area.
                _moistureArea = (_moistureArea == null) ? new MoistureAreaRow(ParentId, DBFactory) : _moistureArea;
                return _moistureArea;
            }
        }

        /// <summary>
        /// Get Set Moisture Mapping Point Type.
        /// </summary>
        public string ParentType
        {
            // Also read as a number by SortOrder.
            get { try { return Row.ParentType.Trim(); } catch { return ""; } }
            set { Row.ParentType = value; }
        }

        public int SortOrder
        {
            get
            {
                try
                {
                    // ParentType is read as a number, and values of zero or below are moved to the
                    // end by adding 9999. For example, "0" gives 9999 and "-1" gives 9998, while
                    // "3" stays 3 and non-numeric text yields 0 from the catch, sorting first.
                    int Sex = Convert.ToInt32(ParentType);
                    if (Sex <= 0)
                        Sex += 9999; // In Ascending this will be at the end
                    return Sex;
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Get Set Moisture Mapping Point Text. Text is shown when moisture reading is not entered.
        /// Text is usually the point number of the moisture point.
        /// </summary>
        public string PointText
        {
            get { try { return Row.Point_Tx.Trim(); } catch { return ""; } }
            set { Row.Point_Tx = value; }
        }

        /// <summary>
        /// Use only for Ordering
        /// </summary>
        public int PointValue
        {
            get
            {
                try
                {
                    // Non-numeric or empty point text gives 0, so such points sort before numbered
                    // ones.
                    return Convert.ToInt32(PointText);
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Get Set X Coordinate of Moisture Mapping Point
        /// </summary>
        public float X
        {
            get
            {
                try
                {
                    // Stored in feet, not pixels; MoisturePoint and Drag convert it through
                    // FloorObjectDimension.
                    return Convert.ToSingle(Row.X);
                }
                catch (Exception)
                {
                    return 0;
                }
            }
            set { Row.X = value; }
        }

        /// <summary>
        /// Get Set Y Coordinate of Moisture Mapping Point
        /// </summary>
        public float Y
        {
            get
            {
                try
                {
                    return Convert.ToSingle(Row.Y);
                }
                catch (Exception)
                {
                    return 0;
                }
            }
            set { Row.Y = value; }
        }

        /// <summary>
        /// Get Set Height Of Sample from Bottom of the wall.
        /// </summary>
        public double Height
        {
            get
            {
                try
                {
                    return Convert.ToDouble(Row.Height);
                }
                catch (Exception)
                {
                    return 0;
                }
            }
            set { Row.Height = value; }
        }
        public double PEMC
        {
            get
            {
                try
                {
                    // Falls back to 0 when the column cannot be read or converted.
                    // GetDefaultMaterial writes this value and STANDARD_EMC together.
                    return Convert.ToDouble(Row.PEMC);
                }
                catch (Exception)
                {
                    return 0;
                }
            }
            set { Row.PEMC = value; }
        }
        public double STANDARD_EMC
        {
            get
            {
                try
                {
                    return Convert.ToDouble(Row.STANDARD_EMC);
                }
                catch (Exception)
                {
                    return 0;
                }
            }
            set { Row.STANDARD_EMC = value; }
        }
        public string PMETERID
        {
            // Points with a non-empty PMETERID are left out of the loss-based default material
            // lookup.
            get { try { return Row.PMETERID.Trim(); } catch { return ""; } }
            set { Row.PMETERID = value; }
        }
        /// <summary>
        /// Get Set Content Id of Moisture Mapping Point
        /// ContentId is referenced to the DryingContent table
        /// </summary>
        public long ContentId
        {
            get
            {
                try
                {
                    // A value of 0 means no material is set, and Save uses that to trigger
                    // GetDefaultMaterial.
                    return Convert.ToInt64(Row.ContentId);
                }
                catch (Exception)
                {
                    return 0;
                }
            }
            set { Row.ContentId = value; }
        }

        /// <summary>
        /// Get Set Content/Material Name of Moisture Mapping Point
        /// ContentName is referenced to the DryingContent table
        /// </summary>
        public string ContentName
        {
            get { try { return Row.ContentName.Trim(); } catch { return ""; } }
            set { Row.ContentName = value; }
        }


        /// <summary>
        /// Get Set Height Of Sample from Bottom of the wall in Text.
        /// </summary>
        public string HeightText
        {
            get { try { return Row.Height_Tx.Trim(); } catch { return ""; } }
            set { Row.Height_Tx = value; }
        }

        /// <summary>
        /// Get Set Material Unit of this Moisture Mapping Point.
        /// </summary>
        public string MaterialUnit
        {
            get { try { return Row.MaterialUnit.Trim(); } catch { return ""; } }
            set { Row.MaterialUnit = value; }
        }

        /// <summary>
        /// Checks whether the given point lies inside this Moisture Mapping Point
        /// </summary>
        public bool IsPointInsideThisPoint(PointF p)
        {
            try
            {
                // The test box runs from 5 pixels before the marker's corner to RecWidth or
                // RecHeight past it, edges included. A marker at (100, 50) accepts X from 95 to
                // 115 and Y from 45 to 65.
                PointF rec = this.MoisturePoint;
                rec.X = rec.X - 5;
                rec.Y = rec.Y - 5;
                return (p.X >= rec.X) && (p.X <= rec.X + RecWidth + 5) &&
                       (p.Y >= rec.Y) && (p.Y <= rec.Y + RecHeight + 5);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Marker size in pixels, fixed regardless of zoom, used by the hit test.
        /// </summary>
        public int RecWidth => 15;
        public int RecHeight => 15;

        /// <summary>
        /// Gets Moisture Mapping point location
        /// </summary>
        public PointF MoisturePoint
        {
            get
            {
                try
                {
                    // Dimension takes feet, so TotalInches becomes X×12 rounded to whole inches,
                    // and Pixel scales that by ZoomFactor/100. For example, X = 2.5 at zoom 200
                    // gives 30 inches and 60 pixels.
                    FloorObjectDimension xPoint = new FloorObjectDimension(ZoomFactor) { Dimension = X };
                    FloorObjectDimension yPoint = new FloorObjectDimension(ZoomFactor) { Dimension = Y };
                    return new PointF(xPoint.Pixel, yPoint.Pixel);
                }
                catch (Exception)
                {
                    // Any failure places the marker at the origin instead of throwing.
                    return new PointF(0, 0);
                }

            }
        }

        public void Drag(PointF p)
        {
            try
            {
                // Converts feet to pixels, adds the offset, and converts back. For example, X =
                // 2.5 at zoom 200 is 60 pixels; a 12-pixel drag gives 72 pixels, which is 36
                // inches, so X becomes 3. The round trip also snaps X and Y to whole inches.
                FloorObjectDimension xPoint = new FloorObjectDimension(ZoomFactor) { Dimension = X };
                FloorObjectDimension yPoint = new FloorObjectDimension(ZoomFactor) { Dimension = Y };

                xPoint.Pixel += p.X;
                yPoint.Pixel += p.Y;

                this.X = xPoint.Dimension;
                this.Y = yPoint.Dimension;

                // Save writes at once unless IsInDrawingMode is set. Errors from the conversion or
                // the save are swallowed, leaving X and Y as far as they got.
                Save();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Get Set Moisture Mapping Point Color
        /// </summary>
        public Object LabelColor
        {
            get { return _labelColor; }
            set { _labelColor = value; }
        }

        public override void initialize()
        {
            // UniqueId is the key column, matching the lookups in the id constructors, and
            // TableName names the table the base row class reads and writes.
            AddKey("UniqueId");
            TableName = "MoistureMappingPoints";
            this.IsMaintainUpdateAndCreationUserInfo = true;
        }

        public bool Active
        {
            get
            {
                // A row that cannot be read counts as active, while Removed below defaults to
                // false.
                try { return Row.Active; } catch { return true; }
            }
            set { Row.Active = value; }
        }

        public bool Removed
        {
            get
            {
                try { return Row.Removed; } catch { return false; }
            }
            set { Row.Removed = value; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }
        public bool IsMoveSelected { get; set; } = false;

        private static string EscapeSql(string value)
        {
            // Doubles single quotes so the loss id can sit inside a quoted SQL literal; null
            // passes through as null.
            return value == null ? null : value.Replace("'", "''");
        }

        public void GetDefaultMaterial(string lossid)
        {
            try
            {
                // Without a loss id, takes the first UserConfigurations entry of type DMAT whose
                // USER_ID is built from a user's PRI_ACCT_CD, FRANID and USER_ID. That entry must
                // match an active DRY_MOISTURE_CONTENT material of the same account and FRANID,
                // and its catalog EMC is used.
                string cmdGetDefaultMaterial = @"SELECT TOP 1 DMC.CONTENT_ID_NB,DMC.MAT_NM,DMC.EMC_VAL_DC,DMC.MAT_UNIT 
                                            FROM UserConfigurations UC
                                            INNER JOIN USERS U
                                            ON UC.USER_ID=U.PRI_ACCT_CD + '_' + U.FRANID + '_' + CAST(U.USER_ID AS varchar) + '_DEFMAT' AND UC.TYPE='DMAT'
                                            INNER JOIN DRY_MOISTURE_CONTENT DMC 
                                            ON U.PRI_ACCT_CD=DMC.PRI_ACCT_CD AND U.FRANID=DMC.FRANID AND UC.CONFIG_VALUE=DMC.MAT_NM AND ISNULL(DMC.ACTIVE,1)=1";

                if (!string.IsNullOrEmpty(lossid))
                {
                    // With a loss id, the default material must also appear on an active moisture
                    // point under that loss with no PMETERID. Such points are reached through
                    // DRY_LEVEL and DRY_AREA, via either IrregularShape or Stairway objects or
                    // PartitionWall objects. That point's PEMC replaces the catalog EMC when it is
                    // not null.
                    cmdGetDefaultMaterial = string.Format(@";WITH TB2 AS
	                                         (
                                            SELECT MMP.CONTENTID,L.GUID_TX,MMP.UniqueId AS MMP_ID,MMP.PEMC,MMP.PMETERID
                                            FROM LOSS L 
                                            INNER JOIN DRY_LEVEL DL ON L.GUID_TX=DL.PARENT_ID_TX AND ISNULL(DL.ACTIVE,1)=1
                                            INNER JOIN DRY_AREA DA ON DL.GUID_TX=DA.PARENT_ID_TX AND ISNULL(DA.ACTIVE,1)=1
                                            INNER JOIN FLOOROBJECT FO ON DA.GUID_TX=FO.UniqueId AND FO.Type in('IrregularShape','Stairway') AND ISNULL(FO.ACTIVE,1)=1
                                            INNER JOIN FLOOROBJECT FOB ON FOB.ParentId=FO.UniqueId AND FOB.Type in('MoistureArea') AND ISNULL(FOB.ACTIVE,1)=1
                                            INNER JOIN MOISTUREMAPPINGPOINTS MMP ON MMP.ParentId=FOB.UniqueId AND ISNULL(MMP.ACTIVE,1)=1
			                                WHERE L.GUID_TX='{0}'
                                            UNION
                                            SELECT MMP.CONTENTID,L.GUID_TX,MMP.UniqueId AS MMP_ID,MMP.PEMC,MMP.PMETERID
                                            FROM LOSS L 
                                            INNER JOIN DRY_LEVEL DL ON L.GUID_TX=DL.PARENT_ID_TX AND ISNULL(DL.ACTIVE,1)=1
                                            INNER JOIN DRY_AREA DA ON DL.GUID_TX=DA.PARENT_ID_TX AND ISNULL(DA.ACTIVE,1)=1
                                            INNER JOIN FLOOROBJECT FO ON DA.GUID_TX=FO.ParentId AND FO.Type in('PartitionWall') AND ISNULL(FO.ACTIVE,1)=1
                                            INNER JOIN FLOOROBJECT FOB ON FOB.ParentId=FO.UniqueId AND FOB.Type in('MoistureArea') AND ISNULL(FOB.ACTIVE,1)=1
                                            INNER JOIN MOISTUREMAPPINGPOINTS MMP ON MMP.ParentId=FOB.UniqueId AND ISNULL(MMP.ACTIVE,1)=1
			                                WHERE L.GUID_TX='{0}'
	                                        )
                                            SELECT TOP 1 DMC.CONTENT_ID_NB,DMC.MAT_NM,ISNULL(TB2.PEMC,DMC.EMC_VAL_DC) AS EMC_VAL_DC,DMC.MAT_UNIT 
                                            FROM UserConfigurations UC
                                            INNER JOIN USERS U
                                            ON UC.USER_ID=U.PRI_ACCT_CD + '_' + U.FRANID + '_' + CAST(U.USER_ID AS varchar) + '_DEFMAT' AND UC.TYPE='DMAT'
                                            INNER JOIN DRY_MOISTURE_CONTENT DMC 
                                            ON U.PRI_ACCT_CD=DMC.PRI_ACCT_CD AND U.FRANID=DMC.FRANID AND UC.CONFIG_VALUE=DMC.MAT_NM AND ISNULL(DMC.ACTIVE,1)=1
                                            INNER JOIN TB2 ON TB2.ContentId=DMC.CONTENT_ID_NB
                                            WHERE TB2.GUID_TX='{0}' AND ISNULL(TB2.PMETERID,'')=''", EscapeSql(lossid));
                }
                // When no row comes back, nothing changes and ContentId stays 0, so a later Save
                // tries the lookup again; any error is swallowed the same way.
                DataTable DTContentDetail = DBFactory.ExecuteTable(cmdGetDefaultMaterial);
                if (DTContentDetail.Rows.Count > 0)
                {
                    ContentId = Convert.ToInt64(DTContentDetail.Rows[0]["CONTENT_ID_NB"]);
                    ContentName = DTContentDetail.Rows[0]["MAT_NM"].ToString();
                    MaterialUnit = DTContentDetail.Rows[0]["MAT_UNIT"].ToString();
                    // The found EMC becomes both the working PEMC and the STANDARD_EMC baseline.
                    Row.PEMC = Convert.ToDouble(DTContentDetail.Rows[0]["EMC_VAL_DC"]);
                    Row.STANDARD_EMC = Row.PEMC;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Saves moisture mapping point to db
        /// </summary>
        public override void Save()
        {
            // In drawing mode the whole save is skipped, including the defaults filled below.
            if (!IsInDrawingMode)
            {
                if (NewRow)
                    Active = true;
                // Defaults are filled before base.Save so they are written in the same save. A
                // ContentId of 0 triggers the material lookup with the stored LossID.
                if (ContentId == 0)
                {
                    GetDefaultMaterial(LossID);
                }

                // Covers points whose id is empty, including rows where reading UniqueId throws.
                if (string.IsNullOrEmpty(Id))
                    Id = Guid.NewGuid().ToString();

                base.Save();
            }
        }

        #endregion
    }
}
