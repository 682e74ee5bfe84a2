/*
 * Holds every object of one floor in a master list plus one typed list per kind, and keeps the two
 * in step: each loader and each remover touches both. Loading runs through Create, reads one table
 * per top-level kind, then runs a child-table pass for each room, stairway or drying chamber that
 * files doors, windows, walls and equipment into their lists. Drawing needs Bitmap and Graphics
 * set first, either by the host or by CreateBitmap, which also fits the zoom to the content.
 * Selection, the clipboard held in FloorPlannerCommonUtil and paste mode all meet in Draw, which
 * paints this shared state in a fixed layer order. Deleting only clears Active flags in the
 * database, and ActivateFloorObject can set them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenveTo.FloorPlanner.DataUtil;
using ZenveTo.RuleEngine.RecommendationRule;
using System.Drawing;
using ZenveTo.DataLayer;
using ZenveTo.MoistureMapping.Utils;
using ZenveTo.FloorPlanner.DataUtil.Data;
using System.Data;

namespace ZenveTo.FloorPlanner.ObjectClasses
{  
    /// <summary>
    /// Owns the in-memory state of one floor; ConnectionString (or DBFactory), ParentControl and
    /// CurrentFloorId must be set before Create, because the loaders read all three and swallow the
    /// errors that follow when one is missing.
    /// </summary>
    public class FloorPlannerManager:IDisposable
    {
        /// <summary>
        /// Fallback canvas size in pixels for CreateBitmap(string); the smaller side, 700, is the
        /// one the zoom fit uses.
        /// </summary>
        const float CON_DEFAULT_WIDTH = 700f;
        const float CON_DEFAULT_HEIGHT = 800f;

        /// <summary>
        /// Starts at 100; every object created here receives the current value, and the setter
        /// pushes later changes to all loaded and copied objects.
        /// </summary>
        float _zoomFactor = 100f;

        /// <summary>
        /// Master list of every loaded object; the typed lists below hold the same instances again,
        /// so disposal goes through this list once.
        /// </summary>
        List<FloorObject> _floorObjects;
        List<RemoveWall> _missingWalls;
        List<BFLine> _lines;
        List<IrregularShape> _irregularShapes;
        List<BFText> _texts;
        List<Door> _doors;
        List<Stairway> _stairways;
        List<ImageSource> _images;
        List<DryingChamber> _dryingChambers;
        

        /// <summary>
        /// Background Image of the Drawing
        /// </summary>
        public Image BackgroundImage { get; set; }        

        /// <summary>
        /// Temp Object created while drawing.
        /// </summary>
        Dummy _dummyObject;
        /// <summary>
        /// Created on first read with the zoom and parent control current at that moment;
        /// DisposeLists nulls the field so the next read builds a fresh one, and assigning null
        /// only defers creation to the next read.
        /// </summary>
        public Dummy DummyObject
        {
            get
            {                
                if (_dummyObject == null)
                {
                    _dummyObject = new Dummy(ZoomFactor);
                    _dummyObject.ParentControl = this.ParentControl;
                }
                return _dummyObject;
            }
            set { _dummyObject = value; }
        }

        MoistureMappingManager _moistureMappingManager;
        /// <summary>
        /// Manages the Creation og Moisture Points
        /// </summary>
        public MoistureMappingManager MoistureMappingManager
        {
            get
            {
                // Built on first use; RecreateMoistureArea points it at a room each time before
                // rebuilding.
                if (_moistureMappingManager == null)
                {
                    _moistureMappingManager = new MoistureMappingManager();
                }
                return _moistureMappingManager;
            }
            set
            {
                _moistureMappingManager = value;
            }
        }
        
        /// <summary>
        /// Every list property creates an empty list on first read, so callers never see null, and
        /// DisposeLists nulls the backing fields to get fresh lists on the next read.
        /// </summary>
        public List<Stairway> Stairways
        {
            get
            {
                if (_stairways == null) _stairways = new List<Stairway>();
                return _stairways;
            }
            // Assigning a new list here does not update FloorObjects, so the master list and this
            // one can then hold different objects.
            set
            {
                _stairways = value;
            }
        }

        public List<Door> Doors
        {
            get
            {
                if (_doors == null)
                    _doors = new List<Door>();
                return _doors;
            }
            set
            {
                _doors = value;
            }
        }

        public List<BFLine> Lines
        {
            get
            {
                if (_lines == null)
                    _lines = new List<BFLine>();
                return _lines;
            }
            set
            {
                _lines = value;
            }
        }

        public List<IrregularShape> IrregularShapes
        {
            get
            {
                if (_irregularShapes == null)
                    _irregularShapes = new List<IrregularShape>();
                return _irregularShapes;
            }
            set
            {
                _irregularShapes = value;
            }
        }

        public List<BFText> Texts
        {
            get
            {
                if (_texts == null)
                    _texts = new List<BFText>();
                return _texts;
            }
            set
            {
                _texts = value;
            }
        }

        public List<ImageSource> Images
        {
            get
            {
                if (_images == null)
                    _images = new List<ImageSource>();
                return _images;
            }
            set
            {
                _images = value;
            }
        }

        /// <summary>
        /// Has no setter; the loaders add to it and the Remove methods take objects out of it.
        /// </summary>
        public List<FloorObject> FloorObjects
        {
            get
            {
                if (_floorObjects == null)
                    _floorObjects = new List<FloorObject>();
                return _floorObjects;
            }
        }
        
        /// <summary>
        /// partition wall Obejct List
        /// </summary>
        public List<PartitionWall> _partitionWalls;

        public List<PartitionWall> PartitionWalls
        {
            get
            {
                if (_partitionWalls == null)
                    _partitionWalls = new List<PartitionWall>();
                return _partitionWalls;
            }
        }
        
        public List<RemoveWall> MissingWalls
        {
            get
            {
                if (_missingWalls == null)
                    _missingWalls = new List<RemoveWall>();
                return _missingWalls;
            }
        }

        FloorObject _selectedObject;
        /// <summary>
        /// Setting a different object clears the Selected flag of the previous one, while setting
        /// the same object again keeps its flag. The new object's own flag is not set here, which
        /// is why SelectObject, SelectLine and SelectText set it themselves.
        /// </summary>
        public FloorObject SelectedObject
        {
            get
            {
                return _selectedObject;
            }
            set
            {
                try
                {
                    if (_selectedObject != null && _selectedObject != value)
                        _selectedObject.Selected = false;
                }
                catch
                {

                }
                _selectedObject = value;
            }
        }

        List<Equipment> _equipments;
        /// <summary>
        /// Filled through AddEquipment during loading, which also hooks each item's AssetUpdate
        /// event.
        /// </summary>
        public List<Equipment> Equipments
        {
            get
            {
                if (_equipments == null)
                    _equipments = new List<Equipment>();
                return _equipments;
            }
        }

        public List<DryingChamber> DryingChambers
        {
            get
            {
                if (_dryingChambers == null) _dryingChambers = new List<DryingChamber>();
                return _dryingChambers;
            }
        }

        public DataTable OrphanAreas { get; set; }

        IParentControl _parentControl;
        /// <summary>
        /// Handed to every object created here; repaints, cursor changes and selection notices all
        /// go through it.
        /// </summary>
        public IParentControl ParentControl
        {
            get { return _parentControl; }
            set { _parentControl = value; }
        }

        Bitmap _bitmap;
        /// <summary>
        /// Target image for Draw; replacing it does not dispose the old one, so CreateBitmap calls
        /// DisposeBitmap first.
        /// </summary>
        public Bitmap Bitmap
        {
            get { return _bitmap; }
            set 
            {
                _bitmap = value;
            }
        }

        Graphics _graphics;
        /// <summary>
        /// Must draw onto Bitmap, because Draw sizes the floor from Bitmap.Width and Bitmap.Height
        /// but paints through this object.
        /// </summary>
        public Graphics Graphics
        {
            get{return _graphics;}
            set { _graphics = value; }
        }
        
        /// <summary>
        /// Zoom Factor property
        /// </summary>
        public float ZoomFactor
        {
            get
            {
                return _zoomFactor;                
            }
            set
            {
                // Stores the value first, then pushes it to each loaded object and recomputes its
                // selection handles; a failure on one object is caught per item so the rest still
                // get the new zoom.
                _zoomFactor = value;
                try
                {                    
                    foreach (FloorObject floorObject in FloorObjects)
                    {
                        try
                        {
                            floorObject.ZoomFactor = value;
                            floorObject.SetSelectedProperties();
                        }
                        catch
                        {

                        }
                    }

                    // Clipboard copies get the same zoom, so pasting after a zoom change places
                    // them at the scale of the floor.
                    foreach (FloorObject floorObject in FloorPlannerCommonUtil.CopiedObjects)
                    {
                        try
                        {
                            floorObject.ZoomFactor = value;
                            floorObject.SetSelectedProperties();
                        }
                        catch
                        {

                        }
                    }
                }
                catch
                {

                }
            }
        }

        string _connectionString;
        public string ConnectionString
        {
            get
            {
                // Null is normalised to an empty string, and an empty string keeps DBFactory from
                // being built.
                if (String.IsNullOrEmpty(_connectionString)) _connectionString = "";
                return _connectionString;
            }
            set
            {
                _connectionString = value;
            }
        }

        GenericDataFactory _dbFactory;
        public GenericDataFactory DBFactory
        {
            get
            {
                // Built once, on the first read after a non-empty connection string is set; until
                // then this returns null and every table load fails inside its catch. Changing
                // ConnectionString later does not rebuild an existing factory.
                if ((_dbFactory == null) && (!String.IsNullOrEmpty(this.ConnectionString)))
                    _dbFactory = new GenericDataFactory(this.ConnectionString);
                return _dbFactory;
            }
            set
            {
                _dbFactory = value;
            }
        }

        string _currentFloorId;
        public string CurrentFloorId
        {
            get { return _currentFloorId; }
            set { _currentFloorId = value; }
        }
        


        DrawingManager _drawingUtil;
        public DrawingManager DrawingUtils
        {
            get
            {
                if (_drawingUtil == null) _drawingUtil = new DrawingManager();
                return _drawingUtil;
            }
        }

        FloorPlannerDataUtil _dataUtil;
        public FloorPlannerDataUtil DataUtil
        {
            get
            {
                // Takes the DBFactory value at first creation only; if DataUtil is read before the
                // connection string is set, it keeps a null factory even after DBFactory becomes
                // available.
                if (_dataUtil == null)
                {
                    _dataUtil = new FloorPlannerDataUtil();
                    _dataUtil.DBFactory = this.DBFactory;
                }
                return _dataUtil;
            }
        }

        bool _isInPasteMode;
        public bool IsInPasteMode
        {
            get
            {
                return _isInPasteMode;
            }
            set
            {
                // The flag is stored before the cursor change, so with no ParentControl the mode
                // still switches and only the cursor update fails silently. Entering paste mode
                // also clears the selection.
                _isInPasteMode = value;
                try
                {
                    if (value)
                    {
                        this.SelectedObject = null;
                        ParentControl.Cursor = System.Windows.Forms.Cursors.Hand;
                    }
                    else
                        ParentControl.Cursor = System.Windows.Forms.Cursors.Default;
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Disposes the Graphics first because it draws onto the bitmap, then the bitmap, and nulls
        /// both; Draw then fails inside its catch until new ones are assigned.
        /// </summary>
        public void DisposeBitmap()
        {
            try
            {
                DisposeGraphics();
                if (Bitmap != null)
                {
                    Bitmap.Dispose();
                    Bitmap = null;
                }
                
            }
            catch
            {

            }
        }

        public void DisposeGraphics()
        {
            try
            {
                if (Graphics != null)
                {
                    Graphics.Dispose();
                    Graphics = null;
                }
            }
            catch
            {

            }
        }

        Color _floorColor = Color.White;
        /// <summary>
        /// Background colour handed to DrawFloor; defaults to white.
        /// </summary>
        public Color FloorColor
        {
            get
            {
                return _floorColor;
            }
            set
            {
                _floorColor = value;
            }
        }

        /// <summary>
        /// Current Irregular Shape object
        /// </summary>
        public IrregularShape CurrentIrregularShape { get; set; }

        /// <summary>
        /// Resizes an Image By width and Height PERCENTAGE
        /// </summary>
        /// <param name="img"></param>
        /// <param name="widthPerc"></param>
        /// <param name="heightperc"></param>
        public void ResizeImage(Image img, int widthPerc, int heightperc)
        {
            int sourceWidth = img.Width;
            int sourceHeight = img.Height;

            // Integer arithmetic, so the product is taken before dividing: a 333-pixel width at 50
            // gives 16650 / 100 = 166, dropping the half pixel.
            int destWidth = sourceWidth * widthPerc / 100;
            int destHeight = sourceHeight * heightperc / 100;
            // The image passed in is disposed here, so callers must not use it after this call; it
            // is disposed first so that the file at ImagePath is free to be rewritten.
            img.Dispose();
            ResizeImage(ImagePath, destWidth, destHeight);
        }

        /// <summary>
        /// Resizes an image Based on its width and Height
        /// </summary>
        /// <param name="imgPath"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        private void ResizeImage(string imgPath, int width, int height)
        {            
            System.Drawing.Imaging.ImageFormat imgFormat = System.Drawing.Imaging.ImageFormat.Jpeg;
            Image newImg = Image.FromFile(imgPath);
            Bitmap imgOutput = null;
            try
            {
                // The height argument is replaced by one that keeps the source aspect ratio: an 800 by
                // 600 image at width 400 gives 800 / 400.0 = 2, then 600 / 2 = 300.
                height = (int)(newImg.Height / (newImg.Width / (double)width)); 
                
                imgOutput = new Bitmap(width, height);

                using (Graphics g = Graphics.FromImage(imgOutput))
                    g.DrawImage(newImg, 0, 0, width, height);
                // The source is disposed before saving because Image.FromFile keeps the file open, and
                // Save writes back to that same path as JPEG.
                newImg.Dispose();
                imgOutput.Save(imgPath, imgFormat);
            }
            finally
            {
                newImg.Dispose();
                if (imgOutput != null)
                    imgOutput.Dispose();
            }
        }

        public string ImagePath { get; set; }
        
        /// <summary>
        /// Draws the current Floor Objects in Graphics
        /// </summary>
        public void Draw()
        {
            try
            {
                // Layer order matters: the floor and background image first, then room and stair
                // bodies, then their walls filled over them, then openings, partition walls and
                // equipment on top of the walls, then images, lines and texts above all of those.
                DrawingUtils.DrawFloor(Bitmap.Width, Bitmap.Height, ZoomFactor, Graphics, FloorColor);

                if (BackgroundImageSource != null)
                    BackgroundImageSource.Draw(Graphics);

                DrawingUtils.DrawObjects(IrregularShapes, Graphics);
                DrawingUtils.DrawObjects(Stairways, Graphics);
                DrawingUtils.FillObjectWalls(IrregularShapes, Graphics);
                DrawingUtils.FillObjectWalls(Stairways, Graphics);
                if (ShowDryingChambers)
                    DrawDryingChambers();

                DrawingUtils.DrawObjects(Doors, Graphics);
                DrawingUtils.DrawObjects(MissingWalls, Graphics);
                DrawingUtils.DrawObjects(PartitionWalls, Graphics);
                DrawingUtils.DrawObjects(Equipments, Graphics);

                DrawingUtils.DrawObjects(Images, Graphics);
                DrawingUtils.DrawObjects(Lines, Graphics);
                DrawingUtils.DrawObjects(Texts, Graphics);

                // In-progress objects come after the stored floor, so the template being placed,
                // the room outline being drawn and the dummy group stay visible above it.
                DrawCurrentSelectedObject(Graphics);
                DrawCurrentIrregularShape(Graphics);
                DrawDummyObject();

                // Clipboard copies are painted only in paste mode, at the positions
                // DragCopiedObjects gives them.
                if (this.IsInPasteMode)
                {
                    DrawingUtils.DrawCopiedObjects(Graphics);
                }
            }
            catch
            {

            }
            finally
            {
                // Runs in finally, so the selected object's wall fill and measurements are drawn
                // last even when an earlier layer throws.
                DrawSelectedObjectWidths();
            }
        }

        private void DrawCurrentIrregularShape(Graphics gr)
        {
            try
            {
                // The room outline still being drawn is kept apart from IrregularShapes until it
                // is finished, so it is painted separately here.
                if (this.CurrentIrregularShape != null)
                    CurrentIrregularShape.Draw(gr);
            }
            catch
            {

            }
        }

        private void DrawSelectedObjectWidths()
        {
            if (SelectedObject != null)
            {
                // The selected object's walls are filled again and its widths drawn after every
                // other layer, which keeps it visible over objects that overlap it.
                DrawingUtils.FillObjectWall(SelectedObject, this.Graphics);
                DrawingUtils.DrawObjectWidths(SelectedObject, Graphics);
            }
        }

        private void DrawDummyObject()
        {
            // The DummyObject getter creates the dummy on demand, so the null test always passes
            // and only Visible decides whether it is drawn.
            if ( DummyObject != null && DummyObject.Visible)
                DrawingUtils.DrawObject(DummyObject, Graphics);
        }

        private void DrawWidths(bool drawBothWallWidths)
        {
            try
            {
                // Only rooms, stairways, doors and removed walls get measurements; the flag is
                // passed through unchanged, and CreateBitmap passes false.
                DrawingUtils.DrawObjectWidths(IrregularShapes, Graphics, drawBothWallWidths);
                DrawingUtils.DrawObjectWidths(Stairways, Graphics, drawBothWallWidths);

                DrawingUtils.DrawObjectWidths(Doors, Graphics, drawBothWallWidths);
                DrawingUtils.DrawObjectWidths(MissingWalls, Graphics, drawBothWallWidths);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Creates and Loads the Floor objects from database for the given floorId
        /// </summary>
        /// <param name="floorId"></param>
        public void Create(string floorId)
        {
            try
            {
                // The id is stored before loading because every table query reads CurrentFloorId
                // rather than a parameter.
                this.CurrentFloorId = floorId;
                Create();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Creates and Loads the Floor objects from database
        /// </summary>
        public void Create()
        {
            try
            {
                // Leaving paste mode clears the selection and resets the cursor, then ClearData
                // drops every old object before the new floor loads.
                this.IsInPasteMode = false;
                ClearData();
                // Rooms load first and each pulls its own children; stairs follow, then lines,
                // texts and images, and drying chambers come last with their children. A table
                // that fails is skipped and the ones after it still load.
                CreateShapes();

                CreateStairs();

                CreateLines();
                
                CreateTexts();

                CreateImages();

                this.CreateDryingChambers();

                // One repaint once everything is loaded; without a ParentControl this throws into
                // the catch after the data is already in place.
                ParentControl.Refresh();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Clears the floorPlannerManager Data
        /// </summary>
        public void ClearData()
        {
            try
            {
                // Same as DisposeLists, with any exception swallowed so a reload can always go
                // ahead.
                this.DisposeLists();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Clears all the lists present in FloorPlannerManager class
        /// </summary>
        public void DisposeLists()
        {
            try
            {
                try
                {
                    // The selection is dropped first so the previous object's Selected flag is
                    // cleared while that object still exists.
                    SelectedObject = null;
                    if (_partitionWalls != null) PartitionWalls.Clear();
                    if (_missingWalls != null) MissingWalls.Clear();
                    if (_lines != null) Lines.Clear();
                    if (_irregularShapes != null) IrregularShapes.Clear();
                    if (_dryingChambers != null) DryingChambers.Clear();
                    if (_texts != null) Texts.Clear();
                    if (_doors != null) Doors.Clear();
                    if (_stairways != null) Stairways.Clear();
                    if (_images != null) Images.Clear();
                    if (_equipments != null) Equipments.Clear();
                    // Tested on the field rather than the property, because reading DummyObject
                    // would create a new dummy just to dispose it.
                    if (_dummyObject != null)
                        DummyObject.Dispose();

                    try
                    {
                        // Each object is disposed once through the master list, from the end
                        // backwards, and its slot nulled even if Dispose throws; the typed lists
                        // held the same instances and were cleared above without disposing.
                        for (int counter = FloorObjects.Count - 1; counter >= 0; counter--)
                        {
                            try
                            {
                                FloorObjects[counter].Dispose();
                            }
                            catch
                            {

                            }
                            finally
                            {
                                FloorObjects[counter] = null;
                            }
                        }
                    }
                    catch
                    {

                    }
                    finally
                    {
                        FloorObjects.Clear();
                    }
                }
                catch
                {

                }
            }
            finally
            {
                // All backing fields are nulled in finally, whatever failed above, so every list
                // property returns a fresh empty list on its next read and the old lists are not
                // reused.
                _partitionWalls = null;
                _missingWalls = null;
                _lines = null;
                _irregularShapes = null;
                _dryingChambers = null;
                CurrentDryingChamber = null;
                _texts = null;
                _doors = null;
                _stairways = null;
                _images = null;
                _dummyObject = null;
                _floorObjects = null;
                _equipments = null;
                BackgroundImageSource = null;
            }
        }
        
        /// <summary>
        /// Selects and Sets the floor Object as SelectedObject
        /// </summary>
        /// <param name="objectId"></param>
        public void SelectObject(string objectId)
        {
            // Matches ids without regard to case by upper-casing both sides, stops at the first
            // hit, marks it selected, makes it the selection and tells the host. A null objectId
            // throws out of this method, and no match leaves the selection unchanged.
            foreach (var fObject in FloorObjects)
            {
                if (fObject.UniqueId.ToUpper().Equals(objectId.ToUpper()))
                {
                    fObject.Selected = true;
                    this.SelectedObject = fObject;
                    OnSelected(fObject);
                    break;
                }
            }
        }

        /// <summary>
        /// Gets the Parent Wall Index
        /// </summary>
        /// <param name="parentWallIndex"></param>
        /// <param name="wallSide"></param>
        /// <returns></returns>
        private int GetParentWallIndex(int parentWallIndex, string wallSide)
        {
            // A non-negative stored index wins; otherwise the side name is parsed without regard
            // to case into WallSide and mapped through FloorObject.GetParentWallIndex. An empty
            // name, or one that does not parse, yields 0.
            int index = 0;
            try
            {
                if (parentWallIndex < 0)
                {
                    if (!string.IsNullOrEmpty(wallSide))
                    {
                        WallSide wallside = (WallSide)Enum.Parse(typeof(WallSide), wallSide, true);
                        index = FloorObject.GetParentWallIndex(wallside);
                    }
                }
                else
                    index = parentWallIndex;
            }
            catch
            {

            }
            return index;
        }

        ///// <summary>
        ///// Create Floor Objects
        ///// </summary>
        private void CreateShapes()
        {
            try
            {                
                // One row per room of the current floor.
                ShapeTable table = new ShapeTable(CurrentFloorId, DBFactory);

                foreach (ShapeRow row in table)
                {
                    try
                    {
                        // Each room is built, then its doors, windows, walls and equipment are
                        // loaded, then SetChildObjects with false reports it to the host and
                        // places children that have no position yet; a failing row is skipped.
                        FloorObject shape = CreateShape(row);                        
                        CreateChildObject(shape);                        
                        SetChildObjects(shape, false);
                    }
                    catch
                    {

                    }
                }
            }
            catch
            {

            }
        }

        public void SetChildObjects(FloorObject selectedFloorObject,bool createChild)
        {
            // With createChild true the child tables are read only when the object has no children
            // yet, which keeps doors and equipment from being added twice; with false they are
            // assumed loaded. Either way the host is notified and unplaced children get default
            // positions.
            if (createChild && selectedFloorObject.ChildObjects.Count.Equals(0))
                CreateChildObject(selectedFloorObject);
            OnSelected(selectedFloorObject);
            ResetFloorEquipments(selectedFloorObject);
        }

        public void RecreateMoistureArea(IrregularShape shape)
        {
            // The shared moisture manager is pointed at this room's floor, object and factory
            // before rebuilding, replacing whatever it pointed at before.
            MoistureMappingManager.CurrentFloorId = shape.FloorId;
            MoistureMappingManager.CurrentObject = shape;
            MoistureMappingManager.DBFactory = shape.DBFactory;
            MoistureMappingManager.RecreateMoistureAreas();
        }

        private void ResetFloorEquipments(FloorObject selectedFloorObject)
        {
            // Children with a left or top at or below zero have no placement yet and are put near
            // the parent's centre. The margin grows by 6 after every child, placed or not, so
            // successive ones step up and left: with centre (200, 150) the first gets (175, 125)
            // and the next (169, 119).
            int left = 0;
            int top = 0;
            int margin = 25;

            PointF centerPoint = selectedFloorObject.CenterPoint;

            foreach (FloorObject floorObject in selectedFloorObject.ChildObjects)
            {
                switch (floorObject.ObjectType)
                {                       
                    case FloorObjectType.Equipment:
                        if (floorObject.Left <= 0 || floorObject.Top <= 0)
                        {
                            left = Convert.ToInt32(centerPoint.X) - margin;
                            top = Convert.ToInt32(centerPoint.Y) - margin;

                            // When the spot falls outside the room, the margin goes back to 25 and
                            // the centre moves 15 to the right; left and top are already computed,
                            // so this shifts only the children that follow.
                            if (!selectedFloorObject.IsPointInsideTheArea(new PointF(left, top)))
                            {
                                margin = 25;
                                centerPoint.X += 15f;
                            }

                            floorObject.Left = left;
                            floorObject.Top = top;
                            // The equipment gets a 12 by 12 outline at its new corner and is saved
                            // at once with Save(true).
                            floorObject.CreateWalls(left, top, 12f, 12f);
                            floorObject.Save(true);
                        }
                        break;

                    case FloorObjectType.PartitionWall:
                        PartitionWall partitionwall = floorObject as PartitionWall;
                        if (partitionwall.Left <= 0 || partitionwall.Top <= 0)
                        {
                            left = Convert.ToInt32(centerPoint.X) - margin;
                            top = Convert.ToInt32(centerPoint.Y) - margin;

                            if (!selectedFloorObject.IsPointInsideTheArea(new PointF(left, top)))
                            {
                                margin = 25;
                                centerPoint.X += 15f;
                            }
                            float startx = left;
                            float starty = top;
                            // The wall length is the dimension's Pixel value after adding 2 to its
                            // Feet, laid horizontally from the chosen corner; its area height is
                            // set to 8 before it is saved with Save(false).
                            FloorObjectDimension dimension = new FloorObjectDimension(floorObject.ZoomFactor);
                            dimension.Feet = dimension.Feet + 2;

                            partitionwall.CreateWalls(startx, starty, startx + dimension.Pixel, starty, true);
                            partitionwall.Dimensions.AreaHeight.Dimension = 8f;
                            floorObject.Save(false);
                        }
                        break;
                }

                margin += 6;
            }

            // One repaint after all children are placed.
            this.ParentControl.Refresh();
        }

        /// <summary>
        /// Calls the OnObjectSelction
        /// </summary>
        /// <param name="floorobject"></param>
        private void OnSelected(FloorObject floorobject)
        {
            try
            {
                // The host is reached only when ParentControl implements IFloorPlannerControl;
                // otherwise the cast gives null, the call throws and the catch drops the notice.
                IFloorPlannerControl control = (this.ParentControl as IFloorPlannerControl);
                control.OnSelected(floorobject);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Create a Irregular Shape object for the given Shape
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private FloorObject CreateShape(ShapeRow row)
        {
            // A room is added to both IrregularShapes and FloorObjects and given this manager's
            // factory and control; a null from DataUtil is returned as is and adds nothing.
            IrregularShape shape = this.DataUtil.CreateShape(row, this.ZoomFactor);

            if (shape != null)
            {
                this.IrregularShapes.Add(shape);
                this.FloorObjects.Add(shape);
                shape.DBFactory = DBFactory;
                shape.ParentControl = this.ParentControl;
            }
            return shape;
        }

        private void CreateDryingChambers()
        {
            try
            {
                // Chambers load their children like rooms but skip SetChildObjects, so they are
                // not reported to the host and children without a position stay where they are.
                DryingChamberTable table = new DryingChamberTable(CurrentFloorId, DBFactory);

                foreach (DryingChamberRow row in table)
                {
                    try
                    {
                        FloorObject chamber = CreateDryingChamber(row);
                        CreateChildObject(chamber);
                    }
                    catch
                    {

                    }
                }
            }
            catch
            {

            }
        }

        private FloorObject CreateDryingChamber(DryingChamberRow row)
        {
            DryingChamber chamber = this.DataUtil.CreateDryingChamber(row, this.ZoomFactor);

            if (chamber != null)
            {
                this.DryingChambers.Add(chamber);
                this.FloorObjects.Add(chamber);
                chamber.ParentControl = this.ParentControl;
            }
            return chamber;
        }

        /// <summary>
        /// Creates the stairways
        /// </summary>
        private void CreateStairs()
        {
            try
            {
                StairTable table = new StairTable(CurrentFloorId, DBFactory);

                foreach (StairRow row in table)
                    CreateStairWay(row);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Create Stairway Object
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private FloorObject CreateStairWay(StairRow row)
        {
            // Stairways load their children right away and report themselves to the host as each
            // one is created.
            Stairway stairway = this.DataUtil.CreateStairWay(row, ZoomFactor);

            if (stairway != null)
            {
                this.Stairways.Add(stairway);
                this.FloorObjects.Add(stairway);
                stairway.DBFactory = DBFactory;
                stairway.ParentControl = this.ParentControl;
                CreateChildObject(stairway);
                OnSelected(stairway);
            }
            return stairway;
        }

        /// <summary>
        /// Creates the lines
        /// </summary>
        private void CreateLines()
        {
            try
            {
                LineTable table = new LineTable(CurrentFloorId, DBFactory);

                foreach (LineRow row in table)
                    CreateLine(row);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Create Line Object
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private FloorObject CreateLine(LineRow row)
        {
            // Lines, texts and images have no child tables; each is filed in its typed list and
            // the master list.
            BFLine line = this.DataUtil.CreateLine(row, ZoomFactor);

            if (line != null)
            {
                this.Lines.Add(line);
                this.FloorObjects.Add(line);
                line.ParentControl = this.ParentControl;
            }
            return line;
        }

        /// <summary>
        /// Creates the texts
        /// </summary>
        private void CreateTexts()
        {

            try
            {
                TextsTable table = new TextsTable(CurrentFloorId, DBFactory);

                foreach (TextRow row in table)
                    CreateText(row);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Create Text Object
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private FloorObject CreateText(TextRow row)
        {
            BFText text = this.DataUtil.CreateText(row, ZoomFactor);

            if (text != null)
            {
                this.Texts.Add(text);
                this.FloorObjects.Add(text);
                text.ParentControl = this.ParentControl;
            }
            return text;
        }

        /// <summary>
        /// Creates the images
        /// </summary>
        private void CreateImages()
        {            
            try
            {
                ImageTable table = new ImageTable(CurrentFloorId, DBFactory);

                foreach (ImageRow row in table)
                    CreateImage(row);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Create Image Object
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private FloorObject CreateImage(ImageRow row)
        {
            ImageSource image = this.DataUtil.CreateImage(row, ZoomFactor);

            if (image != null)
            {
                this.Images.Add(image);
                this.FloorObjects.Add(image);
                image.ParentControl = this.ParentControl;
            }
            return image;
        }

        /// <summary>
        /// Walks a door table for one parent; nothing happens when the parent is null.
        /// </summary>
        private void CreateDoors(FloorObject parentObject, DoorTable doors)
        {
            try
            {
                if (parentObject != null)
                {
                    foreach (DoorRow door in doors)
                        CreateDoor(parentObject, door);
                }
            }
            catch
            {

            }
        }

        private FloorObject CreateDoor(FloorObject parentObject, DoorRow row)
        {
            // Files the door in Doors and FloorObjects; CreateMissingWall does the same with
            // MissingWalls.
            Door doorObject = this.DataUtil.CreateDoor(parentObject, row, ZoomFactor);
            if (doorObject != null)
            {
                this.Doors.Add(doorObject);
                this.FloorObjects.Add(doorObject);
                doorObject.ParentControl = this.ParentControl;
            }
            return doorObject;
        }


        /// <summary>
        /// Walks a removed-wall table for one parent; a null parent skips the whole table.
        /// </summary>
        private void CreateMissingWalls(FloorObject parentObject, MissingWallTable missingWalls)
        {
            try
            {
                if (parentObject != null)
                {
                    foreach (MissingWallRow mWall in missingWalls)
                        CreateMissingWall(parentObject, mWall);
                }
            }
            catch
            {

            }
        }

        private FloorObject CreateMissingWall(FloorObject parentObject, MissingWallRow row)
        {
            RemoveWall mwall = this.DataUtil.CreateMissingWall(parentObject, row, ZoomFactor);

            if (mwall != null)
            {
                this.MissingWalls.Add(mwall);
                this.FloorObjects.Add(mwall);
                mwall.ParentControl = this.ParentControl;
            }
            return mwall;
        }


        /// <summary>
        /// Create Child Objects for the Floor Object 
        /// and adds it to the passed floor object
        /// </summary>
        /// <param name="parentObject"></param>
        public void CreateChildObject(FloorObject parentObject)
        {
            if (parentObject != null)
            {
                try
                {
                    // Each child table is filtered by the parent's floor and unique id, and the
                    // five kinds are read in a fixed order: doors, windows, removed walls,
                    // partition walls, equipment. One failing table stops the tables after it,
                    // because a single catch covers all five.
                    string floorId = parentObject.FloorId;
                    string parentObjectId = parentObject.UniqueId;

                    //Door
                    DoorTable door = new DoorTable(floorId, parentObjectId, DBFactory);
                    CreateChildObject(parentObject, door);

                    //Window
                    WindowTable window = new WindowTable(floorId, parentObjectId, DBFactory);
                    CreateChildObject(parentObject, window);

                    //Removed Wall
                    MissingWallTable removedWall = new MissingWallTable(floorId, parentObjectId, DBFactory);
                    CreateChildObject(parentObject, removedWall);

                    PartitionWallTable partitionWalls = new PartitionWallTable(floorId, parentObjectId, DBFactory);
                    CreateChildObject(parentObject, partitionWalls);

                    //Equipments
                    EquipmentTable equipments = new EquipmentTable(floorId, parentObjectId, DBFactory);
                    CreateChildObject(parentObject, equipments);
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Create Child Objects for the Floor Object 
        /// and adds it to the passed floor object
        /// </summary>
        /// <param name="parentObject"></param>
        private void CreateChildObject<T>(FloorObject parentObject, FloorObjectTable<T> table) where T : FloorObjectDataRow, new()
        {
            // Every row becomes an object through DataUtil, joins FloorObjects and is filed by its
            // type; windows share the Doors list, and equipment goes through AddEquipment so its
            // AssetUpdate event is forwarded. Other types only join the master list, and a failing
            // row ends the loop for the rest of this table.
            try
            {            
                foreach (T row in table)
                {
                    FloorObject floorobject = DataUtil.CreateChildObject(parentObject, row, ZoomFactor);
                    if (floorobject != null)
                    {
                        FloorObjects.Add(floorobject);
                        floorobject.ParentControl = ParentControl;
                        switch (floorobject.ObjectType)
                        {                                                        
                            case FloorObjectType.Door:
                            case FloorObjectType.Window:
                                Doors.Add((Door)floorobject);
                            break;
                            
                            case FloorObjectType.RemoveWall:
                                MissingWalls.Add((RemoveWall)floorobject);
                                break;

                            case FloorObjectType.PartitionWall:
                                PartitionWalls.Add((PartitionWall)floorobject);
                                break;

                            case FloorObjectType.Equipment:
                                AddEquipment((Equipment)floorobject);
                                break;
                        }

                        floorobject.ParentControl = ParentControl;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Deactivates all the Floor Objects of the current floor in the database
        /// </summary>
        public void DeleteAll()
        {
            // Works in the database only; the lists in memory keep their objects until ClearData
            // or Create.
            this.DataUtil.DeactivateAll(CurrentFloorId);
        }

        public void DeleteFloorObjectProperties(string parentId)
        {
            try
            {
                // Rows are marked inactive rather than removed, and ActivateFloorObjectProperties
                // can set them back. The id goes through EscapeSqlValue before it is placed inside
                // the quoted literal.
                string query = "Update FloorObjectProperties Set Active = 0 Where ParentId ='" + EscapeSqlValue(parentId) + "'";
                this.DBFactory.ExecuteNonQuery(query);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Removes the Floor Object from the database
        /// </summary>
        /// <param name="floorObjectId"></param>
        public void Delete(string floorObjectId)
        {
            try
            {
                this.DataUtil.DeactivateFloorObject(floorObjectId, true);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Deactivates the wall and its properties in the database
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isUpdate"></param>
        public void DeleteWall(string id, bool isUpdate)
        {
            try
            {
                // Properties are deactivated before the wall row itself, both keyed by the same
                // id.
                DeleteFloorObjectProperties(id);
                string query = "Update FloorObjectWalls Set Active = 0 Where UniqueId ='" + EscapeSqlValue(id) + "'";
                this.DBFactory.ExecuteNonQuery(query);
            }
            catch
            {

            }
        }

        private static string EscapeSqlValue(string value)
        {
            // Doubles every single quote so it stays inside the quoted literal, turning a'b into
            // a''b; null passes through unchanged.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Removes the Floor Object from both database and List
        /// </summary>
        /// <param name="floorObject"></param>
        public void Remove(FloorObject floorObject, bool isDeleteFromDatebaseAlso)
        {
            try
            {
                // Dispatches on ObjectType to the matching remover; types without a case, windows
                // among them, stay in the lists and in the database.
                switch (floorObject.ObjectType)
                {
                    case FloorObjectType.Text:
                        RemoveText((BFText)floorObject, isDeleteFromDatebaseAlso); 
                        break;

                    case FloorObjectType.Image:
                        RemoveImage((ImageSource)floorObject, isDeleteFromDatebaseAlso);
                        break;

                    case FloorObjectType.Line:
                        RemoveLine((BFLine)floorObject, isDeleteFromDatebaseAlso);
                        break;                    

                    case FloorObjectType.Door:
                        RemoveDoor((Door)floorObject, isDeleteFromDatebaseAlso);
                        break;

                    case FloorObjectType.Stairway:
                        RemoveStairway((Stairway)floorObject, isDeleteFromDatebaseAlso);
                        break;
                    
                    case FloorObjectType.RemoveWall:
                        RemoveRemovedWall((RemoveWall)floorObject, isDeleteFromDatebaseAlso);
                        break;

                    case FloorObjectType.IrregularShape:
                        RemoveShape((IrregularShape)floorObject, isDeleteFromDatebaseAlso);
                        break;

                    case FloorObjectType.DryingChamber:
                        RemoveDryingChamber((DryingChamber)floorObject, isDeleteFromDatebaseAlso);
                        break;
                    case FloorObjectType.PartitionWall:
                        RemovePartitionWall((PartitionWall)floorObject, isDeleteFromDatebaseAlso);
                        break;
                    case FloorObjectType.Equipment:
                        RemoveEquipment((Equipment)floorObject, isDeleteFromDatebaseAlso);
                        break;
                }
            }
            catch
            {

            }
        }

        internal void RemoveEquipment(Equipment equipment, bool isDeleteFromDatebaseAlso)
        {
            try
            {
                // Removal from memory comes first and may fail without stopping the database step,
                // which runs in finally. With the flag set, the equipment row is marked inactive
                // and its Active and StoppedAt are copied back to the object, then
                // DeleteFromDatabase deactivates the floor object if it is closed.
                try
                {
                    FloorObject parentObject = equipment.ParentObject;
                    Equipments.Remove(equipment);
                    FloorObjects.Remove(equipment);
                    parentObject.RemoveChildObject(equipment);
                }
                catch
                {

                }
            }
            finally
            {
                if (isDeleteFromDatebaseAlso)
                {
                    try
                    {
                        // Only objects reporting IsValidObject have their row looked up; a null
                        // row skips the update but not the DeleteFromDatabase call below.
                        if (equipment.IsValidObject)
                        {
                            EquipmentRow row = (EquipmentRow)this.DataUtil.GetFloorObjectRow(equipment.UniqueId, FloorObjectType.Equipment);
                            if (row != null)
                            {
                                row.Active = false;
                                row.Save();
                                equipment.Active = row.Active;
                                equipment.StoppedAt = row.StoppedAt;
                            }
                        }
                    }
                    catch
                    {

                    }
                    DeleteFromDatabase(equipment);
                }
            }
        }

        internal void RemovePartitionWall(PartitionWall partitionWall, bool isDeleteFromDatebaseAlso)
        {
            try
            {
                try
                {
                    // The wall leaves its typed list, the master list and its parent's children;
                    // with no parent, the RemoveChildObject call throws and is swallowed after
                    // both list removals are done.
                    FloorObject parentObject = partitionWall.ParentObject;
                    PartitionWalls.Remove(partitionWall);
                    FloorObjects.Remove(partitionWall);
                    parentObject.RemoveChildObject(partitionWall);
                }
                catch
                {

                }
            }
            finally
            {
                if (isDeleteFromDatebaseAlso)
                    DeleteFromDatabase(partitionWall);
            }
        }

        internal void RemoveStairway(Stairway stairway, bool isDeleteFromDatebaseAlso)
        {
            try
            {
                try
                {
                    // Children leave memory first, with false, so no per-child database call is
                    // made; the stairway then leaves its lists, and only its own id is passed to
                    // Delete when the flag is set.
                    RemoveChildObjects(stairway, false);
                    Stairways.Remove(stairway);
                    FloorObjects.Remove(stairway);
                }catch
	            {
                    
                }
            }
            finally
            {
                if (isDeleteFromDatebaseAlso)
                    DeleteFromDatabase(stairway);
            }
        }

        internal void RemoveDoor(Door door, bool isDeleteFromDatebaseAlso)
        {
            try
            {
                try
                {
                    // Same order as the partition wall: typed list, master list, then the parent's
                    // children.
                    FloorObject parentObject = door.ParentObject;
                    Doors.Remove(door);
                    FloorObjects.Remove(door);
                    parentObject.RemoveChildObject(door);
                }
                catch
                {

                }
            }
            finally
            {
                if (isDeleteFromDatebaseAlso)
                    DeleteFromDatabase(door);
            }
        }

        private void RemoveChildObjects(FloorObject floorObject, bool isDeleteFromDatebaseAlso)
        {
            try
            {                
                //Delete Child
                for (int counter = floorObject.ChildObjects.Count - 1; counter >= 0; counter--)
                {
                    try
                    {
                        FloorObject childObject = floorObject.ChildObjects[counter];
                        Remove(childObject, isDeleteFromDatebaseAlso);                        
                    }
                    catch
                    {

                    }
                }
            }
            catch
            {

            }
        }

        internal void RemoveRemovedWall(RemoveWall removeWall, bool isDeleteFromDatebaseAlso)
        {
            try
            {
                try
                {
                    FloorObject parentObject = removeWall.ParentObject;
                    MissingWalls.Remove(removeWall);
                    FloorObjects.Remove(removeWall);
                    parentObject.RemoveChildObject(removeWall);
                }
                catch
                {

                }
            }
            finally
            {
                if (isDeleteFromDatebaseAlso)
                    DeleteFromDatabase(removeWall);
            }
        }

        internal void RemoveShape(IrregularShape shape, bool isDeleteFromDatebaseAlso)
        {
            try
            {
                try
                {
                    // Same order as RemoveStairway: children leave memory only, then the room; its
                    // own row is deactivated through Delete when asked.
                    RemoveChildObjects(shape, false);
                    IrregularShapes.Remove(shape);
                    FloorObjects.Remove(shape);
                }
                catch
                {

                }
            }
            finally
            {
                if (isDeleteFromDatebaseAlso)
                    DeleteFromDatabase(shape);
            }
        }

        internal void RemoveDryingChamber(DryingChamber dryingChamber, bool isDeleteFromDatebaseAlso)
        {
            try
            {
                try
                {
                    // Chambers follow the room pattern: children first, in memory only, then the
                    // chamber's two lists.
                    RemoveChildObjects(dryingChamber, false);
                    DryingChambers.Remove(dryingChamber);
                    FloorObjects.Remove(dryingChamber);
                }
                catch
                {

                }
            }
            finally
            {
                if (isDeleteFromDatebaseAlso)
                    DeleteFromDatabase(dryingChamber);
            }
        }

        internal void RemoveLine(BFLine line, bool isDeleteFromDatebaseAlso)
        {
            try
            {
                try
                {
                    // Lines, texts and images have no children, so they only leave their two lists
                    // before the optional database step.
                    Lines.Remove(line);
                    FloorObjects.Remove(line);
                }
                catch
                {

                }
            }
            finally
            {
                if (isDeleteFromDatebaseAlso)
                    DeleteFromDatabase(line);
            }
        }

        internal void RemoveText(BFText text, bool isDeleteFromDatebaseAlso)
        {
            try
            {
                try
                {
                    Texts.Remove(text);
                    FloorObjects.Remove(text);
                }
                catch
                {

                }
            }
            finally
            {
                if (isDeleteFromDatebaseAlso)
                    DeleteFromDatabase(text);
            }
        }

        internal void RemoveImage(ImageSource image, bool isDeleteFromDatebaseAlso)
        {
            try
            {
                try
                {
                    Images.Remove(image);
                    FloorObjects.Remove(image);
                }
                catch
                {

                }
            }
            finally
            {
                if (isDeleteFromDatebaseAlso)
                    DeleteFromDatabase(image);
            }
        }

        internal void DeleteFromDatabase(FloorObject obj)
        {
            try
            {
                // Objects whose Closed is false are skipped;
                // SetCurrentSelectedObjectDefaultProperties marks templates being placed that way,
                // and SaveObject likewise saves only closed objects.
                if (obj.Closed)
                    DeleteFromDatabase(obj.UniqueId);
            }
            catch
            {

            }
        }

        internal void DeleteFromDatabase(string floorObjectId)
        {
            // Both DeleteFromDatabase overloads end in Delete, which swallows any database error.
            this.Delete(floorObjectId);
        }

        public void SaveObject(FloorObject floorObject, bool setActive)
        {
            try
            {
                if (floorObject.Closed)
                {
                    // Dimensions are recalculated as for a move, and the object is stamped with
                    // the current floor before saving, so it is stored on this floor whatever
                    // FloorId it carried.
                    floorObject.UpdateDimensions(DragType.MOVE);
                    floorObject.FloorId = this.CurrentFloorId;

                    //Save Floor Object
                    if (setActive)
                    {
                        // With setActive, DataUtil is told to save with true (children
                        // included), and the object's equipment is then read again in place of
                        // the copies in memory.
                        DataUtil.SaveFloorObject(floorObject, true);
                        //This is only for referesh...not for saving
                        foreach (Equipment equipment in floorObject.ChildObjects.OfType<Equipment>().ToList())
                            RemoveEquipment(equipment, false);
                        CreateChildObject<EquipmentRow>(floorObject, new EquipmentTable(floorObject.FloorId, floorObject.UniqueId, DBFactory));

                    }
                    else
                        DataUtil.SaveFloorObject(floorObject);

                    //Save Child Objects
                    SaveChildObject(floorObject);
                }
            }
            catch
            {

            }
        }

        private void SaveChildObject(FloorObject obj)
        {
            try
            {
                // Doors, removed walls and partition walls are linked to the parent's current id
                // before Save(false), so they follow the parent's id; other children, equipment
                // and windows included, go back through SaveObject with setActive false.
                foreach (FloorObject floorObject in obj.ChildObjects)
                {
                    switch (floorObject.ObjectType)
                    {
                        case FloorObjectType.Door:                        
                        case FloorObjectType.RemoveWall:                        
                        case FloorObjectType.PartitionWall:
                            AreaObjects child = (AreaObjects)floorObject;
                            child.ParentId = obj.UniqueId;
                            child.Save(false);
                            break;                        
                        
                        default:
                            this.SaveObject(floorObject, false);
                            break;
                    }
                }
            }
            catch
            {

            }
        }
        
        public void DeselectAllObjects()
        {
            try
            {
                // Resets the dummy group only: its members are released, it is hidden and
                // unselected, and its rectangle collapses to zero. SelectedObject is left as it
                // is.
                DummyObject.ChildObjects.Clear();
                DummyObject.Visible = false;
                DummyObject.Selected = false;
                DummyObject.ChangePosition(0, 0, 0, 0);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Select the irregular shape object based on the given point
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private bool SelectIrregularShape(Point p)
        {
            try
            {
                // The room already selected is tested first, so a click inside overlapping rooms
                // keeps the current one; the rest follow in list order and the first hit wins.
                if (this.SelectedObject != null)
                {
                    if (this.SelectedObject.ObjectType == FloorObjectType.IrregularShape)
                    {
                        if (SelectShape(this.SelectedObject as IrregularShape, p))
                            return true;
                    }
                }
                for (int i = 0; i < IrregularShapes.Count; i++)
                {
                    IrregularShape icon = IrregularShapes[i];
                    if (SelectShape(icon, p))
                        return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        private bool SelectShape(IrregularShape shape, Point p)
        {
            try
            {
                if (shape != null)
                {
                    // Clears the room's selection state and square brackets before hit-testing, so
                    // a miss leaves it visibly unselected. A hit on one of its children selects
                    // that child rather than the room.
                    shape.Selected = false;
                    try
                    {
                        shape.RemoveSquareBracket();
                    }
                    catch
                    {

                    }
                    if (shape.Select(p, true))
                    {
                        if (shape.SelectedChildObject == null)
                            SelectedObject = shape;
                        else
                            SelectedObject = shape.SelectedChildObject;
                        return true;
                    }
                }
            }
            catch
            {

            }
            return false;
        }

        public void Select(FloorObject obj)
        {
            try
            {
                // Goes through the SelectedObject setter, so the previous object is deselected but
                // the new one's flag is left alone.
                SelectedObject = obj;
            }
            catch
            {

            }
        }
        /// <summary>
        /// Select the line based on the given point
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool SelectLine(Point p)
        {
            // First line hit in list order becomes the selection; a miss leaves the selection
            // alone, and SelectObject clears it later if nothing else matches.
            foreach (BFLine line in Lines)
            {
                if (line.Select(p))
                {
                    this.SelectedObject = line;
                    return true;
                }
            }
            return false;
        }


        public bool SelectLine(BFLine line)
        {
            try
            {
                // Unlike the point version, this sets the line's Selected flag itself; it returns
                // false only when line is null.
                line.Selected = true;
                this.SelectedObject = line;
                return true; 
            }
            catch
            {

            }
            return false;
        }

        public bool SelectRemoveWall(Point p)
        {
            try
            {
                // Removed walls are tested on their own here; SelectObject does not call this
                // method.
                foreach (RemoveWall wall in MissingWalls)
                {
                    if (wall.Select(p))
                    {
                        SelectedObject = wall;
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        public bool SelectText(Point p)
        {
            try
            {
                foreach (BFText text in Texts)
                {
                    if (text.Select(p))
                    {
                        SelectedObject = text;
                        return true;
                    }
                }
            }
            catch
            {

            }
            return false;
        }

        public bool SelectText(BFText text)
        {
            try
            {                
                if (text != null)
                {
                    // Sets the flag, makes the text the selection, then calls the text's own
                    // Select with no point; null returns false.
                    text.Selected = true;
                    SelectedObject = text;
                    text.Select();
                    return true;
                }
            }
            catch
            {

            }
            return false;
        }

        public bool SelectImage(Point p)
        {
            try
            {
                try
                {
                    // The background image is tested before the placed images, so a click that
                    // hits both selects the background.
                    if (BackgroundImageSource != null)//For Background Images
                        if (BackgroundImageSource.Select(p))
                        {
                            SelectedObject = BackgroundImageSource;
                            return true;
                        }
                }
                catch
                {

                }

                foreach (ImageSource image in Images)
                {
                    if (image.Select(p))
                    {
                        SelectedObject = image;
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        public bool SelectDoor(Point p)
        {
            try
            {
                // SelectObject does not call this; there, doors are selected through a room's or
                // stairway's SelectedChildObject.
                foreach (Door door in Doors)
                {
                    if (door.Select(p))
                    {
                        SelectedObject = door;
                        return true;
                    }
                }
            }
            catch
            {

            }
            return false;
        }

        public bool SelectStairway(Point p)
        {
            foreach (Stairway stairway in Stairways)
            {
                // Same child rule as SelectShape, but no flags are cleared before testing.
                if (stairway.Select(p, true))
                {
                    if (stairway.SelectedChildObject == null)
                        SelectedObject = stairway;
                    else
                        SelectedObject = stairway.SelectedChildObject;
                    return true;
                }
            }
            return false;
        }

        public bool SelectOtherObjects(Point p)
        {            
            // Tries rooms, then stairways, then equipment; the selection is cleared before each
            // later step, so a miss on rooms already leaves nothing selected.
            if (SelectIrregularShape(p))
                return true;
            else
            {
                SelectedObject = null;
                if (SelectStairway(p))
                    return true;
                else
                {
                    SelectedObject = null;
                    if (SelectEquipment(p))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// selects the FloorObjects in the order of Line, Image, 
        /// Text, Shape, Stairway, Equipment in the given point
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool SelectObject(Point p)
        {
            // Stops at the first kind that hits, in the order the summary gives; partition walls,
            // removed walls and drying chambers have their own select methods and are not tried
            // here. A total miss clears the selection.
            bool returnValue = false;
            //Line
            returnValue = SelectLine(p);

            //Image
            if (!returnValue)
                returnValue = SelectImage(p);

            //Text
            if (!returnValue)
                returnValue = SelectText(p);

            //selectobjects
            if(!returnValue)
                returnValue = SelectOtherObjects(p);

            if (!returnValue)
                SelectedObject = null;            

            return returnValue;
        }

        public bool SelectPartitionWall(Point p)
        {
            try
            {
                // Partition walls are hit-tested in list order, first hit wins; SelectObject does
                // not call this.
                foreach (PartitionWall wall in PartitionWalls)
                {
                    if (wall.Select(p))
                    {
                        SelectedObject = wall;
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        public bool SelectEquipment(Point p)
        {
            try
            {
                // Equipment is tested last in SelectOtherObjects, so a room or stairway under the
                // same point is selected instead.
                foreach (Equipment wall in Equipments)
                {
                    if (wall.Select(p))
                    {
                        SelectedObject = wall;
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        private int DefaultWidth
        {
            get
            {
                // Rounded to int from the float constants for the Bitmap constructor.
                return Convert.ToInt32(CON_DEFAULT_WIDTH);
            }
        }

        private int DefaultHeight
        {
            get
            {
                return Convert.ToInt32(CON_DEFAULT_HEIGHT);
            }
        }

        public void CreateBitmap(string floorId)
        {
            // Renders a floor at the 700 by 800 default size.
            CreateBitmap(floorId, DefaultWidth, DefaultHeight);            
        }

        /// <summary>
        /// Creates a bitmap of the given size and fits the drawing to the bitmap
        /// And creates the shapes
        /// </summary>
        /// <param name="floorId"></param>
        /// <param name="floorWidth"></param>
        /// <param name="floorHeight"></param>
        public void CreateBitmap(string floorId, int floorWidth, int floorHeight)
        {
            try
            {
                // Loads the floor fresh, then replaces any earlier bitmap and graphics with ones
                // of the requested size.
                Create(floorId);
                DisposeBitmap();

                Bitmap = new Bitmap(floorWidth, floorHeight);
                Graphics = Graphics.FromImage(Bitmap);

                try
                {
                    // GetMinAndMaxPoints returns four points in a fixed order: least X, least Y,
                    // greatest X, greatest Y.
                    List<BFPoint> minAndMaxPoints = this.DataUtil.GetMinAndMaxPoints(this.FloorObjects);
                    BFPoint minimumXPoint = minAndMaxPoints[0];
                    BFPoint minimumYPoint = minAndMaxPoints[1];
                    BFPoint maximumXPoint = minAndMaxPoints[2];
                    BFPoint maximumYPoint = minAndMaxPoints[3];

                    //Drag all the objects to 0
                    this.DataUtil.DragObjects(this.FloorObjects, minimumXPoint, minimumYPoint);

                    // The zoom fits the larger extent plus a 20-pixel allowance into the smaller
                    // canvas side minus 20: on a 700 by 800 canvas with content 480 wide and 280
                    // tall, (700 - 20) / 500 = 1.36, so the zoom becomes 136.
                    float requiredDrawingWidth = (maximumXPoint.X - minimumXPoint.X) + 20;
                    float requiredDrawingHeight = (maximumYPoint.Y - minimumYPoint.Y) + 20;
                    float smallestSide = (floorWidth <= floorHeight ? floorWidth : floorHeight);
                    float zoom = (smallestSide - 20) / (requiredDrawingWidth > requiredDrawingHeight ? requiredDrawingWidth : requiredDrawingHeight);
                    zoom = zoom * 100;

                    // Setting ZoomFactor rescales every loaded object before the draw below; if
                    // the bounds step fails, the floor is drawn at the previous zoom.
                    this.ZoomFactor = zoom;                     
                }
                catch
                {

                }
                // Widths are drawn after Draw so the measurements sit above every layer, with
                // false passed to DrawObjectWidths.
                Draw();    
                DrawWidths(false);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Drags the copied objects
        /// Set the first point of First Copied object to the current pointer
        /// </summary>
        /// <param name="p"></param>
        public void DragCopiedObjects(Point p)
        {
            try
            {
                // Starts far above any coordinate so the first object's minimum replaces it.
                PointF minimumPoint = new PointF(10000000000000f, 10000000000000f);

                List<FloorObject> floorObjects = FloorPlannerCommonUtil.CopiedObjects;
                foreach (FloorObject floorObject in floorObjects)
                {
                    floorObject.CalculateMinAndMaxPoints(false);
                    if (minimumPoint.X > floorObject.MinimumPoint.X) minimumPoint.X = floorObject.MinimumPoint.X;
                    if (minimumPoint.Y > floorObject.MinimumPoint.Y) minimumPoint.Y = floorObject.MinimumPoint.Y;
                }

                // The offset moves the group's top-left corner onto the pointer: a group whose
                // least point is (100, 40) and a pointer at (300, 200) shift by (200, 160). An
                // empty clipboard leaves the large start value, and the loop over no objects does
                // nothing.
                PointF distance = new PointF(p.X - minimumPoint.X, p.Y - minimumPoint.Y);
                foreach (FloorObject floorObject in floorObjects)
                    floorObject.Drag(distance, true);                    
            }
            catch
            {

            }
        }

        public void Copy()
        {
            try
            {
                // With nothing selected, a visible, selected dummy group with members is copied,
                // otherwise the whole floor. With a selection, only top-level kinds are copied,
                // and a selected door, window or removed wall leaves the clipboard as it was.
                if (SelectedObject == null)
                {
                    if (DummyObject.Visible && DummyObject.Selected && DummyObject.ChildObjects.Count > 0)
                        Copy(DummyObject.ChildObjects);
                    else
                        Copy(FloorObjects);
                }
                else
                {
                    FloorObject floorObject = SelectedObject;
                    switch (floorObject.ObjectType)
                    {                        
                        case FloorObjectType.Image:
                        case FloorObjectType.Line:
                        case FloorObjectType.DryingChamber:
                        case FloorObjectType.IrregularShape:
                        case FloorObjectType.Stairway:
                        case FloorObjectType.Text:
                            Copy(floorObject);
                            break;

                        case FloorObjectType.RemoveWall:
                        case FloorObjectType.Door:
                        case FloorObjectType.Window:
                        default:                            
                            break;
                    }
                }
            }
            catch
            {

            }
        }

        public void Copy(List<FloorObject> floorObjects)
        {
            try
            {
                // The clipboard is emptied before filtering, so a list with no copyable objects
                // leaves it empty; each copy is made with Copy(null), and a copy that throws is
                // skipped.
                FloorPlannerCommonUtil.CopiedObjects.Clear();
                foreach (FloorObject floorObject in floorObjects)
                {
                    switch (floorObject.ObjectType)
                    {                        
                        case FloorObjectType.Line:
                        case FloorObjectType.Image:
                        case FloorObjectType.DryingChamber:
                        case FloorObjectType.IrregularShape:
                        case FloorObjectType.Stairway:
                        case FloorObjectType.Text:
                        case FloorObjectType.All:
                            try
                            {
                                FloorObject obj = floorObject.Copy(null);
                                if (obj != null)
                                    FloorPlannerCommonUtil.CopiedObjects.Add(obj);
                            }
                            catch
                            {

                            }
                            break;

                        case FloorObjectType.RemoveWall:
                        case FloorObjectType.Door:
                        case FloorObjectType.Window:
                        default:
                            break;
                    }
                }
            }
            catch
            {

            }
        }

        public void Copy(FloorObject floorObject)
        {
            try
            {                
                switch (floorObject.ObjectType)
                {                    
                    case FloorObjectType.Line:
                    case FloorObjectType.Image:
                    case FloorObjectType.DryingChamber:
                    case FloorObjectType.IrregularShape:
                    case FloorObjectType.Stairway:
                    case FloorObjectType.Text:
                    case FloorObjectType.All:
                        // Unlike the list version, the clipboard is emptied only when the copy
                        // succeeds, so a null copy keeps the previous contents.
                        FloorObject obj = floorObject.Copy(null);
                        if (obj != null)
                        {
                            FloorPlannerCommonUtil.CopiedObjects.Clear();
                            FloorPlannerCommonUtil.CopiedObjects.Add(obj);
                        }
                        break;

                    case FloorObjectType.RemoveWall:
                    case FloorObjectType.Door:
                    case FloorObjectType.Window:
                    default:                        
                        break;
                }
            }
            catch
            {

            }
        }

        public void Lock(bool value)
        {
            try
            {
                // A selected object is deselected and gets the flag alone; with no selection the
                // flag goes to every object on the floor, and one failure does not stop the rest.
                if (SelectedObject != null)
                {
                    SelectedObject.Selected = false;
                    SelectedObject.Locked = value;
                }
                else
                {
                    List<FloorObject> floorObjects = FloorObjects;
                    foreach (FloorObject floorObject in floorObjects)
                    {
                        try
                        {
                            floorObject.Locked = value;
                        }
                        catch
                        {

                        }
                    }
                }
            }
            catch
            {

            }
        }

        public void Dispose()
        {
            // Drops all floor objects and clears the area types held by DataUtil; reading DataUtil
            // here creates one if none exists yet.
            DisposeLists();
            DataUtil._areaTypes = null;
        }

        public FloorObject CurrentSelectedObject { get; set; }
        /// <summary>
        /// Static, so it is shared by every manager; SetOtherEquipment overwrites it with the
        /// factory it is given.
        /// </summary>
        public static GenericDataFactory Factory { get; set; }

        public DataTable OtherTypesTable { get; set; }

        public IEnumerable<DataRow> GetOtherTypes(string otherequipmentType)
        {

            // An iterator, so OtherTypesTable is read only when the result is enumerated and must
            // be set by then. Rows without an EQUIP_TYPE_NM column count as Other, and names
            // compare without regard to case.
            DataTable dtOtherTypes = this.OtherTypesTable;
            foreach (DataRow drow in dtOtherTypes.Rows)
            {
                string typeName = "";
                try
                {
                    typeName = drow["EQUIP_TYPE_NM"].ToString();
                }
                catch
                {
                    typeName = "Other";
                }
                if (typeName.Equals(otherequipmentType, StringComparison.InvariantCultureIgnoreCase))
                    yield return drow;
            }
        }

        public AirMoverTypes DefaultAirmoverType { get; set; }

        public string SelectedText { get; set; }

        public void SetCurrentSelectedObject(FloorObjectType objectType, int selectedIndex)
        {
            try
            {
                // Always clears the template first, so an unknown type or index leaves it null;
                // the finally then marks whatever was created as open and attaches the control.
                CurrentSelectedObject = null;

                switch (objectType)
                {
                    case FloorObjectType.IrregularShape:
                        CurrentSelectedObject = new IrregularShape(0, 0, 12.3f, 12.3f, "Room", ZoomFactor);
                        break;

                    case FloorObjectType.DryingChamber:
                        // Chambers are named by count: with 2 on the floor the new one is DC3.
                        CurrentSelectedObject = new DryingChamber(0, 0, 12.3f, 12.3f, "DC" + Convert.ToString(DryingChambers.Count + 1), ZoomFactor);
                        break;

                    case FloorObjectType.Stairway:
                        CurrentSelectedObject = new Stairway(0, 0, 6.3f, 17.3f, "Stair", ZoomFactor);
                        break;

                    case FloorObjectType.Equipment:
                        // Each listed index picks an equipment kind and label; any other index
                        // leaves no template.
                        switch (selectedIndex)
                        {
                            case 32: CurrentSelectedObject = new AirMover(AirMoverTypes.LGR, 0, 0, "A", ZoomFactor);
                                break;
                            case 42: CurrentSelectedObject = new AirMover(AirMoverTypes.Injectidry, 0, 0, "A", ZoomFactor);
                                break;
                            case 44: CurrentSelectedObject = new AirMover(AirMoverTypes.Standard, 0, 0, "A", ZoomFactor);
                                break;
                            case 34: CurrentSelectedObject = new Dehumidifier(0, 0, "D", ZoomFactor);
                                break;
                            case 46: CurrentSelectedObject = new Dehumidifier(0, 0, "C", ZoomFactor);
                                break;                            
                            case 36: CurrentSelectedObject = new RescueMat(0, 0, "R/M", ZoomFactor);
                                break;
                            case 38: CurrentSelectedObject = new AirScrubber(0, 0, "S", ZoomFactor,SelectedText);
                                break;
                            // Other equipment takes its properties from the rows of
                            // OtherTypesTable whose type name matches SelectedText.
                            case 40: Other othertype = new Other(0, 0, "O", ZoomFactor);
                                SetOtherEquipment(othertype, this.SelectedText, DBFactory);
                                CurrentSelectedObject = othertype;
                                break;
                        }
                        break;
                    case FloorObjectType.Line:
                        // The line's end X is the Pixel value of a dimension built from 12 at the
                        // current zoom, so it starts horizontal from the origin.
                        FloorObjectDimension d= new FloorObjectDimension(12f, this.ZoomFactor);
                        CurrentSelectedObject = new BFLine(0, 0, d.Pixel, 0, ZoomFactor);
                        break;

                    // Partition walls get no template here, so the template stays null.
                    case FloorObjectType.PartitionWall:
                        break;

                    case FloorObjectType.Text:
                        CurrentSelectedObject = new BFText(0, 0, "Text", ZoomFactor);
                        break;
                }
            }
            catch
            {

            }
            finally
            {
                SetCurrentSelectedObjectDefaultProperties();
            }
        }

        public void SetOtherEquipment(Other other, string otherType, GenericDataFactory dbFactory)
        {
            // Stores the factory in the static Factory before applying the matching rows and the
            // type name.
            Factory = dbFactory;

            IEnumerable<DataRow> selectedOthers = GetOtherTypes(otherType);                
            other.SetProperties(selectedOthers);
            other.OtherType = otherType;                                            
        }

        public void SetCurrentSelectedObjectDefaultProperties()
        {
            try
            {
                if (CurrentSelectedObject != null)
                {
                    // Open objects are neither saved nor deleted, since SaveObject and
                    // DeleteFromDatabase act only on closed ones.
                    CurrentSelectedObject.Closed = false;
                    CurrentSelectedObject.ParentControl = ParentControl;
                }
            }
            catch
            {

            }
        }

        public void DragCurrentSelectedObject(PointF p)
        {
            try
            {
                if (CurrentSelectedObject != null)
                {
                    // Moves the template so its least point lands on p, then repaints; the large
                    // starting point is overwritten at once.
                    PointF minimumPoint = new PointF(10000000000000f, 10000000000000f);

                    CurrentSelectedObject.CalculateMinAndMaxPoints(false);
                    minimumPoint.X = CurrentSelectedObject.MinimumPoint.X;
                    minimumPoint.Y = CurrentSelectedObject.MinimumPoint.Y;

                    PointF distance = new PointF(p.X - minimumPoint.X, p.Y - minimumPoint.Y);
                    CurrentSelectedObject.Drag(distance, true);
                    ParentControl.Refresh();
                }
            }
            catch
            {

            }
        }

        public void DrawCurrentSelectedObject(Graphics graphics)
        {
            try
            {
                // Called by Draw after the stored layers, so the template sits on top of them.
                if (CurrentSelectedObject != null)
                    DrawingUtils.DrawObject(CurrentSelectedObject, graphics);
            }
            catch
            {

            }
        }

        public bool ValidateObject(FloorObject floorObject)
        {
            try
            {
                List<FloorObject> otherObjects = new List<FloorObject>();
                otherObjects.Add(floorObject);
                // Rooms and stairways are snapped before the overlap test. A room with a selected
                // wall aligns that wall, then the walls joined at its start and end points, with
                // the flag changing from false to true.
                switch (floorObject.ObjectType)
                {
                    case FloorObjectType.IrregularShape:
                        IrregularShape currentShape = ((IrregularShape)floorObject);
                        if (currentShape.SelectedWall == null)
                            floorObject.AlignWalls(otherObjects, true);
                        else
                        {
                            currentShape.AlignWithOtherObjects(currentShape.SelectedWall, false);
                            currentShape.AlignWithOtherObjects(currentShape.SelectedWall.Start.AssociatedPoint.ParentWall, true);
                            currentShape.AlignWithOtherObjects(currentShape.SelectedWall.End.AssociatedPoint.ParentWall, true);
                        }
                        break;
                    case FloorObjectType.Stairway:
                        floorObject.AlignWalls(otherObjects, true);
                        break;
                }

                // Any overlap with a room or stairway fails validation; an exception anywhere
                // makes the method return true.
                switch (floorObject.ObjectType)
                {
                    case FloorObjectType.Stairway:
                    case FloorObjectType.IrregularShape:
                        if (IsOverLappingWithOtherObjects(IrregularShapes, floorObject)) return false;
                        if (IsOverLappingWithOtherObjects(Stairways, floorObject)) return false;
                        break;
                }
            }
            catch
            {

            }
            return true;
        }

        public bool ValidateDryingChamber(FloorObject floorObject)
        {
            bool isValid = true;
            // Only rooms are checked: every chamber that overlaps the room must have all its
            // points inside it, so a chamber poking out by one corner makes the room invalid.
            // Other types always pass.
            if (floorObject.ObjectType == FloorObjectType.IrregularShape)
            {
                foreach (DryingChamber chamber in this.DryingChambers)
                {
                    if (floorObject.IsOverlaps(chamber))
                    {
                        foreach (BFPoint p in chamber.Points)
                        {
                            if (isValid && !floorObject.IsPointInsideTheArea(p.DrawingPoint))
                                isValid = false;
                        }
                    }
                }
            }

            return isValid;
        }

        private bool IsOverLappingWithOtherObjects<T>(List<T> floorObjects, FloorObject floorObject) where T : FloorObject
        {
            try
            {
                // Stops at the first overlapping item; an exception from a comparison is treated
                // as no overlap.
                foreach (var item in floorObjects)
                {
                    if (floorObject.IsOverlaps(item))
                        return true;
                }
            }
            catch
            {

            }
            return false;
        }

        private void SaveAll<T>(List<T> floorObjects) where T : FloorObject
        {
            // Each object goes through SaveObject with setActive false, which also saves its
            // children; a null list is skipped.
            if (floorObjects != null)
            {
                foreach (var item in floorObjects)
                {
                    SaveObject(item, false);
                }
            }
        }

        public void SaveAll()
        {
            // Covers rooms, stairways, texts, lines and images; drying chambers are not in this
            // list.
            this.SaveAll(IrregularShapes);
            this.SaveAll(Stairways);
            this.SaveAll(Texts);
            this.SaveAll(Lines);
            this.SaveAll(Images);            
        }

        public void ResetEquipments(string equipmentType)
        {
            try
            {
                try
                {
                    // Matches by exact, case-sensitive type name. Each match is detached from its
                    // control while UpdateProperties copies the stored row into it, and the
                    // control is restored in finally even if loading fails; a single repaint
                    // follows at the end.
                    for (int counter = Equipments.Count - 1; counter >= 0; counter--)
                    {
                        Equipment eqp = Equipments[counter];                    
                        if (eqp.EquipmentType == equipmentType)
                        {
                            IParentControl control = eqp.ParentControl;
                            try
                            {
                                eqp.ParentControl = null;
                                EquipmentRow row = new EquipmentRow(eqp.UniqueId, DBFactory);
                                if (row.IsExists)
                                    eqp.UpdateProperties(row);
                            }
                            catch
                            {

                            }
                            finally
                            {
                                eqp.ParentControl = control;
                            }
                        }
                    }
                }
                catch
                {

                }
            }
            finally
            {
                if (ParentControl != null)
                    ParentControl.Refresh();
            }
        }

        #region FPO - Added

        List<Recommendation> dehuRecommedation;
        public List<Recommendation> DehuRecommedation
        {
            get
            {
                // Created empty on first read, like the floor lists; the setter replaces the list
                // outright.
                if (dehuRecommedation == null)
                    dehuRecommedation = new List<Recommendation>();
                return dehuRecommedation;
            }
            set
            {
                dehuRecommedation = value;
            }
        }

        List<Recommendation> dehuavailableRecommedation;
        public List<Recommendation> DehuAvailableRecommedation
        {
            get
            {
                if (dehuavailableRecommedation == null)
                    dehuavailableRecommedation = new List<Recommendation>();
                return dehuavailableRecommedation;
            }
            set
            {
                dehuavailableRecommedation = value;
            }
        }

        List<Recommendation> serverdehuRecommedation;
        public List<Recommendation> ServerDehuRecommedation
        {
            get
            {
                if (serverdehuRecommedation == null)
                    serverdehuRecommedation = new List<Recommendation>();
                return serverdehuRecommedation;
            }
            set
            {
                serverdehuRecommedation = value;
            }
        }

        List<Recommendation> airScrubberRecommendation;
        public List<Recommendation> AirScrubberRecommedation
        {
            get
            {
                if (airScrubberRecommendation == null)
                    airScrubberRecommendation = new List<Recommendation>();
                return airScrubberRecommendation;
            }
            set
            {
                airScrubberRecommendation = value;
            }
        }

        #endregion FPO - End

        /// <summary>
        /// Saves a copy of the given shape, without its child objects, in the My Shapes list
        /// </summary>
        /// <param name="floorObject"></param>
        /// <returns></returns>
        public bool AddToMyShapes(FloorObject floorObject)
        {
            try
            {
                // Only rooms qualify. The copy is moved to MyShapesListId as both floor and
                // parent, stripped of children, brought up to date with a move-type dimension
                // update, saved and disposed; the original is untouched. Any failure returns
                // false.
                if (floorObject.ObjectType == FloorObjectType.IrregularShape)
                {
                    FloorObject myShape = floorObject.Copy(null);
                    myShape.FloorId = FloorPlannerCommonUtil.MyShapesListId;
                    myShape.ParentId = FloorPlannerCommonUtil.MyShapesListId;
                    myShape.ChildObjects.Clear();
                    myShape.UpdateDimensions(DragType.MOVE);
                    this.DataUtil.SaveFloorObject(myShape);
                    myShape.Dispose();
                    return true;
                }
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Loads a single shape and draws its outline on a bitmap of the given size
        /// </summary>
        /// <param name="shapeId"></param>
        /// <param name="floorWidth"></param>
        /// <param name="floorHeight"></param>
        /// <returns></returns>
        public bool CreateShapeBitmap(string shapeId, int floorWidth, int floorHeight)
        {
            try
            {
                this.IsInPasteMode = false;
                // The manager's floor is cleared, so after this call it holds only the one room.
                ClearData();

                ShapeRow shapeRow = new ShapeRow(shapeId, DBFactory);
                // An id without a row returns false with the lists already empty.
                if (shapeRow.IsExists)
                {
                    CreateShape(shapeRow);
                    DisposeBitmap();

                    Bitmap = new Bitmap(floorWidth, floorHeight);
                    Graphics = Graphics.FromImage(Bitmap);

                    try
                    {
                        List<BFPoint> bounds = this.DataUtil.GetMinAndMaxPoints(this.FloorObjects);
                        BFPoint minX = bounds[0];
                        BFPoint minY = bounds[1];
                        BFPoint maxX = bounds[2];
                        BFPoint maxY = bounds[3];

                        this.DataUtil.DragObjects(this.FloorObjects, minX, minY);

                        float neededWidth = (maxX.X - minX.X) + 20;
                        float neededHeight = (maxY.Y - minY.Y) + 20;
                        float shortSide = (floorWidth <= floorHeight ? floorWidth : floorHeight);
                        // Same fit as CreateBitmap: a 200 by 200 canvas with a room 340 wide and
                        // 160 tall gives (200 - 20) / 360 = 0.5, a zoom of 50.
                        float fitZoom = (shortSide - 20) / (neededWidth > neededHeight ? neededWidth : neededHeight);

                        this.ZoomFactor = fitZoom * 100;
                    }
                    catch
                    {

                    }

                    // Only room outlines are drawn, on a dark grey ground; no floor fill, walls or
                    // children are painted.
                    Graphics.Clear(Color.DarkGray);
                    DrawingUtils.DrawObjectLines(IrregularShapes, Graphics);
                    return true;
                }
            }
            catch
            {

            }
            return false;
        }

        public event FloorPlannerHandler AssetUpdate;

        public void AddEquipment(Equipment equipment)
        {
            // Each call adds one subscription, so adding the same object twice forwards its
            // updates twice.
            Equipments.Add(equipment);
            equipment.AssetUpdate += new EventHandler(equipment_AssetUpdate);
        }

        private void equipment_AssetUpdate(object sender, EventArgs e)
        {
            // Re-raises the equipment's event from the manager, wrapping the sender as a
            // FloorObject; a sender of another type throws in the cast.
            if (AssetUpdate != null)
                AssetUpdate(this, new FloorPlannerEventArgs<FloorObject>((FloorObject)sender));
        }

        #region - Drawing Methods -

        private bool m_bShowDryingChamber = false;
        private bool m_bDryingChamberMode = false;

        /// <summary>
        /// Built on first read and kept for the life of the manager.
        /// </summary>
        DCUtils _dryingChamberUtils;
        public DCUtils DryingChamberUtils
        {
            get
            {
                if (_dryingChamberUtils == null) _dryingChamberUtils = new DCUtils();
                return _dryingChamberUtils;
            }
        }

        public bool IsInDryingChamberMode
        {
            get
            {
                return m_bDryingChamberMode;
            }
            set
            {
                m_bDryingChamberMode = value;
            }
        }

        public bool ShowDryingChambers
        {
            get
            {
                return m_bShowDryingChamber;
            }
            set
            {
                m_bShowDryingChamber = value;
            }
        }

        public DryingChamber CurrentDryingChamber { get; set; }
        private void DrawDryingChambers()
        {
            // Chambers are drawn under the rooms and stairways, which are then drawn with walls
            // and text over them; the current chamber is outlined before the rooms and filled
            // green after them, so its walls show above everything.
            DrawingUtils.DrawObjects(this.DryingChambers, this.Graphics);
            DrawingUtils.FillObjectWalls(this.DryingChambers, Graphics);
            {
                if (CurrentDryingChamber != null)
                    DrawingUtils.DrawObject(CurrentDryingChamber, this.Graphics);
                DrawingUtils.DrawAndFillWallsAndText(this.IrregularShapes, this.Graphics);
                DrawingUtils.DrawAndFillWallsAndText(this.Stairways, this.Graphics);

                if (this.CurrentDryingChamber != null)
                    this.CurrentDryingChamber.FillWalls(Graphics, Color.Green);
            }
        }

        private bool SelectDryingChamber(Point p)
        {
            try
            {
                // Same priority as room selection: the selected chamber is tried first, then all
                // chambers in list order.
                if (this.SelectedObject != null)
                {
                    if (this.SelectedObject.ObjectType == FloorObjectType.DryingChamber)
                    {
                        if (SelectDryingChamber(this.SelectedObject as DryingChamber, p))
                            return true;
                    }
                }
                foreach (DryingChamber chamber in this.DryingChambers)
                {
                    if (SelectDryingChamber(chamber, p))
                        return true;
                }
            }
            catch
            {

            }
            return false;
        }

        private bool SelectDryingChamber(DryingChamber dryingChamber, Point p)
        {
            try
            {
                if (dryingChamber != null)
                {
                    // The flag is cleared before the hit test, so a miss leaves the chamber
                    // unselected.
                    dryingChamber.Selected = false;
                    if (dryingChamber.Select(p, true))
                    {
                        SelectedObject = dryingChamber;
                        return true;
                    }
                }
            }
            catch
            {

            }
            return false;
        }
        #endregion - End -

        public ImageSource BackgroundImageSource { get; set; }

        public void SaveDirtyObjects(bool callEvent)
        {
            // Only dirty top-level objects are saved, each through its own SaveDirty with
            // callEvent passed on; children are not picked up by this filter.
            List<FloorObject> FO = this.FloorObjects.FindAll(delegate(FloorObject obj) { return obj.Dirty == true && (obj.ObjectType == FloorObjectType.IrregularShape || obj.ObjectType == FloorObjectType.Image || obj.ObjectType == FloorObjectType.Line || obj.ObjectType == FloorObjectType.Stairway || obj.ObjectType == FloorObjectType.Text); });
            foreach (FloorObject floorObj in FO)
            {
                floorObj.SaveDirty(callEvent);
            }
        }

        public void UndoReflection(UndoItem item)
        {
            // Reflecting again across the same point and direction returns each object to where it
            // was, so the undo reuses the stored values before saving the changed objects.
            foreach (FloorObject floorObject in item.ChangedObjects)
                floorObject.ApplyReflection(item.TransformationPoint, item.Direction);

            SaveDirtyObjects(true);
        }


        public void UndoRotation(UndoItem item)
        {
            // Rotating by the negated angle about the same point reverses the turn: a stored 30
            // becomes -30.
            float Angle = (item.Theta * -1);
            foreach (FloorObject floorObject in item.ChangedObjects)
                floorObject.RotateByPoint(Angle, item.TransformationPoint);

            SaveDirtyObjects(true);
        }

        public DataRow SelectedAreaRow { get; set; }

        public bool IsAreaAlreadyExists
        {
            get
            {
                // True whenever an area row has been chosen.
                return SelectedAreaRow != null;
            }
        }
        
        public void SetSelectedArea(IrregularShape shape)
        {
            // Copies floor, id, name, class and category from the chosen row in that order; a
            // missing or non-numeric column stops the copy, leaving the fields before it set.
            if (IsAreaAlreadyExists)
            {
                try
                {
                    shape.FloorId = Convert.ToString(SelectedAreaRow["PARENT_ID_TX"]);
                    shape.UniqueId = Convert.ToString(SelectedAreaRow["GUID_TX"]);
                    shape.Text = Convert.ToString(SelectedAreaRow["AREA_NM"]);
                    shape.Class = (Classes)Convert.ToInt32(SelectedAreaRow["CLS_ID_NB"]);
                    shape.Category = (Categories)Convert.ToInt32(SelectedAreaRow["CAT_ID_NB"]);
                }
                catch
                {

                }
            }           
        }

        public void UpdateRoomSelectionArea(IrregularShape shape)
        {
            // Loads the room's children only when an existing area was chosen and the room has
            // none yet.
            if (IsAreaAlreadyExists)
            {
                SetChildObjects(shape, true);
            }
        }

        private void SetPartitionWall(IrregularShape shape)
        {
        }

        public void ActivateFloorObject(FloorObject floorObject)
        {
            // Sets the object's row, its walls and its properties active again and saves each, all
            // looked up through the object's unique id.
            if (floorObject != null)
            {
                FloorObjectDataRow obtained_FloorObject = new FloorObjectDataRow(floorObject.UniqueId, this.DBFactory);
                obtained_FloorObject.Active = true;
                obtained_FloorObject.Save();

                ActivateFloorObjectWalls(obtained_FloorObject);
                ActivateFloorObjectProperties(obtained_FloorObject);
            }
        }

        private void ActivateFloorObjectProperties(FloorObjectDataRow row)
        {
            if (row != null)
            {
                FloorObjectProperties obtained_FloorObjectProperties = new FloorObjectProperties(row.Id, false, this.DBFactory);
                foreach (FloorObjectProperty obtained_FloorObjectProperty in obtained_FloorObjectProperties)
                {
                    obtained_FloorObjectProperty.Active = true;
                    obtained_FloorObjectProperty.Save();
                }
            }
        }

        private void ActivateFloorObjectWalls(FloorObjectDataRow row)
        {
            if (row != null)
            {
                FloorObjectWalls obtained_FloorObjectWalls = new FloorObjectWalls(row.Id, false, this.DBFactory);
                foreach (FloorObjectWall obtained_FloorObjectWall in obtained_FloorObjectWalls)
                {
                    obtained_FloorObjectWall.Active = true;
                    obtained_FloorObjectWall.Save();
                }
            }
        }

        public PointF GetNegetiveXY()
        {
            float left = 0;
            float top = 0;
            // Starts at zero, so only negative lefts and tops can lower it: objects at left 30,
            // -20 and -5 give -20, and all-positive tops give 0.
            foreach (FloorObject obj in this.FloorObjects)
            {
                if (left > obj.Left)
                    left = obj.Left;

                if (top > obj.Top)
                    top = obj.Top;
            }            

            return new PointF(left, top);
        }

        public void ResetFloorplan()
        {            
            // Shifts the floor so its least corner lands at 50: a least corner of (-20, 0) gives a
            // shift of (70, 50), and a floor with nothing negative moves by (50, 50). Every
            // top-level list is then saved.
            PointF translationPoint = this.GetNegetiveXY();            
            translationPoint.X = (translationPoint.X * -1) + 50;                
            translationPoint.Y = (translationPoint.Y * -1) + 50;
            this.ApplyTanslation(translationPoint);
            this.SaveAll();
        }

        public void ApplyTanslation(PointF tanslationPoint)
        {
            // Only top-level kinds are translated; doors, windows, removed walls and other
            // children are skipped here.
            foreach (FloorObject floorObject in this.FloorObjects)
            {                                
                switch (floorObject.ObjectType)
                {                    
                    case FloorObjectType.Line:
                    case FloorObjectType.Image:
                    case FloorObjectType.DryingChamber:
                    case FloorObjectType.IrregularShape:
                    case FloorObjectType.Stairway:
                    case FloorObjectType.Text:                    
                        floorObject.ApplyTranslation(tanslationPoint);                        
                        break;

                    case FloorObjectType.RemoveWall:
                    case FloorObjectType.Door:
                    case FloorObjectType.Window:
                    default:
                        break;
                }
            }
        }
    }
}
