/*
 * Hosts the floor-plan drawing surface: it turns mouse input into object creation, selection,
 * drag-selection and paste, and renders the plan into an off-screen bitmap. Most state (objects,
 * zoom, bitmap, Graphics, selection) lives in a FloorPlannerManager that is created on first
 * access and handed this control as its parent, so the properties here mostly forward to it. A
 * mouse press records LastPoint, which the later move and release handlers use as the anchor of a
 * drag. Painting redraws the buffer only when IsChanged is set. Deletions raise cancellable events
 * before objects are removed and recorded for undo.
 */
using System;
using System.Collections.Generic;
using ZenveTo.FloorPlanner.ObjectClasses;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using ZenveTo.FloorPlanner.DataUtil;
using System.ComponentModel;
using ZenveTo.DataLayer;
using ZenveTo.RuleEngine.RecommendationRule;
using System.Diagnostics.Eventing.Reader;
using System.Xml.Linq;

namespace ZenveTo.FloorPlanner
{
    /// <summary>
    /// This control contain all floor plan objects
    /// </summary>
    public partial class FloorControl : UserControl, IParentControl, IFloorPlannerControl
    {
        #region Macros

        /// <summary>
        /// Fixed keys for tagging objects and naming context-menu commands; the three rotate keys
        /// hold the angle as text.
        /// </summary>
        const string CON_FLOOR = "FLOOR";
        const string CON_DUMMYOBJECT = "DUMMY";

        const string CON_MNU_COPY = "COPY";
        const string CON_MNU_EDIT = "EDIT";
        const string CON_MNU_DELETE = "DELETE";

        const string CON_MNU_ROTATE90 = "90";
        const string CON_MNU_ROTATE180 = "180";
        const string CON_MNU_ROTATE270 = "270";

        const string CON_STRAIGHT_LINE_LEFT = "STRAIGHT LINE TO LEFT";
        const string CON_STRAIGHT_LINE_RIGHT = "STRAIGHT LINE TO RIGHT";
        const string CON_STRAIGHT_ALL_WALLS = "STRAIGHT ALL WALLS";

        const string CON_WATERSOURCE = "WATERSOURCE";

        const string CON_MNU_DELETE_MOISTURE_MAPPING = "DELETE_MOISTURE_MAPPING";

        const string CON_MNU_SEND_TO_BACK = "SEND_TO_BACK";
        const string CON_MNU_LOCK = "LOCK";
        const string CON_MNU_UNLOCK = "UNLOCK";
        const string CON_MNU_SPLITWALL = "SPLITWALL";
        const string CON_MNU_POINTER = "POINTER";

        const string CON_MNU_SHOWANGLES = "SHOWANGLES";
        const string CON_MNU_STOP = "STOP";

        const int CON_SPACE = 200;

        #endregion

        #region Private Members

        /// <summary>
        /// Only read and written through ShowMenus; starts true.
        /// </summary>
        private bool _showMenus = true;
        private Drag _dragControl;
        private Drag _resizeLeft;
        private Drag _resizeTop;
        private Drag _resizeRight;
        private Drag _resizeBottom;
        /// <summary>
        /// BM and GR check this flag and create no new bitmap or Graphics while it is true.
        /// </summary>
        private bool IsDisposed = false;
        /// <summary>
        /// Point where the last mouse button went down, in client coordinates. OnMouseMove and
        /// OnMouseUp use it as the fixed corner of the selection rectangle.
        /// </summary>
        private Point _lastPoint;
        /// <summary>
        /// Index of the active toolbar tool. OnMouseMove and OnMouseUp compare it with the
        /// irregular-shape tool index.
        /// </summary>
        private int _selectedIndex;
        private UndoManager _undoEngine;
        /// <summary>
        /// Backing field for FloorPlanManager, which creates it on first read.
        /// </summary>
        private FloorPlannerManager _floorPlanManager;
        /// <summary>
        /// When false, Draw does not redraw the buffer, so a paint only copies the last rendered
        /// bitmap. OnPaint sets it back to false after every paint, whether or not drawing failed.
        /// </summary>
        private bool _isChanged = false;
        private Point _panelEditInitialClickPoint;
        private List<Recommendation> _dehuRecommedation;
        private DataTable _dehu;
        public bool _IsSimpleRecommendation = true;
        private bool? _isSLASimpleRecommendation = null;

        #endregion

        #region Controls

        private IContainer components = null;
        internal ImageList imlShapes;
        private PictureBox pbEdit;
        private Panel pnlEdit;
        private PropertyGrid pgEdit;
        private Panel pnlEditHeader;
        private Label lblCloseEditPanel;
        private Label lblEditHeader;
        private Panel pnlRoomMenus;
        private ToolStrip tsRoomMenu;
        private ToolStripDropDownButton tsRoomMenu_Equipment;
        private ToolStripMenuItem tsRoomMenu_Equipment_Airmover;
        private ToolStripMenuItem tsRoomMenu_Equipment_Dehu;
        private ToolStripMenuItem tsRoomMenu_Equipment_RescueMat;
        private ToolStripButton tsRoomMenu_MM;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton tsRoomMenu_Edit;
        private ToolStripButton tsRoomMenu_Copy;
        private ToolStripButton tsRoomMenu_Delete;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton tsRoomMenu_Lock;
        private ToolStripButton tsRoomMenu_ShowAngles;
        private ToolStripButton tsRoomMenu_StraightWalls;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton tsRoomMenu_Hide;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton tsRoomMenu_MM_Delete;
        private ToolStripButton tsRoomMenu_Edit_Dimension;
        private ToolStripButton tsBtnShape;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem toolStripMenuItem2;
        private ToolStripMenuItem toolStripMenuItem3;
        private ToolStripMenuItem toolStripMenuItem4;
        private ToolStripMenuItem toolStripMenuItem5;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripDropDownButton tstipContextMenu;
        private ToolStripButton toolStripButton1;
        private ToolStripDropDownButton tripOrientation;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripButton tstripWaterSource;
        private ToolStripDropDownButton tsctripScanEquipment;
        private ToolStripMenuItem toolStripMenuItem6;
        private ToolStripMenuItem toolStripMenuItem7;

        #endregion

        #region Ctor
        /// <summary>
        /// Sets the shared FloorPlannerConstants flags for client-side use with tracing off, and
        /// starts with the edit button and edit panel hidden. These flags are static, so
        /// constructing another instance resets them for every instance.
        /// </summary>
        public FloorControl()
        {
            InitializeComponent();
            FloorPlannerConstants.IsRunningOnServer = false;
            HideEditButton();
            HideEditPanel();
            FloorPlannerConstants.FloorTracing = false;
        }

        #endregion

        #region Private Mwthods

        /// <summary>
        /// Sets the listed event fields to null, which drops every subscriber at once so the
        /// control no longer holds references to its handlers.
        /// </summary>
        private void DisposeEvents()
        {
            OnBeforeCreating = null;
            OnCreating = null;
            OnEditing = null;
            OnDeleting = null;
            OnDeletingAll = null;
            OnMenuPopUp = null;
            OnObjectSelected = null;
            OnAfterPopupClose = null;
            OnBeforePopupOpen = null;
            OnOtherMenuItemClicked = null;
        }

        #endregion

        #region Events

        /// <summary>
        /// Handlers get a FloorPlannerEventArgs. For deletions the code reads its Cancel flag after
        /// raising the event, and a handler that sets it stops the removal.
        /// </summary>
        public event FloorPlannerHandler OnBeforeCreating;

        public event FloorPlannerHandler OnCreating;

        public event FloorPlannerHandler OnEditing;

        public event FloorPlannerHandler OnDeleting;

        /// <summary>
        /// Raised once for a whole batch, with the list of objects about to be deleted. Setting
        /// Cancel aborts the whole batch.
        /// </summary>
        public event FloorPlannersHandler OnDeletingAll;

        public event FloorPlannerHandler OnMenuPopUp;

        public event FloorPlannerHandler OnObjectSelected;

        public event FloorPlannerHandler OnAfterPopupClose;

        public event FloorPlannerHandler OnBeforePopupOpen;

        public event FloorPlannerHandler OnOtherMenuItemClicked;

        public event FloorPlannerHandler OnAreaDetails;

        #endregion

        #region Properities

        /// <summary>
        /// Exposes the manager's object and irregular-shape collections as the manager returns
        /// them. Callers such as RemoveAll pass this list straight into the delete methods.
        /// </summary>
        public List<FloorObject> FloorObjects
        {
            get
            {
                return FloorPlanManager.FloorObjects;
            }
        }
        public List<IrregularShape> IrregularShapes
        {
            get
            {
                return FloorPlanManager.IrregularShapes;
            }
        }

        public int DragWidthSeed { get; set; }

        /// <summary>
        /// Creates the move handle on first read, colours it red, adds it to this control's
        /// children and subscribes to its VisibleChanged and MouseUp events. Later reads return the
        /// same instance, so the subscriptions are made only once.
        /// </summary>
        public IDragControl DragControl
        {
            get
            {
                if (_dragControl == null)
                {
                    _dragControl = new Drag(DragType.Normal);
                    _dragControl.BackColor = Color.Red;
                    this.Controls.Add(_dragControl);
                    _dragControl.VisibleChanged += new EventHandler(DragControl_VisibleChanged);
                    _dragControl.MouseUp += new MouseEventHandler(DragControl_MouseUp);
                }
                return _dragControl;
            }
        }

        /// <summary>
        /// Whenever the move handle appears or disappears, the edit button is re-evaluated. Errors
        /// are logged instead of being raised into the UI event loop.
        /// </summary>
        private void DragControl_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                ShowOrHideEditButton();
            }
            catch (Exception err)
            {
                err.LogThis();
            }
        }

        /// <summary>
        /// A move through the move handle only marks the moved objects dirty: they are stored once it is let go.
        /// </summary>
        private void DragControl_MouseUp(object sender, MouseEventArgs e)
        {
            try
            {
                FloorPlanManager.SaveDirtyObjects(true);
            }
            catch (Exception err)
            {
                err.LogThis();
            }
        }

        private void UpdateAsset()
        {

        }

        private void DragControl_LocationChanged(object sender, EventArgs e)
        {
            ShowOrHideEditButton();
        }

        /// <summary>
        /// Each resize handle is created on first read with its edge type and allowed drag axis:
        /// horizontal for left and right, vertical for top and bottom. It is then added as a child
        /// control and reused afterwards.
        /// </summary>
        public IDragControl ResizeLeft
        {
            get
            {
                if (_resizeLeft == null)
                {
                    _resizeLeft = new Drag(DragType.ResizeLeft);
                    _resizeLeft.DragDirection = Direction.Horizontal;
                    this.Controls.Add(_resizeLeft);
                }
                return _resizeLeft;
            }
        }
        public IDragControl ResizeTop
        {
            get
            {
                if (_resizeTop == null)
                {
                    _resizeTop = new Drag(DragType.ResizeTop);
                    _resizeTop.DragDirection = Direction.Vertical;
                    this.Controls.Add(_resizeTop);
                }
                return _resizeTop;
            }
        }
        public IDragControl ResizeRight
        {
            get
            {
                if (_resizeRight == null)
                {
                    _resizeRight = new Drag(DragType.ResizeRight);
                    _resizeRight.DragDirection = Direction.Horizontal;
                    this.Controls.Add(_resizeRight);
                }
                return _resizeRight;
            }
        }
        public IDragControl ResizeBottom
        {
            get
            {
                if (_resizeBottom == null)
                {
                    _resizeBottom = new Drag(DragType.ResizeBottom);
                    _resizeBottom.DragDirection = Direction.Vertical;
                    this.Controls.Add(_resizeBottom);
                }
                return _resizeBottom;
            }
        }

        /// <summary>
        /// Lookup supplied by the host that maps a string key to an Equipment. It stays null unless
        /// the host sets it.
        /// </summary>
        public Func<string, Equipment> GetEquipment { get; set; }

        private ToolStripDropDownButton ContextDropdownStrip
        {
            get { return tstipContextMenu; }
        }
        #region Buffers
        /// <summary>
        /// The off-screen bitmap takes the control's size at the moment it is first created and
        /// does not follow later resizes while the manager keeps it. DisposeGraphics runs right
        /// after a new bitmap is made, before GR builds a Graphics on it.
        /// </summary>
        public Bitmap BM
        {
            get
            {
                if (FloorPlanManager.Bitmap == null && !IsDisposed)
                {
                    FloorPlanManager.Bitmap = new Bitmap(this.Width, this.Height);
                    FloorPlanManager.DisposeGraphics();
                }
                return FloorPlanManager.Bitmap;
            }
            set
            {
                FloorPlanManager.Bitmap = value;

            }
        }
        /// <summary>
        /// Creates a Graphics over BM on first need and clears it to white, so a fresh buffer
        /// starts blank and not transparent.
        /// </summary>
        public Graphics GR
        {
            get
            {
                if (FloorPlanManager.Graphics == null && !IsDisposed)
                {
                    FloorPlanManager.Graphics = Graphics.FromImage(BM);
                    FloorPlanManager.Graphics.Clear(Color.White);
                }
                return FloorPlanManager.Graphics;
            }
            set
            {
                FloorPlanManager.Graphics = value;

            }
        }
        #endregion
        #region Geometry
        private Point LastPoint
        {
            get
            {
                return _lastPoint;
            }
            set
            {
                _lastPoint = value;
            }
        }
        #endregion

        /// <summary>
        /// Walks up the Parent chain and returns the first ancestor whose runtime type is exactly
        /// ZenveToFloorPlanner; a subclass would not match. Returns null when there is no such
        /// ancestor or when the walk throws, and many callers here dereference the result without
        /// checking.
        /// </summary>
        public ZenveToFloorPlanner ParentControl
        {
            get
            {
                try
                {
                    Control parentControl = this.Parent;

                    while (parentControl != null)
                    {
                        if (parentControl.GetType() == typeof(ZenveToFloorPlanner))
                        {
                            return (ZenveToFloorPlanner)parentControl;
                        }

                        parentControl = parentControl.Parent;
                    }

                    //FloorControl is not hosted correctly
                    return null;
                }
                catch (Exception err)
                {
                    err.LogThis();
                }

                return null;
            }
        }

        /// <summary>
        /// Choosing a tool also sets the manager's DummyObject to null.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;
                FloorPlanManager.DummyObject = null;
            }
        }
        public GenericDataFactory DbFactory
        {
            get
            {
                return FloorPlanManager.DBFactory;
            }
            set
            {
                FloorPlanManager.DBFactory = value;
            }
        }
        public Boolean ShowMenus
        {
            get
            {
                return _showMenus;
            }
            set
            {
                _showMenus = value;
            }
        }
        /// <summary>
        /// Setting the zoom forwards the value to the manager, resets the parent's zoom menus,
        /// hides the handles, clears both selections, passes the zoom to the object being dragged
        /// and repaints. Each of the first two steps has its own try block, so a failure in one
        /// does not skip the other or the Refresh.
        /// </summary>
        public float ZoomFactor
        {
            get
            {
                return FloorPlanManager.ZoomFactor;
            }
            set
            {
                FloorPlanManager.ZoomFactor = value;

                try
                {
                    if (ParentControl != null)
                        ParentControl.ResetZoomMenus();
                }
                catch (Exception err)
                {
                    err.LogThis();
                }

                try
                {
                    // Selection is cleared because handles and selection positions were worked out
                    // at the old zoom.
                    HideAllControls();
                    FloorPlanManager.SelectedObject = null;
                    CurrentIrregularShape = null;

                    // The object in CurrentSelectedObject is not cleared; instead it receives the
                    // new zoom value directly.
                    if (FloorPlanManager.CurrentSelectedObject != null)
                        FloorPlanManager.CurrentSelectedObject.ZoomFactor = value;
                }
                catch (Exception err)
                {
                    err.LogThis();
                }
                Refresh();
            }
        }
        public DataTable OtherTypesTable { get; set; }

        public IrregularShape CurrentIrregularShape
        {
            get
            {
                return FloorPlanManager.CurrentIrregularShape;
            }
            set
            {
                FloorPlanManager.CurrentIrregularShape = value;
            }
        }

        /// <summary>
        /// Created on first read; its AfterUndo, BeforeUndo and OnPush handlers are attached only
        /// at that point, so each is subscribed once.
        /// </summary>
        public UndoManager UndoEngine
        {
            get
            {
                if (_undoEngine == null)
                {
                    _undoEngine = new UndoManager();
                    UndoEngine.AfterUndo += new UndoEventHandler(UndoEngine_AfterUndo);
                    UndoEngine.BeforeUndo += new UndoEventHandler(UndoEngine_BeforeUndo);
                    UndoEngine.OnPush += new UndoEventHandler(UndoEngine_OnPush);
                }

                return _undoEngine;
            }
        }

        private bool IsChanged
        {
            get
            {
                return _isChanged;
            }
            set
            {
                _isChanged = value;
            }
        }

        /// <summary>
        /// The manager gets this control as its ParentControl the moment it is created. Every
        /// property that forwards to it therefore shares one instance.
        /// </summary>
        public FloorPlannerManager FloorPlanManager
        {
            get
            {
                if (_floorPlanManager == null)
                {
                    _floorPlanManager = new FloorPlannerManager();
                    _floorPlanManager.ParentControl = this;
                }
                return _floorPlanManager;
            }
        }

        /// <summary>
        /// While true, ShowScroll returns without touching the scroll container.
        /// </summary>
        internal bool IsFloorLoading { set; get; }

        #region Equipment Sub types

        public Func<string, List<string>> SelectedEquipSubTypes { get; set; }

        #endregion

        #region Save and Retreive Equipment Master

        public Func<string, EquipmentMaster> GetEquipmentMaster { get; set; }

        public Action<EquipmentMaster> SaveEquipmentMaster { get; set; }

        #endregion

        /// <summary>
        /// Gives callers the equipment drop-down on the room toolbar.
        /// </summary>
        public ToolStripDropDownButton EquipmentMenu { get { return tsRoomMenu_Equipment; } }

        #endregion

        #region Methods

        /// <summary>
        /// Convert.ToInt32 rounds to the nearest integer and sends halves to the even neighbour:
        /// (2.5, 3.5) becomes (2, 4), and 2.6 becomes 3.
        /// </summary>
        public Point PointFToPoint(PointF point)
        {
            int x = Convert.ToInt32(point.X);
            int y = Convert.ToInt32(point.Y);

            return new Point(x, y);
        }

        /// <summary>
        /// Rounds the point the same way and then treats it as screen coordinates, returning it
        /// relative to this control.
        /// </summary>
        public Point PointFToClient(PointF point)
        {
            int x = Convert.ToInt32(point.X);
            int y = Convert.ToInt32(point.Y);

            return this.PointToClient(new Point(x, y));
        }

        /// <summary>
        /// Reverse direction of PointFToClient: the rounded point is taken as client coordinates
        /// and returned in screen coordinates via the base Control method.
        /// </summary>
        public Point PointToScreen(PointF point)
        {
            int x = Convert.ToInt32(point.X);
            int y = Convert.ToInt32(point.Y);

            return base.PointToScreen(new Point(x, y));
        }

        /// <summary>
        /// Turns on AutoScroll of the parent's floor-plan container. Nothing happens during floor
        /// loading, or if ParentControl is null, because the resulting exception is caught and
        /// logged.
        /// </summary>
        internal void ShowScroll()
        {
            try
            {
                if (IsFloorLoading)
                    return;

                bool isAutoScroll = ParentControl.pnlFloorPlanContainer.AutoScroll;

                ParentControl.pnlFloorPlanContainer.AutoScroll = true;

                // Assigning the zoom to itself runs the setter's side effects (menu reset,
                // selection cleared, Refresh) without changing the scale. This happens only when
                // AutoScroll was just switched on; for example, if it was already true, nothing is
                // reassigned.
                if (!isAutoScroll)
                    ZoomFactor = ZoomFactor;
            }
            catch (Exception err)
            {
                err.LogThis();
            }

        }

        /// <summary>
        /// Offers the press point to each adding tool in a fixed order: irregular-shape walls,
        /// offset, door or window, partition wall, equipment, line, text, remove wall. The first
        /// tool that reports it handled the point wins, and the rest are not tried. Returns false
        /// if none did.
        /// </summary>
        private bool AddObject(Point pt)
        {
            if (AddIrregularShapeWalls(LastPoint)) return true;
            else if (AddOffset(LastPoint)) return true;
            else if (AddDoorOrWindow(LastPoint)) return true;
            else if (AddPartitionWall(LastPoint)) return true;
            else if (AddEquipment(LastPoint)) return true;
            else if (AddLine(LastPoint)) return true;
            else if (AddText(LastPoint)) return true;
            else if (AddRemoveWall(LastPoint)) return true;
            else
                return false;
        }

        /// <summary>
        /// Order of handling for a press: a level must exist, then a left click checks paste mode
        /// and the adding tools, then any button can select an object, and finally a left click may
        /// add a room or stairway or start a drag-selection rectangle.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            try
            {
                base.OnMouseDown(e);

                // Without a current floor id nothing can be placed. The return still passes
                // through the finally block, so ShowScroll runs and SelectedAreaRow is cleared.
                if (string.IsNullOrEmpty(FloorPlanManager.CurrentFloorId))
                {
                    Cursor.Current = Cursors.Default;
                    MessageBox.Show("Please add level", FloorPlannerConstants.MessageBoxCaption);
                    return;
                }
                Cursor.Current = Cursors.WaitCursor;

                LastPoint = new Point(e.X, e.Y);

                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    HideAllControls();

                    // In paste mode a left click drops the copied objects at this point and skips
                    // selection and adding entirely.
                    if (FloorPlanManager.IsInPasteMode)
                    {
                        Paste();
                        return;
                    }

                    // Copy and paste state is reset before any new object is added or a selection
                    // rectangle starts.
                    ParentControl.EnabledDisabledCopyPaste(null);

                    if (AddObject(LastPoint)) return;
                }

                // Selection is tried only when no object is being dragged. A handler in DC mode
                // can claim the selection; otherwise OnSelected raises the normal selection event.
                if (FloorPlanManager.CurrentSelectedObject == null &&
                    FloorPlanManager.SelectObject(LastPoint))
                {
                    if (!OnObjectSelectedInDCMode())
                        OnSelected();
                    return;
                }

                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    if (AddRoom(LastPoint)) return;
                    if (AddStairway(LastPoint)) return;
                    // If no room or stairway was added, the dummy object becomes visible.
                    // OnMouseMove then stretches it from LastPoint and OnMouseUp collects what it
                    // covers.
                    FloorPlanManager.DummyObject.Visible = true;
                    if (FloorPlanManager.CurrentSelectedObject == null)
                        ParentControl.IsPulloutEquipmentSelected = false;
                }
            }

            catch (Exception err)
            {
                err.LogThis();
            }
            finally
            {
                // Runs after every path, including early returns: scroll state is refreshed, the
                // selected area row is dropped and the wait cursor is removed.
                ShowScroll();
                FloorPlanManager.SelectedAreaRow = null;
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Null objects are ignored. Otherwise subscribers hear about the selection first, then the
        /// property grid and edit button are updated. The host's equipment-master delegates are
        /// copied onto the object so it can load and save its master data.
        /// </summary>
        public void OnSelected(FloorObject obj)
        {
            try
            {
                if (obj != null)
                {
                    FloorPlannerEventArgs<FloorObject> e = new FloorPlannerEventArgs<FloorObject>(obj);

                    if (OnObjectSelected != null)
                        OnObjectSelected(this, e);

                    ShowObjectProperty(obj);
                    ShowOrHideEditButton();

                    // These are the values the host set at the moment of selection. Changing the
                    // host delegates later does not reach objects that were already selected.
                    obj.GetEquipmentMaster = GetEquipmentMaster;
                    obj.SaveEquipmentMaster = SaveEquipmentMaster;
                }
            }
            catch (Exception err)
            {
                err.LogThis();
            }

        }

        /// <summary>
        /// Selects whatever the manager currently holds as SelectedObject; a null one is ignored.
        /// </summary>
        public void OnSelected()
        {
            OnSelected(FloorPlanManager.SelectedObject);
        }

        /// <summary>
        /// On a left release, the irregular-shape tool fixes the end of the wall being drawn, and
        /// otherwise a visible selection rectangle is turned into a selection. The control is
        /// always repainted afterwards.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            try
            {
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        // The wall end is set only when no existing wall of the shape is selected,
                        // so releasing after picking a wall does not move it.
                        if (SelectedIndex == FloorPlannerConstants.ToolBarImageIndexes.SelectedIrregularShape)
                        {
                            IrregularShape shape = CurrentIrregularShape;
                            if (shape != null && shape.SelectedWall == null)
                                shape.AddCurrentWallLastPoint(new Point(e.X, e.Y));
                        }
                        else if (FloorPlanManager.DummyObject.Visible)
                        {
                            // Collects the objects inside the rectangle from the press point to
                            // the release point. If at least one was caught, copy/paste is reset
                            // and then enabled for the group.
                            FloorPlanManager.DummyObject.AddObjects(new Point(LastPoint.X, LastPoint.Y), new Point(e.X, e.Y));
                            if (FloorPlanManager.DummyObject.ChildObjects.Count > 0)
                            {
                                ParentControl.EnabledDisabledCopyPaste(null);
                                ParentControl.EnabledDisabledCopyPaste(FloorPlanManager.DummyObject);
                            }
                            else
                            {
                                // An empty rectangle is collapsed to zero size and hidden, so
                                // nothing stays on screen from the drag.
                                FloorPlanManager.DummyObject.ChangePosition(0, 0, 0, 0);
                                FloorPlanManager.DummyObject.Visible = false;
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                err.LogThis();
            }
            finally
            {
                Refresh();
            }
        }

        /// <summary>
        /// Every move, with or without a button pressed, first lets the manager drag the current
        /// object. Paste mode then takes over fully, and the copied objects follow the cursor.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point p = new Point(e.X, e.Y);
            FloorPlanManager.DragCurrentSelectedObject(p);

            if (FloorPlanManager.IsInPasteMode)
            {
                FloorPlanManager.DragCopiedObjects(p);
                Refresh();
                return;
            }
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // With the irregular-shape tool, left-dragging keeps moving the end of the current
                // wall and repaints on each move. Otherwise the selection rectangle is redrawn
                // from the press point to the cursor.
                if (SelectedIndex == FloorPlannerConstants.ToolBarImageIndexes.SelectedIrregularShape)
                {
                    IrregularShape shape = CurrentIrregularShape;
                    if (shape != null)
                    {
                        shape.AddCurrentWallLastPoint(p);
                        Refresh();
                    }
                }
                else if (FloorPlanManager.DummyObject.Visible)
                    FloorPlanManager.DummyObject.Show(new Point(LastPoint.X, LastPoint.Y), new Point(e.X, e.Y));
            }
        }

        /// <summary>
        /// Renders into the buffer if needed and copies the whole bitmap onto the screen at the
        /// origin. Exceptions are logged so a drawing error does not break the paint loop.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                Draw();
                e.Graphics.DrawImage(BM, 0, 0);
            }
            catch (Exception err)
            {
                err.LogThis();
            }
            finally
            {
                // IsChanged is cleared even after a failed draw, so the next paint shows the
                // buffer as it is unless something marks the plan changed again.
                IsChanged = false;
            }
        }

        /// <summary>
        /// Redraws the plan into the off-screen buffer only when IsChanged is set. Assigning GR to
        /// the manager makes sure the bitmap and Graphics exist before the manager draws.
        /// </summary>
        public void Draw()
        {
            try
            {
                if (IsChanged)
                {
                    FloorPlanManager.Graphics = GR;
                    FloorPlanManager.Draw();
                }
            }
            catch (Exception err)
            {
                err.LogThis();
            }
        }

        /// <summary>
        /// Detaches the tracing image: its image and parent are cleared and it is marked closed.
        /// The source object itself stays on the manager.
        /// </summary>
        public void TurnoffTracing()
        {
            if (FloorPlanManager.BackgroundImageSource != null)
            {
                FloorPlanManager.BackgroundImageSource.BackgroundImage = null;
                FloorPlanManager.BackgroundImageSource.Closed = true;
                FloorPlanManager.BackgroundImageSource.ParentControl = null;
            }
            Refresh();
        }

        /// <summary>
        /// Replaces any tracing image with a new source at the top-left corner at the current zoom,
        /// open and attached to the manager's parent control, then repaints. The previous source
        /// only has its image cleared.
        /// </summary>
        public void Draw(System.Drawing.Image image)
        {
            if (FloorPlanManager.BackgroundImageSource != null)
                FloorPlanManager.BackgroundImageSource.BackgroundImage = null;

            FloorPlanManager.BackgroundImageSource = new ImageSource(0f, 0f, ZoomFactor);
            FloorPlanManager.BackgroundImageSource.BackgroundImage = image;
            FloorPlanManager.BackgroundImageSource.Closed = false;
            FloorPlanManager.BackgroundImageSource.ParentControl = FloorPlanManager.ParentControl;

            Refresh();
        }

        /// <summary>
        /// Left empty, so the background is not erased before OnPaint. The bitmap copied in OnPaint
        /// covers the client area it spans.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// The batch event goes out first and can cancel everything. The whole list is then pushed
        /// to undo in one step, and each supported object is deleted with undo turned off so it is
        /// not recorded twice.
        /// </summary>
        public void DeleteFloorObjects(List<FloorObject> floorObjects, Boolean isDeleteFromDatebaseAlso, Boolean isCallEvent, bool addToUndoList)
        {
            try
            {
                if (isCallEvent)
                {
                    if (OnDeletingAll != null)
                    {
                        FloorPlannerEventArgs<List<FloorObject>> e = new FloorPlannerEventArgs<List<FloorObject>>(floorObjects);
                        OnDeletingAll(this, e);
                        if (e.Cancel)
                            return;
                    }
                }

                // Undo gets the full list, including objects of types the loop below skips.
                if (addToUndoList)
                    AddDeletedObjectIntoUndoList(floorObjects);


                //刪除
                for (int i = floorObjects.Count - 1; i >= 0; i--)
                {
                    // The list is walked from the end. If a deletion removes an item from the same
                    // list, as when RemoveAll passes the manager's own FloorObjects, the items not
                    // yet visited keep their indices. Each item has its own try, so one failure
                    // does not stop the rest.
                    try
                    {
                        FloorObject floorObject = floorObjects[i];

                        // Only equipment, lines, square brackets, partition walls, text and
                        // irregular shapes are deleted here; objects of other types are left in
                        // place.
                        switch (floorObject.ObjectType)
                        {
                            case FloorObjectType.Equipment:
                            case FloorObjectType.Line:
                            case FloorObjectType.SquareBracket:
                            case FloorObjectType.PartitionWall:
                            case FloorObjectType.Text:
                            case FloorObjectType.IrregularShape:
                                DeleteFloorObject(floorObject, isDeleteFromDatebaseAlso, isCallEvent, false);
                                break;
                        }
                    }
                    catch (Exception err)
                    {
                        err.LogThis();
                    }
                }
            }
            catch (Exception err)
            {
                err.LogThis();
            }
        }

        /// <summary>
        /// Raises OnDeleting when asked to. Unless a handler cancels, the object is optionally
        /// recorded for undo and then removed by the manager, from the database too when requested.
        /// </summary>
        public void DeleteFloorObject(FloorObject obj, Boolean isDeleteFromDatebaseAlso, Boolean isCallEvent, bool addToUndoList)
        {
            try
            {
                FloorPlannerEventArgs<FloorObject> e = new FloorPlannerEventArgs<FloorObject>(obj);

                if (isCallEvent)
                {
                    if (OnDeleting != null)
                        OnDeleting(this, e);
                }

                if (!e.Cancel)
                {
                    if (addToUndoList)
                        AddDeletedObjectIntoUndoList(obj);

                    FloorPlanManager.Remove(obj, isDeleteFromDatebaseAlso);
                }
            }
            catch (Exception err)
            {
                err.LogThis();
            }
            finally
            {
                // Runs even when the delete was cancelled or failed, so selection and the property
                // grid are always cleared.
                FloorPlanManager.SelectedObject = null;
                ShowObjectProperty(null);
            }
        }

        /// <summary>
        /// Lets a single delete go through the batch check: the object is wrapped in a one-item
        /// list for OnDeletingAll, and a cancel there stops everything before the per-object path
        /// runs.
        /// </summary>
        public void DeleteFloorObject(FloorObject obj, Boolean isDeleteFromDatebaseAlso, Boolean isCallEvent, bool addToUndoList, bool callDeleteAll)
        {
            if (callDeleteAll)
            {
                if (OnDeletingAll != null)
                {
                    List<FloorObject> floorObjects = new List<FloorObject>();
                    floorObjects.Add(obj);

                    FloorPlannerEventArgs<List<FloorObject>> e = new FloorPlannerEventArgs<List<FloorObject>>(floorObjects);
                    OnDeletingAll(this, e);
                    if (e.Cancel)
                        return;
                }
            }

            DeleteFloorObject(obj, isDeleteFromDatebaseAlso, isCallEvent, addToUndoList);
        }

        /// <summary>
        /// Deletes the supported objects of the current plan from the database as well, with undo
        /// recorded; isCallEvent decides whether subscribers can veto.
        /// </summary>
        public void RemoveAll(Boolean isCallEvent)
        {
            try
            {
                DeleteFloorObjects(FloorObjects, true, isCallEvent, true);
            }
            catch (Exception err)
            {
                err.LogThis();
            }
        }

        /// <summary>
        /// Moves the move handle, the four resize handles, the edit button and the edit panel to
        /// the top-left corner. Reading each handle property creates that handle if it does not
        /// exist yet.
        /// </summary>
        internal void ResetDragControlPosition()
        {
            try
            {
                DragControl.Left = 0;
                DragControl.Top = 0;

                ResizeLeft.Left = 0;
                ResizeLeft.Top = 0;

                ResizeRight.Left = 0;
                ResizeRight.Top = 0;

                ResizeTop.Left = 0;
                ResizeTop.Top = 0;

                ResizeBottom.Left = 0;
                ResizeBottom.Top = 0;

                pbEdit.Left = 0;
                pbEdit.Top = 0;
                pnlEdit.Left = 0;
                pnlEdit.Top = 0;
            }
            catch (Exception err)
            {
                err.LogThis();
            }
        }



        #endregion
    }
}
