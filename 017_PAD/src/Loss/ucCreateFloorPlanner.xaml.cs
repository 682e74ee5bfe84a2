/*
 * Backs a sketch-pad screen where each building level has its own ink diagram, text labels and
 * background image. On Loaded a FloorPlannerModel becomes the DataContext and raises property
 * events back into this control, so a level change first offers to save the old level and then
 * reloads the canvas. Drawing tools only switch the InkCanvas editing mode or the shape type, and
 * the mouse and stroke handlers use that type to turn a free stroke into a two-point line. Save is
 * handed to the model as a delegate: it writes a JPEG of the canvas and its labels, then stores
 * the stroke data and each label. IsFloorChanged is the shared dirty flag: drawing, erasing and
 * placing labels set it, and saving or the save prompt clears it.
 */
using PredictADry.BizLogic.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml;
using ZenveTo.CommonUtils;
using ZenveTo.FloorPlanner;
using ZenveTo.FloorPlanner.ObjectClasses;
using Microsoft.Win32;
using PAD.DataAccessors;
using PAD.Mitigation;
using PredictADry.BizLogic;
using PredictADry.GlobalShare;
using PADViewModel;
using UserControl = System.Windows.Controls.UserControl;
using WPFWindow;
using ListBox = System.Windows.Controls.ListBox;
using TextBox = System.Windows.Controls.TextBox;
using ImageSource = System.Windows.Media.ImageSource;

namespace PAD.Loss
{
    /// <summary>
    /// Interaction logic for ucCreateFloorPlanner.xaml
    /// </summary>
    public partial class ucCreateFloorPlanner : UserControl, ILoss, IUpdateStatus
    {
        private const string JPG_FORMAT = ".jpg";
        private const string JPEG_FORMAT = ".jpeg";
        private const string PNG_FORMAT = ".png";
        private const string BMP_FORMAT = ".bmp";
        /// <summary>
        /// Undo and redo history of whole strokes, created lazily by the UndoStrokes and
        /// RedoStrokes properties.
        /// </summary>
        private Stack<Stroke> _undoStrokes;
        private Stack<Stroke> _redoStrokes;
        /// <summary>
        /// Preview Line or Rectangle added to the canvas children while the mouse moves; it is
        /// removed once the real stroke is collected.
        /// </summary>
        private Shape TemporaryDraw;
        /// <summary>
        /// Canvas position of the last mouse press, used as the fixed end of the preview shape.
        /// </summary>
        private Point DrawPointStart;
        /// <summary>
        /// Set on every mouse press and cleared only after a collected stroke with points has been
        /// reshaped.
        /// </summary>
        private bool IsDrawingModeStarted;
        private ZenveToFloorPlanner _floorPlanner;
        public FloorPlannerModel Model { get; set; }
        /// <summary>
        /// One-shot guard: the area description callback sets it so the AreaDescription change it
        /// causes is not written back into the same box. It is reset after every PropertyChanged
        /// event.
        /// </summary>
        bool isAreaDescriptionSet = false;

        /// <summary>
        /// FreeHand leaves collected strokes as drawn, while Line and StraightLine reduce them to
        /// two points in RecalculateStylusPoints.
        /// </summary>
        ShapeType CurrentType = ShapeType.FreeHand;

        public ucCreateFloorPlanner()
        {
            LoadSketchPad();
        }

        /// <summary>
        /// Style keys looked up later through Resources (SketchPadBackground, AnnotationStyle,
        /// AnnotationEditorStyle) are found in this merged dictionary. If GetStyleResource returns
        /// null, those lookups return null.
        /// </summary>
        private void LoadSketchPad()
        {
            InitializeComponent();
            var styleResource = Utils.GetStyleResource();
            if (styleResource != null)
                Resources.MergedDictionaries.Add(styleResource);
        }

        /// <summary>
        /// The flag is not read, so this builds the control exactly as the parameterless
        /// constructor does.
        /// </summary>
        public ucCreateFloorPlanner(bool isclassicfloorplanavailable)
        {
            LoadSketchPad();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // A new model is built on every Loaded event. The same handler name is attached to
            // PropertyChanging and to PropertyChanged, and overload resolution picks the matching
            // method for each.
            var fmodel = new FloorPlannerModel(PADDataManager.DataUtil, Loss);
            fmodel.Invoker = OnInvokeMessage;
            fmodel.UpdateWorkflowStatus = UpdateWorkflowStatus;
            fmodel.PropertyChanging += fmodel_PropertyChanged;
            fmodel.PropertyChanged += fmodel_PropertyChanged;
            DataContext = fmodel;
            this.Model = fmodel;

            createGridOfColor();
            // Reading FloorPlannerControl creates and fills the floor planner on first use, so
            // this line also does that setup.
            cboItem.ItemsSource = FloorPlannerControl.FloorObj.DefaultAreaTypes;

            // A setting of 0 applies no restriction. Any other value disables the Areas tab unless
            // it carries the IAP_HrsEditAccess flag.
            var setting = Loss.Setting;
            if (setting != 0)
            {
                if (!((Setting)setting).HasFlag(Setting.IAP_HrsEditAccess))
                    grdAreas.IsEnabled = false;
            }
            // Line tools recolour their finished stroke with SelectedColor, so it needs a value
            // before the first stroke.
            SelectedColor = Colors.Black;
            AddFloorPlannerControl();
        }

        /// <summary>
        /// Fills the equipment combo for the current level, with all equipment types and no area
        /// filter. Any failure is swallowed, and the combo keeps its previous items.
        /// </summary>
        private void ApplyEquipmentSource()
        {
            try
            {
                if (Model.CurrentLevel != null)
                {
                    var modle = new EquipmentsModel(Loss, Dispatcher, PADDataManager.DataUtil);
                    modle.CurrentEquipmentType = "All";
                    modle.CurrentAreaFilterItem = null;
                    cboEquipments.ItemsSource = modle.LoadEquipments(new ObservableCollection<EquipmentDataItem>(), Model.CurrentLevel.LevelId);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a name-to-colour map from the EQUIP_NM column, with every entry red. The user's
        /// franchise id and account are the fallback if reading them from Loss throws.
        /// Dictionary.Add throws on a duplicate name.
        /// </summary>
        private Dictionary<string, System.Windows.Media.Color> GetEquipments()
        {
            var equipmentTypeList = new Dictionary<string, System.Windows.Media.Color>();
            var fran_id = UserData.FranId;
            var franchise_account = UserData.PrimaryAccount;
            try
            {
                fran_id = Loss.FranId;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
            try
            {
                franchise_account = Loss.PrimaryAccount;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }

            var otherTypes = PADDataManager.DataUtil.CommonDataUtils.GetOtherTypes(fran_id, franchise_account);
            foreach (DataRow row in otherTypes.Rows)
            {
                var rowValue = DataBlock.GetRowValue(row, "EQUIP_NM");
                equipmentTypeList.Add(rowValue, System.Windows.Media.Colors.Red);
            }
            return equipmentTypeList;
        }

        private void fmodel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A new current area brings its own description, so the box is refreshed without
            // checking the guard.
            if (e.PropertyName.Equals("CurrentArea"))
            {
                dsAreaNote.SetText(Model.AreaDescription);
            }
            // Skips the echo when the change came from typing in the description box, then clears
            // the guard for the next event.
            if (e.PropertyName.Equals("AreaDescription") && !isAreaDescriptionSet)
                dsAreaNote.SetText(Model.AreaDescription);
            isAreaDescriptionSet = false;
        }
        /// <summary>
        /// Dirty flag for the level's diagram. It decides whether CallSave asks before a level
        /// switch or unload.
        /// </summary>
        private bool IsFloorChanged { get; set; }
        private void fmodel_PropertyChanged(object sender, System.ComponentModel.PropertyChangingEventArgs e)
        {
            // Runs on PropertyChanging, before CurrentLevel changes, so a save from here still
            // writes to the level being left.
            if (e.PropertyName.Equals("CurrentLevel"))
            {
                CallSave();
            }
            else if (e.PropertyName.Equals("CurrentNote") && !isCurrentNoteSelected)
            {
                txtNote.SetText(Model.CurrentNote);
            }
            isCurrentNoteSelected = false;
        }

        /// <summary>
        /// The flag is cleared whatever the answer, so declining drops the changes from the
        /// prompt's view until the next edit.
        /// </summary>
        private void CallSave()
        {
            if (IsFloorChanged)
            {
                if (wndMessageBox.Instance.ShowConfirm("You have an unsaved floor diagram, do you want to save it now?") == true)
                {
                    SaveCurrentImage_Click(icMainImage, null);
                }
            }
            IsFloorChanged = false;
        }
        /// <summary>
        /// Clears everything tied to the previous level (strokes, labels, background bytes and
        /// equipment list) before it loads the new level's saved stroke data.
        /// </summary>
        private void OnLevelSelected()
        {
            icMainImage.Strokes.Clear();
            var removelist = new ObservableCollection<ImageAnnotation>();

            // Labels are gathered into a separate list and then removed, because removing from
            // CurrentAnnotations while enumerating it would throw.
            foreach (var item in this.Model.CurrentAnnotations)
            {
                item.Delete();
                removelist.Add(item);
            }

            foreach (var item in removelist)
                Model.CurrentAnnotations.Remove(item);

            Model.BackgroundImageBytes = BackgroundImage = null;
            // Resets the background to the default sketch-pad brush; a stored image, if any,
            // replaces it further down.
            icMainImage.Background = Resources["SketchPadBackground"] as Brush;
            ApplyEquipmentSource();
            // Nothing more is loaded unless the level has stroke data in at least one of its two
            // forms. Labels and the background image are also read only inside this branch.
            if (Model != null && Model.CurrentLevel != null && Model.CurrentLevel.Stroke != null &&
                        (!String.IsNullOrEmpty(Model.CurrentLevel.Stroke.Data) || !String.IsNullOrEmpty(Model.CurrentLevel.Stroke.DataXml)))
            {
                InkCanvas tink = null;
                string data = String.Empty;
                try
                {
                    // DataXml is preferred. Its escaped angle brackets are turned back into markup
                    // before Utils.DeSerialize fills a scratch InkCanvas. A failure is logged and
                    // handled by the fallback below only if data ended up empty.
                    data = Model.CurrentLevel.Stroke.DataXml;
                    data = data.Replace("&lt;", "<").Replace("&gt;", ">");
                    tink = new InkCanvas();
                    Utils.DeSerialize(data, tink);
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                // Falls back to the older Data form, which is XAML for a whole InkCanvas (as
                // XamlWriter.Save writes it in Save) loaded back with XamlReader.
                if (String.IsNullOrEmpty(data))
                {
                    data = Model.CurrentLevel.Stroke.Data;
                    var stringReader = new StringReader(data);
                    var xmlreader = XmlReader.Create(stringReader);
                    tink = (InkCanvas)XamlReader.Load(xmlreader);
                }
                // The visible canvas is laid out to the scratch canvas's desired size before the
                // strokes are copied onto it.
                icMainImage.Measure(tink.DesiredSize);
                icMainImage.Arrange(new Rect(tink.DesiredSize));
                foreach (Stroke strk in tink.Strokes)
                    icMainImage.Strokes.Add(strk);

                // Saved labels for this job and level are rebuilt as ImageAnnotation objects on
                // the canvas.
                var annotations = new Annotations(Loss.GlobalId, Model.CurrentLevel.LevelId, PADDataManager.DataUtil.DBFactory);
                foreach (var ann in annotations)
                {
                    AddAnnotation(icMainImage, ann);
                }

                if (Model.CurrentLevel.Stroke.BackgroundImage != null)
                {
                    // The stored background bytes are decoded into a BitmapImage and shown as the
                    // canvas background brush.
                    var ms = new MemoryStream(Model.CurrentLevel.Stroke.BackgroundImage);
                    BitmapImage originalImage = new BitmapImage();
                    originalImage.BeginInit();
                    originalImage.StreamSource = ms;
                    originalImage.EndInit();
                    icMainImage.Background = new ImageBrush(originalImage);
                }
            }
        }

        public PredictADry.BizLogic.Loss Loss { get; set; }

        public Action<LicenceOptions, bool> LicenceException { get; set; }

        public event InvokeMessageDelegate InvokeMessage;

        /// <summary>
        /// Forwards status text to whoever subscribed to InvokeMessage; with no subscriber the
        /// message is dropped.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (InvokeMessage != null)
                this.InvokeMessage(message, sensitivity);
        }

        private void AddAnnotation(InkCanvas currentInk, Annotation annotation)
        {
            // Shifted 4 units up and left, the same offset applied to a label placed by a mouse
            // click.
            Point imageAnnotationPosition = new Point(annotation.Row.AnnotationPointX, annotation.Row.AnnotationPointY);
            imageAnnotationPosition.Offset(-4, -4);

            Style defaultAnnotationStyle = Resources["AnnotationStyle"] as Style;
            Style selectedAnnotationStyle = Resources["AnnotationEditorStyle"] as Style;

            // ImageAnnotation.Create is given the stored AnnotationId so that a later save updates
            // this label instead of adding a new one.
            ImageAnnotation ia = ImageAnnotation.Create(annotation.AnnotationId, currentInk, imageAnnotationPosition, defaultAnnotationStyle, selectedAnnotationStyle);
            ia.Text = annotation.Text;
            Model.CurrentAnnotations.Add(ia);
        }

        public bool IsTextMode
        {
            get;
            set;
        }

        /// <summary>
        /// Each tool radio carries its InkCanvasEditingMode in Tag. Text uses None, so clicks are
        /// not taken as ink and reach icMainImage_MouseLeftButtonDown. Choosing any of these tools
        /// also ends Line or StraightLine mode.
        /// </summary>
        private void rad_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rad = sender as RadioButton;
            IsTextMode = false;
            CurrentType = ShapeType.FreeHand;
            icMainImage.EditingMode = (InkCanvasEditingMode)rad.Tag;
            if (rad.ToolTip.Equals("Text"))
            {
                IsTextMode = true;
            }
        }

        public DrawingAttributes CurrentAttributes { get; set; }

        /// <summary>
        /// Builds new DrawingAttributes rather than changing the current ones, copying the colour
        /// and highlighter setting. Width and height both take the chosen value, and the eraser is
        /// five times larger: a width of 3 gives a 15 by 15 eraser.
        /// </summary>
        private void cmbWidth_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var attrs = new DrawingAttributes();
            double width = Convert.ToDouble(cmbWidth.SelectedItem);
            double height = Convert.ToDouble(cmbWidth.SelectedItem);
            attrs.Width = width;
            attrs.Height = height;
            attrs.Color = icMainImage.DefaultDrawingAttributes.Color;
            attrs.IsHighlighter = icMainImage.DefaultDrawingAttributes.IsHighlighter;
            icMainImage.DefaultDrawingAttributes = attrs;
            icMainImage.EraserShape = new RectangleStylusShape(width * 5, height * 5);
            // The canvas shows a new EraserShape only after EditingMode changes, so the mode is
            // switched to None and back.
            var mode = icMainImage.EditingMode;
            icMainImage.EditingMode = InkCanvasEditingMode.None;
            icMainImage.EditingMode = mode;
            CurrentAttributes = attrs;
        }
        /// <summary>
        /// Uses reflection to list every public static property of Brushes and adds one clickable
        /// Border per named brush to the popup grid.
        /// </summary>
        private void createGridOfColor()
        {
            // Create Grid of Colors
            var colr = typeof(Brushes).GetProperties(BindingFlags.Static | BindingFlags.Public);
            for (var i = 0; i < colr.Length; i++)
            {
                var br = new Border();
                br.Background = (SolidColorBrush)colr[i].GetValue(null, null);
                br.BorderBrush = Brushes.Transparent;
                br.MouseDown += ColorPicker_MouseDown;
                ugColors.Children.Add(br);
            }
        }

        private Color SelectedColor { get; set; }
        private void ColorPicker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the clicked swatch with a black border and makes its colour the ink colour.
            // Unchecking the toggle closes the popup through the two-way IsOpen binding.
            try
            {
                var colorB = sender as Border;
                colorB.BorderBrush = new SolidColorBrush(Colors.Black);
                colorB.BorderThickness = new Thickness(1);
                var colorBr = (SolidColorBrush)colorB.Background;
                SelectedColor = colorBr.Color;
                icMainImage.DefaultDrawingAttributes.Color = colorBr.Color;
                tbtnselectedColor.Background = new SolidColorBrush(icMainImage.DefaultDrawingAttributes.Color);
                tbtnselectedColor.IsChecked = false;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// Called by the model with the image path, and returns that path, or an empty string after
        /// showing an error. The file is written only when the path passes
        /// Whitelist_Path_Validation and already exists; FileMode.Create then overwrites it.
        /// </summary>
        private string Save(string img)
        {
            //  Basically, I put the scrollviewer scroll to home.
            //   Because, when the scrollviewer has position, then I convert the inkcanvas to bitmap
            //   The bitmap will be blurred.... dunno why

            //  so, what I do, remember the current position of the scroll viewer. 
            //  Then, set it to home..
            //  after the Bitmap cached is done, then I restore the scroll viewer to previous position
            var fliedX = svDrawingPane.HorizontalOffset;
            // The scroll position is moved to the top-left before rendering and restored
            // afterwards, because rendering while scrolled gave a blurred bitmap.
            svDrawingPane.ScrollToHome();
            var fliedY = svDrawingPane.VerticalOffset;
            svDrawingPane.ScrollToLeftEnd();
            int marginLeft = Convert.ToInt32(icMainImage.Margin.Left);
            int marginTop = Convert.ToInt32(icMainImage.Margin.Top);
            try
            {
                var filename = img;
                if (PADDataManager.DataUtil.CommonDataUtils.Whitelist_Path_Validation(filename))
                {
                    if (File.Exists(filename))
                    {
                        using (var fs = new FileStream(System.IO.Path.GetFullPath(filename), FileMode.Create, FileAccess.Write))
                        {
                            int width = (int)icMainImage.ActualWidth;
                            int height = (int)icMainImage.ActualHeight;

                            // Renders the bordered canvas at its current size, then draws every
                            // label's text on top in 12-point black Arial at the label's position,
                            // so labels appear in the JPEG.
                            var bmp = new RenderTargetBitmap(width, height, 0d, 0d, PixelFormats.Default);
                            bmp.Render(brdMainImage);

                            DrawingVisual drvToolTips = new DrawingVisual();
                            DrawingContext dc = drvToolTips.RenderOpen();
                            foreach (ImageAnnotation annotation in Model.CurrentAnnotations)
                            {
                                FormattedText text = new FormattedText(annotation.Text, Thread.CurrentThread.CurrentCulture,
                                                                    System.Windows.FlowDirection.LeftToRight, new Typeface("Arial"), 12, Brushes.Black);
                                dc.DrawText(text, annotation.ImageAnnotationPosition);
                            }
                            dc.Close();
                            bmp.Render(drvToolTips);

                            var encoder = new JpegBitmapEncoder();

                            encoder.Frames.Add(BitmapFrame.Create(bmp));
                            encoder.Save(fs);

                            fs.Close();

                            // restore the scroll back
                            svDrawingPane.ScrollToHorizontalOffset(fliedX);
                            svDrawingPane.ScrollToVerticalOffset(fliedY);

                            // The background is removed while the canvas is serialized so that the
                            // XAML copy holds no image brush. The image travels separately as the
                            // BackgroundImage bytes and is put back afterwards.
                            var brs = icMainImage.Background;
                            icMainImage.Background = null;
                            try
                            {
                                // Two forms are saved: the full canvas XAML as DataXml, which
                                // OnLevelSelected reads first, and Utils.Serialize output (the
                                // strokes only) as Data, the fallback.
                                string sxml = Utils.Serialize(icMainImage.Strokes, icMainImage.ActualWidth, icMainImage.ActualHeight);
                                var data = sxml;
                                string xml = XamlWriter.Save(icMainImage);
                                Model.SaveFloorPlan(data, xml, BackgroundImage);
                            }
                            catch (Exception ex)
                            {
                                ex.LogThis();
                                icMainImage.Background = brs;
                                throw;
                            }
                            icMainImage.Background = brs;

                            // Each label is saved as a record for the job and level. A label
                            // created with an empty id gets the id from the database once the
                            // record exists, so the next save updates it.
                            foreach (ImageAnnotation annotation in Model.CurrentAnnotations)
                            {
                                var dba = new PredictADry.BizLogic.Annotation(annotation.AnnotationId, PADDataManager.DataUtil.DBFactory);
                                dba.Text = annotation.Text;
                                dba.PositionX = annotation.ImageAnnotationPosition.X;
                                dba.PositionY = annotation.ImageAnnotationPosition.Y;
                                dba.LossId = Loss.GlobalId;
                                dba.LevelId = Model.CurrentLevel.LevelId;
                                dba.Save();
                                if (dba.IsExists)
                                    annotation.AnnotationId = dba.AnnotationId;
                            }
                        }
                    }
                }
                return img;
            }
            catch (Exception ex)
            {
                wndMessageBox.Instance.ShowError(this, ex.Message);
                return string.Empty;
            }
        }

        private void SaveCurrentImage_Click(object sender, RoutedEventArgs e)
        {
            // Also called by CallSave with null arguments. The model calls Save with the target
            // path; once it has saved, the dirty flag is cleared and the info message is posted.
            if (Model != null)
            {
                Model.BackgroundImageBytes = BackgroundImage;
                if (!Model.SaveCurrentImage(Save))
                    return;
                IsFloorChanged = false;
                OnInvokeMessage("Floor saved successfully", MessageSensitivity.Info);
            }
        }

        private void icMainImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the Text tool places labels; a plain click in any other mode does nothing here.
            if (!IsTextMode) return;
            {
                var ink = sender as InkCanvas;
                Point p = e.GetPosition(ink);
                p.Offset(-4, -4);

                Style defaultAnnotationStyle = Resources["AnnotationStyle"] as Style;
                Style selectedAnnotationStyle = Resources["AnnotationEditorStyle"] as Style;

                ImageAnnotation ia = ImageAnnotation.Create(string.Empty, ink, p, defaultAnnotationStyle, selectedAnnotationStyle);

                // Status holds the Tag of the last combo used: "A" labels with the area name, and
                // "E" labels with the equipment name and that type's colour. Any other value
                // leaves the label text empty.
                switch (Status)
                {
                    case "A":
                        ia.Text = Convert.ToString(cboItem.SelectedItem);
                        // Setting SelectedItem to null raises cboItem_SelectionChanged again. It
                        // re-checks the Text tool and keeps Status as this combo's tag, so another
                        // click adds another label from the same combo.
                        cboItem.SelectedItem = null;
                        break;
                    case "E":
                        var equipment = cboEquipments.SelectedItem as EquipmentDataItem;
                        if (equipment != null)
                        {
                            ia.Text = equipment.EquipmentName;
                            var le = new LossEquipments(PADDataManager.DataUtil);
                            // The colour code comes from the equipment's type. If ColorConverter
                            // cannot parse it, the error is logged and the label keeps its default
                            // background.
                            string color = le.GetEquipmentColorCode(equipment.EnumerationType.ToString());
                            try
                            {
                                Color colo = (Color)ColorConverter.ConvertFromString(color);
                                ia.BackgroundBrush = new SolidColorBrush(colo);
                            }
                            catch (Exception ex)
                            {
                                ex.LogThis();
                            }

                            cboEquipments.SelectedItem = null;
                        }
                        break;
                }
                Model.CurrentAnnotations.Add(ia);
                IsFloorChanged = true;
            }
        }

        private void lstLevels_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Level changes that happen before the canvas has loaded do not redraw it. The Sketch
            // Pad tab is always brought forward.
            if (IsImageLoaded)
                this.OnLevelSelected();
            tcSourceLoss.SelectedIndex = 0;
        }

        public Stack<Stroke> UndoStrokes
        {
            get
            {
                _undoStrokes = _undoStrokes ?? new Stack<Stroke>();
                return _undoStrokes;
            }
        }
        public Stack<Stroke> RedoStrokes
        {
            get
            {
                _redoStrokes = _redoStrokes ?? new Stack<Stroke>();
                return _redoStrokes;
            }
        }

        /// <summary>
        /// The stack holds at most eleven strokes: with eleven held, the oldest one drops out before
        /// the new one is pushed.
        /// </summary>
        public void AddUndoStroke(Stroke currentStroke)
        {
            if (UndoStrokes.Count > 10)
                _undoStrokes = new Stack<Stroke>(UndoStrokes.Take(10).Reverse());
            UndoStrokes.Push(currentStroke);
        }
        /// <summary>
        /// Pushes onto the redo stack with the same eleven-entry limit as AddUndoStroke.
        /// </summary>
        public void DeleteUndoStroke(Stroke currentStroke)
        {
            if (RedoStrokes.Count > 10)
                _redoStrokes = new Stack<Stroke>(RedoStrokes.Take(10).Reverse());
            RedoStrokes.Push(currentStroke);
        }

        public Stroke CurrentStroke { get; set; }
        public bool StrokeCollectionStarted { get; set; }

        public StylusPoint StartStylusPoint
        {
            get;
            set;
        }


        /// <summary>
        /// The InkCanvas has already added the stroke. Without a selected level, only an error
        /// message is posted, and the stroke is neither tracked for undo nor marked as a change.
        /// </summary>
        private void icMainImage_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            if (lstLevels.SelectedItem == null)
            {
                this.OnInvokeMessage("Level not found", MessageSensitivity.Error);
                return;
            }
            // Only strokes that began with a mouse press in this control are reshaped. Reshaping
            // also replaces the light-grey preview colour with SelectedColor.
            if (IsDrawingModeStarted)
            {
                CurrentStroke = CurrentStroke ?? e.Stroke;
                if (CurrentStroke.StylusPoints.Count > 0)
                {
                    StartStylusPoint = CurrentStroke.StylusPoints[0];
                    RecalculateStylusPoints(e.Stroke, SelectedColor);
                    IsDrawingModeStarted = false;
                }
            }
            // The preview shape is no longer needed once the real stroke exists.
            if (TemporaryDraw != null)
            {
                if (icMainImage.Children.Contains(TemporaryDraw))
                    icMainImage.Children.Remove(TemporaryDraw);
                TemporaryDraw = null;
            }
            IsFloorChanged = true;
            AddUndoStroke(e.Stroke);
        }

        private void rad_RedoClick(object sender, RoutedEventArgs e)
        {
            // The property is never null. Popping an empty stack throws InvalidOperationException,
            // which is logged, so redo with nothing to redo does nothing.
            if (RedoStrokes != null)
            {
                try
                {
                    var stroke = RedoStrokes.Pop();
                    icMainImage.Strokes.Add(stroke);
                    UndoStrokes.Push(stroke);
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
            }
        }

        private void rad_UndoClick(object sender, RoutedEventArgs e)
        {
            // Undo with an empty stack throws inside the try block and is only logged. An undone
            // stroke moves to the redo stack.
            if (UndoStrokes != null)
            {
                try
                {
                    var stroke = UndoStrokes.Pop();
                    icMainImage.Strokes.Remove(stroke);
                    RedoStrokes.Push(stroke);
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
            }
        }

        /// <summary>
        /// Keeps the first point and puts a new end point after it. StraightLine snaps to the
        /// larger axis: start (10,20) and end (50,28) give 40 ≥ 8, so the end becomes (50,20), a
        /// horizontal line. Line keeps the real end point. FreeHand only gets the colour. Strokes
        /// of one point are left alone.
        /// </summary>
        private void RecalculateStylusPoints(Stroke stroke, Color currentColor)
        {
            if (stroke.StylusPoints.Count <= 1)
                return;
            double x1 = stroke.StylusPoints[0].X;
            double y1 = stroke.StylusPoints[0].Y;
            double x2 = stroke.StylusPoints[stroke.StylusPoints.Count - 1].X;
            double y2 = stroke.StylusPoints[stroke.StylusPoints.Count - 1].Y;
            SelectedStroke = stroke;
            stroke.DrawingAttributes.Color = currentColor;
            switch (CurrentType)
            {
                case ShapeType.StraightLine:
                    if (Math.Abs(x1 - x2) >= Math.Abs(y1 - y2))
                        y2 = y1;
                    else
                        x2 = x1;
                    ClearJunkPoints(stroke);
                    var pt = new StylusPoint(x2, y2);
                    stroke.StylusPoints.Add(pt);
                    break;
                case ShapeType.Line:
                    ClearJunkPoints(stroke);
                    pt = new StylusPoint(x2, y2);
                    stroke.StylusPoints.Add(pt);
                    break;

            }

        }
        /// <summary>
        /// Removes every point after the first. The first is kept because a stroke's StylusPoints
        /// collection may not become empty.
        /// </summary>
        private void ClearJunkPoints(Stroke stroke)
        {
            var removelist = new List<StylusPoint>();
            for (var i = 1; i < stroke.StylusPoints.Count; i++)
                removelist.Add(stroke.StylusPoints[i]);
            foreach (var r in removelist)
                stroke.StylusPoints.Remove(r);
        }

        /// <summary>
        /// Line mode draws with ink, and the collected stroke is then cut down to its first and
        /// last point.
        /// </summary>
        private void radLine_Click(object sender, RoutedEventArgs e)
        {
            var rad = sender as RadioButton;
            IsTextMode = false;
            CurrentType = ShapeType.Line;
            icMainImage.EditingMode = InkCanvasEditingMode.Ink;
        }

        /// <summary>
        /// Like Line, but the end point snaps so that the line is horizontal or vertical.
        /// </summary>
        private void radStLine_Click(object sender, RoutedEventArgs e)
        {
            var rad = sender as RadioButton;
            IsTextMode = false;
            CurrentType = ShapeType.StraightLine;
            icMainImage.EditingMode = InkCanvasEditingMode.Ink;
        }

        public Stroke SelectedStroke
        {
            get;
            set;
        }
        /// <summary>
        /// Runs for every mouse press, whatever tool is active. The ink turns light grey so the
        /// stroke being drawn looks like a draft until RecalculateStylusPoints recolours it.
        /// </summary>
        private void icMainImage_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            DrawPointStart = e.GetPosition(icMainImage);
            icMainImage.DefaultDrawingAttributes.Color = Colors.LightGray;
            IsDrawingModeStarted = true;
        }

        private void icMainImage_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {

            // Updates the preview from the pressed point to the current point on each move.
            // StraightLine snaps with the same larger-axis rule as RecalculateStylusPoints, so the
            // preview matches the final stroke.
            if (IsDrawingModeStarted)
            {
                Point drawPoint = e.GetPosition(icMainImage);
                switch (CurrentType)
                {
                    case ShapeType.Line:
                        if (TemporaryDraw == null)
                        {
                            TemporaryDraw = new Line();
                            icMainImage.Children.Add(TemporaryDraw);
                        }
                        var mline = TemporaryDraw as Line;
                        mline.Stroke = Brushes.Black;
                        mline.StrokeThickness = 3;
                        mline.X1 = DrawPointStart.X;
                        mline.X2 = drawPoint.X;
                        mline.Y1 = DrawPointStart.Y;
                        mline.Y2 = drawPoint.Y;
                        Canvas.SetLeft(mline, DrawPointStart.X);
                        Canvas.SetTop(mline, DrawPointStart.Y);
                        break;
                    case ShapeType.StraightLine:
                        if (TemporaryDraw == null)
                        {
                            TemporaryDraw = new Line();
                            icMainImage.Children.Add(TemporaryDraw);
                        }

                        var sline = TemporaryDraw as Line;

                        double sx1 = DrawPointStart.X;
                        double sx2 = drawPoint.X;
                        double sy1 = DrawPointStart.Y;
                        double sy2 = drawPoint.Y;

                        if (Math.Abs(sx1 - sx2) >= Math.Abs(sy1 - sy2))
                            sy2 = sy1;
                        else
                            sx2 = sx1;
                        sline.Stroke = Brushes.Black;
                        sline.StrokeThickness = 3;
                        sline.X1 = sx1;
                        sline.X2 = sx2;
                        sline.Y1 = sy1;
                        sline.Y2 = sy2;
                        Canvas.SetLeft(sline, DrawPointStart.X);
                        Canvas.SetTop(sline, DrawPointStart.Y);
                        break;
                    case ShapeType.Rectangle:
                        if (TemporaryDraw == null)
                        {
                            TemporaryDraw = new System.Windows.Shapes.Rectangle();
                            icMainImage.Children.Add(TemporaryDraw);
                        }
                        // The rectangle's size comes from the absolute distance on each axis, and
                        // it is placed at the pressed point, so it grows to the right and
                        // downward.
                        var height = Math.Abs(DrawPointStart.Y - drawPoint.Y);
                        var width = Math.Abs(DrawPointStart.X - drawPoint.X);
                        var mrect = TemporaryDraw as Rectangle;
                        mrect.Stroke = Brushes.Black;
                        mrect.StrokeThickness = 3;

                        mrect.Height = height;
                        mrect.Width = width;
                        mrect.Margin = new Thickness(DrawPointStart.X, DrawPointStart.Y, 0, 0);
                        Canvas.SetLeft(mrect, DrawPointStart.X);
                        Canvas.SetTop(mrect, DrawPointStart.Y);
                        break;
                }
            }
        }

        /// <summary>
        /// One-shot guard: set by the note box callback so that the CurrentNote change it causes is
        /// not copied back into the note box.
        /// </summary>
        bool isCurrentNoteSelected = false;

        private void ucDescriptionBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Tag must hold the FloorWall being edited. Any other Tag leaves fw null, and the
                // exception is logged.
                var uc = sender as ucDescriptionBox;
                PADViewModel.FloorPlanner.FloorWall fw = uc.Tag as PADViewModel.FloorPlanner.FloorWall;
                fw.Description = uc.GetText();

            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void tbtnToggle_Click(object sender, RoutedEventArgs e)
        {
        }

        private void tcSourceLoss_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 2 is the Floor Planner tab.
            if (tcSourceLoss.SelectedIndex == 2)
            {
                OnFloorPlannerTabSelected();
            }
        }

        public bool IsImageLoaded { get; set; }

        private void icMainImage_Loaded(object sender, RoutedEventArgs e)
        {
            // Lets lstLevels_SelectionChanged know the canvas can be redrawn.
            IsImageLoaded = true;
        }

        public Action<UIElement> LoadFloorPlanClassic
        {
            get;
            set;
        }
        private void btnClassicFloor_Click(object sender, RoutedEventArgs e)
        {
            // The host supplies this callback. When it is not set, the button does nothing.
            if (LoadFloorPlanClassic != null)
                this.LoadFloorPlanClassic(new Mitigation.ucFloorPlanner());
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Offers to save unsaved drawing, then copies the planner's desiccant setting back to
            // the shared data utility. _floorPlanner was created during Loaded.
            this.CallSave();
            PADDataManager.DataUtil.CommonDataUtils.IsDehuTypeDesiccant = _floorPlanner.FloorObj.IsDesiccantRecommendation;
        }

        private void ucDescriptionBox_ChangedCallBack(object sender, TextChangedEventArgs e)
        {
            try
            {
                var uc = sender as ucDescriptionBox;
                FloorPlannerModel fpm = uc.Tag as FloorPlannerModel;
                // The guard is set before the model is updated, so the PropertyChanged that
                // follows does not overwrite the text being typed.
                isAreaDescriptionSet = true;
                fpm.AreaDescription = uc.GetText();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void txtNote_ChangedCallBack(object sender, TextChangedEventArgs e)
        {
            try
            {
                var uc = sender as ucDescriptionBox;
                FloorPlannerModel fpm = uc.Tag as FloorPlannerModel;
                isCurrentNoteSelected = true;
                fpm.CurrentNote = uc.GetText();
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        /// <summary>
        /// "A" or "E", copied from the Tag of whichever item combo changed last.
        /// </summary>
        private string Status { get; set; }

        private void cboItem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Choosing an area or equipment item switches to the Text tool, so the next click on
            // the canvas places it as a label.
            var cbo = sender as ComboBox;
            radText.IsChecked = true;
            this.Status = cbo.Tag as string;
            rad_Click(radText, null);
        }

        private void icMainImage_StrokeErased(object sender, RoutedEventArgs e)
        {
            IsFloorChanged = true;
        }

        /// <summary>
        /// Handles both Expanded and Collapsed. The tab area is fixed at 1000 wide when the Levels
        /// panel is closed and 780 when it is open. tcSourceLoss is null until the XAML parser has
        /// created it, so an early call returns.
        /// </summary>
        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            if (tcSourceLoss == null)
                return;
            var exp = sender as Expander;
            if (!exp.IsExpanded)
            {
                tcSourceLoss.MaxWidth = tcSourceLoss.MinWidth = tcSourceLoss.Width = 1000;
            }
            else
            {
                tcSourceLoss.MaxWidth = tcSourceLoss.MinWidth = tcSourceLoss.Width = 780;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Only the typed level name is passed to the model; the note box is not read here.
            Model.TempLevelName = cboLevels.Text;

        }

        private void btnAddLevel_Click(object sender, RoutedEventArgs e)
        {
            cboLevels.Text = string.Empty;
            txtNote.Text = string.Empty;
        }

        private void btnEditLevel_Click(object sender, RoutedEventArgs e)
        {
            // Throws if no level is current, since CurrentLevel is read without a null check.
            cboLevels.Text = Model.CurrentLevel.LevelName;
            txtNote.Text = Model.CurrentLevel.LevelDescription;
        }



        public ZenveToFloorPlanner FloorPlannerControl
        {
            get
            {
                // Creates the planner once and gives it the database factory, the active
                // dehumidifiers and air scrubbers for the current loss's franchise, and the
                // desiccant setting. Later calls return the same instance. If setup throws, the
                // error is logged and the instance as it stands, possibly null, is returned.
                try
                {
                    if (this._floorPlanner == null)
                    {
                        this._floorPlanner = new ZenveToFloorPlanner();
                        this._floorPlanner.FloorObj.DbFactory = PADDataManager.DataUtil.DBFactory;
                        this._floorPlanner.FloorObj.DehumidifierList = PADDataManager.DataUtil.ChamberUtil.GetActiveDehumidifiers(PADDataManager.DataUtil.LossExplorer.CurrentLoss.FranId).Table;
                        this._floorPlanner.FloorObj.AirScrubberList = PADDataManager.DataUtil.ChamberUtil.GetActiveAirScrubbers(PADDataManager.DataUtil.LossExplorer.CurrentLoss.FranId).Table;
                        this._floorPlanner.FloorObj.IsDesiccantRecommendation = PADDataManager.DataUtil.CommonDataUtils.IsDehuTypeDesiccant;
                        this._floorPlanner.PopulateShapes();
                        PopulateOtherTypes(this._floorPlanner);
                        this._floorPlanner.HideMenus();
                    }
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
                return _floorPlanner;
            }
            set
            {
                _floorPlanner = value;
            }
        }

        /// <summary>
        /// Get Other Types (Equipment Types)
        /// </summary>
        /// <param name="floorplanner"></param>
        private void PopulateOtherTypes(ZenveToFloorPlanner floorplanner)
        {
            // Adds every other-equipment type for the loss's franchise and the user's primary
            // account to the planner's OtherTypes list, creating the list if needed, then has the
            // planner add its air scrubber type and other images.
            var fran_id = Loss.FranId;
            var franchise_account = UserData.PrimaryAccount;
            var otherTypes = PADDataManager.DataUtil.CommonDataUtils.GetOtherEquipmentTypes(fran_id, franchise_account);
            floorplanner.OtherTypes = floorplanner.OtherTypes ?? new List<string>();
            floorplanner.FloorObj.OtherTypesTable = PADDataManager.DataUtil.CommonDataUtils.GetOtherTypes(fran_id, franchise_account);
            foreach (var rowValue in otherTypes)
            {
                floorplanner.OtherTypes.Add(rowValue);
            }
            floorplanner.AddAirscrubberType();
            floorplanner.AddOtherImages();
        }

        private void AddFloorPlannerControl()
        {
            floorPlannerContainer.Child = FloorPlannerControl;
        }


        private void OnFloorPlannerTabSelected()
        {
            if (Model.CurrentLevel != null)
            {
                // The view id is the level id with "_VO" added, so level 7 opens as "7_VO". The
                // message is shown even when no level is selected.
                string clientId = string.Concat(Model.CurrentLevel.LevelId, "_VO");
                FloorPlannerControl.FloorObj.Create(clientId);
            }
            OnInvokeMessage("No actual alterations in area will be made if you create or edit any area from here. It is for viewing purpose", MessageSensitivity.Info);
        }

        /// <summary>
        /// Raw bytes of the background imported on the current level. The import button sets it, a
        /// level change clears it, and Save passes it to the model together with the strokes.
        /// </summary>
        byte[] BackgroundImage { get; set; }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            // The image is shown straight from the chosen file, and the same file is read into
            // bytes so it can be stored with the level.
            dlg.Filter = "Image Files|*.jpg;*.png;*.bmp|All Files|*.*";
            dlg.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (dlg.ShowDialog() == true)
            {
                ImageSource imgSource = new BitmapImage(new Uri(dlg.FileName));
                ImageBrush ib = new ImageBrush(imgSource);
                icMainImage.Background = ib;
                byte[] bytes = ReadFile(dlg.FileName);
                this.BackgroundImage = bytes;
            }
        }
        /// <summary>
        /// Reads the whole file into one array sized from FileInfo.Length.
        /// </summary>
        byte[] ReadFile(string sPath)
        {
            byte[] data = null;
            FileInfo fInfo = new FileInfo(sPath);
            long numBytes = fInfo.Length;
            using (FileStream fStream = new FileStream(sPath, FileMode.Open, FileAccess.Read))
            {
                BinaryReader br = new BinaryReader(fStream);
                data = br.ReadBytes((int)numBytes);
            }
            return data;
        }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // The Open Floor Planner button only hides the Classic Floor Planner button.
            btnClassicFloor.Visibility = Visibility.Collapsed;
        }

        public Action UpdateWorkflowStatus { get; set; }



        /// <summary>
        /// Runs the host's workflow-status callback when one is set.
        /// </summary>
        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
                this.UpdateWorkflowStatus();
        }

        public ucLossExplorer LossModule
        {
            get;
            set;
        }

        public Action<string> LoadContentMethod
        {
            get;
            set;
        }
    }
}
