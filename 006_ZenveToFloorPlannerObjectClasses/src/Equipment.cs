/*
 * Represents one piece of equipment on a floor plan as a small rectangular floor object drawn with
 * its text inside. It can be built from a DataRow, whose columns SetRow copies into properties on
 * construction and again at the start of each Draw until the row is applied and cleared. Width and
 * height are fitted to the measured text on the first draw, and zoom or dimension changes clear
 * IsHeightWidthCalculated so the next Draw fits them again. Most setters call UpdateAndRefresh,
 * while a new barcode or a pull-out raises AssetUpdate. An inactive item, or one with a stop time,
 * is painted in the inactive color.
 */
using System;
using System.Drawing;
using ZenveTo.Common.Utils;
using ZenveTo.FloorPlanner.DataUtil;
using System.Xml.Serialization;
using System.Data;
using System.ComponentModel;


namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public partial class Equipment : FloorObject
    {        
        /// <summary>
        /// Backs EquipmentType, which SetRow overwrites with a name mapped from the row's category
        /// codes.
        /// </summary>
        [Browsable(false)]
        private string _equipType;
        private string _subType;
        private string sourceId;
        private string _startedAt;
        private string _stoppedAt;
        #region Events
        /// <summary>
        /// Raised by PullIn when given a non-empty barcode and by Pullout when the barcode is
        /// non-empty, so listeners can react to an asset being added or removed.
        /// </summary>
        public event EventHandler AssetUpdate;
        private void OnAssetUpdate()
        {
            if (AssetUpdate != null)
                AssetUpdate(this, EventArgs.Empty);
        }
        #endregion

        #region Fields

        private String _label = String.Empty;
        private String _barcode = String.Empty;
        private bool _isEquipmentFoundInMasterList = false;
        #endregion


        #region Constructors

        public Equipment() { }
        /// <summary>
        /// The type and row are stored first; SetRow then copies the row's columns and replaces
        /// equipmentType with the name mapped from the row's category codes.
        /// </summary>
        public Equipment(string equipmentType, DataRow row)
        {
            try
            {
                EquipmentType = equipmentType;
                Row = row;
            }
            catch (Exception exp)
            {
                exp.LogThis();
            }
            // Called outside the try, so the row is applied even when the assignments above were
            // logged as failures.
            SetRow();
        }
        /// <summary>
        /// Zoom is set before the walls are built, and the ZoomFactor setter also clears
        /// IsHeightWidthCalculated, so the first Draw fits the size to the text.
        /// </summary>
        public Equipment(string equipmentType, float left, float top, string text, float zoomFactor, bool doCreateWall)
        {
            ZoomFactor = zoomFactor;
            if (doCreateWall)
                CreateWalls(left, top, 12f, 12f);
            Text = text;
            base.Font = new Font("Verdana", 8, FontStyle.Bold);
            BackgroundColor = Color.LightYellow;
            EquipmentType = equipmentType;
        }
        public Equipment(string equipmentType, float left, float top, string text, float zoomFactor)
            : this(equipmentType, left, top, text, zoomFactor, true)
        {

        }
        /// <summary>
        /// Clearing first means the base call starts from an empty wall list.
        /// </summary>
        public override void CreateWalls(float left, float top, float width, float height)
        {
            Walls.Clear();
            base.CreateWalls(left, top, width, height);
        }
        #endregion

        #region Properties

        [Browsable(false)]
        public bool IsHeightWidthCalculated { get; set; }

        [Browsable(false)]
        public override FloorObjectType ObjectType
        {
            get { return FloorObjectType.Equipment; }
        }

        [Browsable(false)]
        public FloorObject ParentObject { get; set; }

      
        public string EquipmentType
        {
            get { return _equipType; }
            set
            {
                _equipType = value;
            }

        }
        /// <summary>
        /// Builds a fresh 12 by 12 instance at the start point of the first wall, with the same
        /// type, text and zoom. Walls must hold at least one wall, and Clone casts the result to
        /// Equipment, so overrides must return an Equipment.
        /// </summary>
        protected virtual FloorObject CloneObject
        {
            get
            {
                return new Equipment(EquipmentType, Walls[0].Start.X, Walls[0].Start.Y,
                    Text, ZoomFactor);
            }
        }

        /// <summary>
        /// Refreshes with false, unlike Label, Barcode, StartedAt and StoppedAt, which all pass
        /// true.
        /// </summary>
        public string SubType
        {
            get { return _subType; }
            set
            {
                _subType = value;
                UpdateAndRefresh(false);
            }
        }

        public string SourceId { get; set; }

        #endregion

        #region Paint
        /// <summary>
        /// BackColor depends on Stopped, so inactive or stopped equipment is filled with WhiteSmoke
        /// instead of LightYellow.
        /// </summary>
        public override void Draw(Graphics gr)
        {
            Draw(gr, BackColor, Color.Black, Color.Black);
        }
        
        /// <summary>
        /// Applies any pending row, measures the text, and fits the size to it once. It then fills
        /// the wall polygon, outlines it, and writes the text at the top wall's outer start point.
        /// Exceptions are logged and not rethrown, so a failed draw leaves the object partly
        /// painted.
        /// </summary>
        public void Draw(Graphics gr, Color backColor, Color borderColor, Color foreColor)
        {
            try
            {
                SetRow();
                Font font = CurrentFont;
                SizeF stringSize = gr.MeasureString(Text, font);
                if (!IsHeightWidthCalculated)
                {
                    
                        SetWidthHeight(stringSize);
                      IsHeightWidthCalculated = true;
                }
                // A white background skips the fill entirely, leaving the polygon interior
                // unpainted.
                if (backColor != Color.White)
                    using (SolidBrush backBrush = new SolidBrush(backColor))
                        gr.FillPolygon(backBrush, PointArray);
                using (Pen borderPen = new Pen(borderColor))
                    gr.DrawPolygon(borderPen, PointArray);
                using (SolidBrush textBrush = new SolidBrush(foreColor))
                    gr.DrawString(Text, font, textBrush, TopWall.ExternalStartPoint.X,
                        TopWall.ExternalStartPoint.Y);
            }
            catch (Exception exp)
            {
                exp.LogThis();
            }
        }

        /// <summary>
        /// Same outline as Draw but with a WhiteSmoke fill, gray border and silver text.
        /// </summary>
        public override void DrawFadedObject(Graphics gr)
        {
            Draw(gr, Color.WhiteSmoke, Color.Gray, Color.Silver);
        }

        #endregion

        #region Clone

        /// <summary>
        /// Copies font, background color and the new parent onto the clone, then lets
        /// CloneProperties finish it. If anything throws, the clone built so far, or null, is
        /// returned after logging.
        /// </summary>
        public override FloorObject Clone(FloorObject parentObject)
        {
            Equipment cloneObject = null;
            try
            {
                cloneObject = (Equipment)CloneObject;
                cloneObject.Font = Font;
                cloneObject.BackgroundColor = BackgroundColor;
                cloneObject.ParentObject = parentObject;
                return CloneProperties(cloneObject);
            }
            catch (Exception exp)
            {
                exp.LogThis();
            }
            return cloneObject;
        }

        #endregion

        #region Font

        [Browsable(false)]
        public override Font Font
        {
            get { return base.Font; }
            set { base.Font = value; }
        }

        #endregion

        public string Label
        {
            get { return _label; }
            set
            {
                _label = value;
                UpdateAndRefresh(true);
            }
        }
       
        public string Barcode
        {
            get { return _barcode; }
            set
            {
                // Worked out before the assignment so the old value can be compared: "" to "A1"
                // pulls in, "A1" to "A1" or to "" does not.
                bool pullEquipment = !String.IsNullOrEmpty(value) && !value.Equals(_barcode);
                _barcode = value;
                UpdateAndRefresh(true);

                if (pullEquipment)
                {
                    PullIn(value);
                }
            }
        }

        internal override bool ValidatePoints()
        {
            return Validate();
        }
        /// <summary>
        /// With a parent, the object is valid when at least one of its points lies inside the
        /// parent's area; if every corner is outside, it returns false. Without a parent it is
        /// always valid.
        /// </summary>
        protected override bool Validate()
        {
            if (ParentObject != null)
            {
                foreach (BFPoint point in Points)
                    if (ParentObject.IsPointInsideTheArea(point.DrawingPoint))
                        return true;
                return false;
            }
            else
                return true;
        }

        #region Selection
        /// <summary>
        /// The setter writes _selected directly instead of going through the base setter, then
        /// attaches the drag control and selects, or deselects.
        /// </summary>
        public override bool Selected
        {
            get
            {
                return base.Selected;
            }
            set
            {
                _selected = value;
                if (value)
                {
                    AssociateResizableControls();
                    Select();
                }
                else
                    DeSelect();
            }
        }
        /// <summary>
        /// After adding the drag controls and hiding them all, only the main drag control is shown
        /// again, and only when the object is not locked.
        /// </summary>
        public override void AssociateResizableControls()
        {
            AddDragControl();
            HideDragControls();
            try
            {
                DragControl.Visible = !Locked;
            }
            catch (Exception exp)
            {
                exp.LogThis();
            }
        }

        /// <summary>
        /// Only the move control is shown and all four resize controls are hidden, so equipment can
        /// be dragged but not resized. A locked object's controls are left as they are.
        /// </summary>
        public override void SetControls()
        {
            try
            {
                if (!Locked)
                {
                    try
                    {
                        base.SetDragControl();                        
                        DragControl.Visible = true;
                        ResizeBottomControl.Visible = false;
                        ResizeLeftControl.Visible = false;
                        ResizeRightControl.Visible = false;
                        ResizeTopControl.Visible = false;                        
                    }
                    catch (Exception exp)
                    {
                        exp.LogThis();
                    }
                }
            }
            catch (Exception exp)
            {
                exp.LogThis();
            }

        }
        #endregion

        #region Drag
        /// <summary>
        /// dragType is ignored. Left and top come from the top wall's outer start point, width is
        /// the top wall's outer span, and length runs from the left wall's outer start Y to the
        /// bottom wall's outer end Y. For example, a top wall from (10,20) to (22,20) gives width
        /// 12.
        /// </summary>
        public override void UpdateDimensions(DragType dragType)
        {

            if (TopWall != null)
            {
                Dimensions.Left.Pixel = TopWall.ExternalStartPoint.X;
                Dimensions.Top.Pixel = TopWall.ExternalStartPoint.Y;
            }
            if (LeftWall != null && BottomWall != null)
                Dimensions.Length.Pixel = BottomWall.ExternalEndPoint.Y - LeftWall.ExternalStartPoint.Y;
            if (TopWall != null)
                Dimensions.Width.Pixel = TopWall.ExternalEndPoint.X - TopWall.ExternalStartPoint.X;
            // Forces the next Draw to fit width and height to the text again.
            IsHeightWidthCalculated = false;
        }

        /// <summary>
        /// Left/top, length and width updates all recompute every dimension the same way.
        /// </summary>
        public override void UpdateLeftTop()
        {
            UpdateDimensions(DragType.Move);
        }
        public override void UpdateLength()
        {
            UpdateDimensions(DragType.Move);
        }
        public override void UpdateWidth()
        {
            UpdateDimensions(DragType.Move);
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Barcode is set before Text, and a changed non-empty barcode raises AssetUpdate through
        /// PullIn. On an exception, properties already assigned keep their new values.
        /// </summary>
        public virtual void UpdateProperties(EquipmentRow row)
        {
            try
            {
                Label = row.Label;
                Barcode = row.Barcode;                
                Text = row.Name;
                Description = row.Description;
                StartedAt = row.StartedAt;
                StoppedAt = row.StoppedAt;
                Active = row.Active;
            }
            catch (Exception exp)
            {
                exp.LogThis();
            }
        }

        [Browsable(false)]
        public long EquipmentId { get; set; }
        [Browsable(false)]
        public string EquipmentCode { get; set; }
        [Browsable(false)]
        public long EquipmentValue { get; set; }        

        #endregion

        [Browsable(false)]
        public string StartedAt
        {
            get { return _startedAt; }
            set
            {
                _startedAt = value;
                UpdateAndRefresh(true);
            }
        }
        [Browsable(false)]
        public string StoppedAt
        {
            get { return _stoppedAt; }
            set
            {
                _stoppedAt = value;
                UpdateAndRefresh(true);
            }
        }

        /// <summary>
        /// True when the item is inactive or StoppedAt holds non-whitespace text; for example
        /// Active true with StoppedAt "  " is not stopped.
        /// </summary>
        [Browsable(false)]
        public bool Stopped
        {
            get
            {
                if (!Active || (StoppedAt != null && !StoppedAt.Trim().Equals(String.Empty)))
                    return true;

                return false;
            }
        }


        public bool IsEquipmentFoundInMasterList
        {
            get { return _isEquipmentFoundInMasterList; }
            set { _isEquipmentFoundInMasterList = value; }
        }     
        protected Color InActiveColor
        {
            get { return Color.WhiteSmoke; }
        }
        protected virtual Color BackColor
        {
            get { return (Stopped) ? InActiveColor : Color.LightYellow; }
        }

        public override float ZoomFactor
        {

            get
            {
                return base.ZoomFactor;
            }
            // Any zoom change clears the measured size so the text box is refitted at the new
            // scale.
            set
            {
                base.ZoomFactor = value;
                IsHeightWidthCalculated = false;
            }
        }


        public bool IsRemoved { get; set; }

        public void PullIn()
        {
            PullIn(Barcode);

        }

        /// <summary>
        /// An empty or null barcode raises nothing.
        /// </summary>
        public void PullIn(string barcode)
        {
            if (!String.IsNullOrEmpty(barcode))
            {
                OnAssetUpdate();
            }
        }

        /// <summary>
        /// Marks the item removed and stamps StoppedAt with the current time, which makes Stopped
        /// true. It saves, and then raises AssetUpdate only if there is a barcode.
        /// </summary>
        public void Pullout()
        {
            
            IsRemoved = true;          
            StoppedAt = DateTime.Now.ToString(Formats.DateTime);
            Save(true);

            if (!String.IsNullOrEmpty(Barcode))
            {
                OnAssetUpdate();                
            }
        }

        public DataRow Row { get; set; }

        /// <summary>
        /// Does nothing once Row is null, so Draw can call it every time. The category code is
        /// mapped to a type name, falling back to the parent code when the category maps to OTHER.
        /// The subtype falls back to LGR_NM when ENTITY_CATEGORY_NAME is empty. NOTE fills both
        /// Label and Text, and each setter refreshes; a new barcode also raises AssetUpdate.
        /// </summary>
        public void SetRow()
        {

            if (Row != null)
            {
                EquipmentCode = Row["GUID_TX"].ToString();
                // For example "ascr" maps to AIRSCRUBBER, while an unknown code maps to OTHER and
                // sends the lookup to ENTITY_PARENT_CODE.
                EquipmentType = GetCompatibleEquipTypeName(Row["ENTITY_CATEGORY_CODE"].ToString());
                if (EquipmentType.Equals("OTHER"))
                {
                    EquipmentType = GetCompatibleEquipTypeName(Row["ENTITY_PARENT_CODE"].ToString());
                }
                Barcode = Row["BARCODE"].ToString();
                Label = Row["NOTE"].ToString();
                Text = Row["NOTE"].ToString();
                string subtype = string.Empty;
                subtype = Row["ENTITY_CATEGORY_NAME"].ToString();
                if (string.IsNullOrEmpty(subtype))
                    subtype = Row["LGR_NM"].ToString();

                SubType = subtype;


                Active = Convert.ToBoolean(Row["ACTIVE"]);

                // Dropping the row ensures its values are applied only once and cannot overwrite
                // later edits on the next draw.
                Row = null;

            }

        }

        /// <summary>
        /// Matches case-insensitively through ToUpper, so "dehu" gives DEHUMIDIFIER. Any unlisted
        /// code gives OTHER, and if the lookup throws, the exception is logged and OTHER is still
        /// returned.
        /// </summary>
        private string GetCompatibleEquipTypeName(string eqtype)
        {
            string name = "OTHER";
            try
            {
                switch (eqtype.ToUpper())
                {

                    case "DEHU":
                        name = "DEHUMIDIFIER";
                        break;
                    case "AS":
                    case "ASCR":
                        name = "AIRSCRUBBER";
                        break;
                    case "AMVR":
                        name = "AIRMOVER";
                        break;
                    case "RM":
                        name = "RESCUEMAT";
                        break;
                    case "HYDROSENSERS":
                        name = "HYDROSENSERS";
                        break;
                    case "HYGROMETERS":
                        name = "HYGROMETERS";
                        break;
                    case "AIRWOLF":
                        name = "AIRWOLF";
                        break;
                    case "OTHER":
                        name = "OTHER";
                        break;
                    default:
                        name = "OTHER";
                        break;
                }
            }
            catch (Exception e)
            {
                e.LogThis();
            }
            return name;
        }

        #region Misc

        [Browsable(false)]
        public override string MenuText
        {
            get { return EquipmentType.ToString(); }
        }

        #endregion


        /// <summary>
        /// BeforeDimensionChange runs before the base rotation moves the points, and the walls are
        /// then repositioned for the angle.
        /// </summary>
        public override void RotateByPoint(float theta, PointF point)
        {
            
            BeforeDimensionChange();
            
            base.RotateByPoint(theta, point);
            ResetWallPoisitions(theta);

        }

        /// <summary>
        /// After the base reflection, the walls are repositioned for the reflection direction, as
        /// rotation does for its angle.
        /// </summary>
        public override void ApplyReflection(PointF reflectionPoint, Direction direction)
        {
            base.ApplyReflection(reflectionPoint, direction);
            ResetWallPoisitions(direction);
        }
    }
}
