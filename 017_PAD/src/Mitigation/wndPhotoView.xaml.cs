/*
 * Shows one stored picture as the background of an ink canvas, lets the user draw strokes and type
 * over it, and writes the flattened result back to disk. Loading goes through loadImag, which
 * sizes the canvas to the bitmap, lays a transparent rich text box over it and fills the notes
 * box. The toolbar radio buttons switch the canvas editing mode and swap between the ink and text
 * toolbars. Save renders the canvas to one bitmap and encodes it, in the format named by the
 * source file's extension, both to saveLocation and to a numbered copy under DUMMYPath; it then
 * stores the notes with coordinates and reloads that copy, so further annotation starts on the
 * flattened image. The six-argument constructor supplies the image fields that WindowLoaded and
 * Save read, while isEditPicture, SaveClickCount and the lazily built ImageText are shared by
 * loading, saving and closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Ink;
using System.IO;
using System.Speech.Synthesis;
using WPFWindow;
using System.Reflection;
using System.Windows.Documents;
using PADViewModel.Security;
using PredictADry.BizLogic;
using System.Linq;

namespace PAD.Mitigation
{
    /// <summary>
    /// Interaction logic for wndPhotoView.xaml
    /// </summary>
    public partial class wndPhotoView : Window
    {
        /// <summary>
        /// Upper-case extension names matched against the source file's extension in Save; the
        /// JPG/JPEG and TIF/TIFF pairs each share one encoder branch.
        /// </summary>
        public const string JPG_FORMAT = "JPG";
        public const string JPEG_FORMAT = "JPEG";
        public const string BMP_FORMAT = "BMP";
        public const string PNG_FORMAT = "PNG";
        public const string GIF_FORMAT = "GIF";
        public const string TIF_FORMAT = "TIF";
        public const string TIFF_FORMAT = "TIFF";

        /// <summary>
        /// Folder that receives the numbered working copy written by each save; the six-argument
        /// constructor creates it when it is absent.
        /// </summary>
        public string DUMMYPath = @"C:\My Documents\DUMMY\";

        /// <summary>
        /// Last color swatch clicked, kept so its highlight border can be removed when another
        /// swatch is chosen.
        /// </summary>
        private Border previousElement = null;
        private Canvas _bgScreen = null;
        private RichTextBox _rchTextBox = null;
        private string _currentInkMode;
        private string _textstring;
        private string _imageguid;
        private string _imagelocation;
        private string _savelocation;
        private string _imgname;
        private int _saveclick;
        private bool _isedit;
        private double _mainWindowWorkingWidth = 800;
        private double _mainWindowWorkingHeight = 600;

        #region Properties

        /// <summary>
        /// Gets or sets  EditPicture flag
        /// </summary>
        private bool isEditPicture
        {
            get { return _isedit; }
            // Setting the flag only ever disables the stroke buttons, and only while the canvas
            // holds no strokes; enabling them is left to the stroke and selection handlers.
            set
            {
                _isedit = value;

                if (this.icDrawingPane.Strokes.Count == 0)
                {
                    this.btnNew.IsEnabled = false;
                    this.btnCut.IsEnabled = false;
                    this.btnCopy.IsEnabled = false;
                    this.btnPaste.IsEnabled = false;
                    this.btnDelete.IsEnabled = false;
                    this.btnSelectAll.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets SaveClick flag
        /// </summary>
        private int SaveClickCount
        {
            // Starts at 0, becomes 1 in the six-argument constructor and grows by one after each
            // confirmed save in ApplyChanges, so working copy names differ per save, e.g.
            // imageName "IMG" gives IMG1, then IMG2.
            get { return _saveclick; }
            set { _saveclick = value; }
        }
        public string imageName
        {
            get { return _imgname; }
            set { _imgname = value; }
        }

        /// <summary>
        /// Gets or sets the image identifier
        /// </summary>
        public string imageGuid
        {
            get { return _imageguid; }
            set { _imageguid = value; }
        }

        /// <summary>
        /// Gets or sets the image location value
        /// </summary>
        public string imageLocation
        {
            get { return _imagelocation; }
            set { _imagelocation = value; }
        }

        /// <summary>
        /// Gets or sets the save location value
        /// </summary>
        public string saveLocation
        {
            get { return _savelocation; }
            set { _savelocation = value; }
        }

        /// <summary>
        /// Gets or sets the string value
        /// </summary>
        public string LineText
        {
            get { return _textstring; }
            set { _textstring = value; }
        }
        /// <summary>
        /// Gets or sets the In Mode status
        /// </summary>
        public string CurrentInkMode
        {
            get { return _currentInkMode; }
            set { _currentInkMode = value; }
        }
        public Canvas bgScreen
        {
            get
            {
                return this._bgScreen;
            }
            set
            {
                this._bgScreen = value;
            }
        }

        /// <summary>
        /// Gets or sets the Text Value
        /// </summary>
        public RichTextBox ImageText
        {
            get
            {
                // Built once on first access and sized to the canvas at that moment; later loads
                // reuse the same instance, so text appended by earlier loads stays in it.
                if (_rchTextBox == null)
                {
                    _rchTextBox = new RichTextBox();
                    _rchTextBox.Name = "rctxt";
                    _rchTextBox.Width = this.icDrawingPane.Width;
                    _rchTextBox.Height = this.icDrawingPane.Height;
                    _rchTextBox.Background = new SolidColorBrush(Colors.Transparent);
                    _rchTextBox.AcceptsReturn = false;
                    _rchTextBox.AcceptsTab = false;
                    _rchTextBox.AutoWordSelection = false;
                    _rchTextBox.AllowDrop = true;
                    _rchTextBox.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    _rchTextBox.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    // Both preview handlers are attached only here, so a box assigned through the
                    // setter gets neither of them.
                    _rchTextBox.PreviewKeyDown += new KeyEventHandler(_rchTextBox_PreviewKeyDown);
                    _rchTextBox.Document.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
                    _rchTextBox.PreviewTextInput += _rchTextBox_PreviewTextInput;
                }
                return _rchTextBox;
            }
            set
            {
                _rchTextBox = value;
            }
        }

        #endregion

        #region Private Methods

        private void _rchTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Colors the current selection with the ink color before the typed character is
            // inserted, so new text takes the color chosen for strokes.
            ImageText.Selection.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(this.icDrawingPane.DefaultDrawingAttributes.Color));
        }
        /// <param name="sender">The sended object</param>
        /// <param name="e">Event Arguments</param>
        private void _rchTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Delete or Backspace appends a run of three spaces per selected character, e.g. 4
                // selected characters give 12 spaces; calling GetLineText with 0 also replaces the
                // cached LineText with that run.
                if (e.IsDown && (e.Key == Key.Delete || e.Key == Key.Back))
                {
                    ImageText.AppendText(GetLineText(0, ImageText.Selection.Text.Length));
                }
            }
            catch (Exception exp)
            {
                exp.LogThis();
            }
        }

        /// <summary>
        /// Initializes a new instance of the wndPhotoView class
        /// </summary>
        /// <param name="dict">Resource dictionary to merge</param>
        public wndPhotoView(ResourceDictionary dict)
        {
            InitializeComponent();

            // A null dictionary is skipped; otherwise its resources are merged into the window's
            // resources.
            if (dict != null)
                this.Resources.MergedDictionaries.Add(dict);
        }
        public wndPhotoView(string imageGuid, string imageLocation, string savelication, string imageName, Canvas bgscreen, ResourceDictionary dict)
        {
            InitializeComponent();

            if (dict != null)
                this.Resources.MergedDictionaries.Add(dict);

            this.imageGuid = imageGuid;
            this.imageLocation = imageLocation;
            this.saveLocation = savelication;
            this.imageName = imageName;
            // Makes the first working copy carry the number 1.
            this.SaveClickCount += 1;

            try
            {
                // The folder is created only when missing, and the read-only attribute is cleared
                // only right after creation; any failure is logged and construction continues.
                if (!Directory.Exists(DUMMYPath))
                {
                    Directory.CreateDirectory(DUMMYPath);
                    ACL dir = new ACL(DUMMYPath);
                    dir.RemoveReadonlyAttribute();
                }

            }
            catch (Exception e)
            {
                e.LogThis();
            }

            // bgScreen is collapsed by the close, save and cancel handlers, so callers pass the
            // overlay they showed behind this window.
            bgScreen = bgscreen;
        }

        /// <summary>
        /// Initialize the current windows
        /// </summary>
        /// <param name="sender">The sended object</param>
        /// <param name="e">Event Arguments</param>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // Loading first lets the notes text be set, which can raise TextChanged and set
            // isEditPicture, before the flag is cleared below, so the window opens as unedited.
            loadImag(this.imageLocation);
            createGridOfColor();
            // Set before the width selection below, because cmbWidth_SelectionChanged copies the
            // current color into the new drawing attributes.
            this.icDrawingPane.DefaultDrawingAttributes.Color = Colors.Orange;
            this.Tag = System.Windows.Forms.DialogResult.No;
            this.isEditPicture = false;

            btnNew.IsEnabled = false;
            btnCut.IsEnabled = false;
            btnCopy.IsEnabled = false;
            btnPaste.IsEnabled = false;
            btnDelete.IsEnabled = false;
            btnSelectAll.IsEnabled = false;


            this.cmbWidth.DataContext = GetThicknessPoints();
            // Index 3 selects width 4 from the 1–10 list and raises cmbWidth_SelectionChanged,
            // giving a 4 by 4 orange pen tip.
            this.cmbWidth.SelectedIndex = 3;
        }

        private System.Collections.Generic.IList<int> GetThicknessPoints()
        {

            // Pen widths offered in cmbWidth, 1 through 10 in order.
            System.Collections.Generic.IList<int> points = new System.Collections.Generic.List<int>();

            points.Add(1);
            points.Add(2);
            points.Add(3);
            points.Add(4);
            points.Add(5);
            points.Add(6);
            points.Add(7);
            points.Add(8);
            points.Add(9);
            points.Add(10);

            return points;
        }
        private void loadImag(string location)
        {
            try
            {
                // Clearing removes the previous image and the text box from the canvas; a failure
                // here is logged without stopping the load.
                try
                {
                    this.icDrawingPane.Children.Clear();
                    this.icDrawingPane.Background = null;
                }
                catch (Exception exp)
                {
                    exp.LogThis();
                }
                BitmapImage bi1 = new BitmapImage();
                bi1.BeginInit();
                // Accepts a relative or absolute path or file URI; a bad location throws into the
                // outer catch, leaving the canvas cleared.
                bi1.UriSource = new Uri(location, UriKind.RelativeOrAbsolute);
                bi1.CacheOption = BitmapCacheOption.Default;
                bi1.EndInit();

                Image img = new Image();
                img.Width = bi1.Width;
                img.Height = bi1.Height;
                img.Margin = new Thickness(5);
                img.Source = bi1.Clone();
                this.CurrentInkMode = InkCanvasEditingMode.Ink.ToString();
                // The canvas takes the bitmap's device-independent size, so scrolling in
                // svDrawingPane covers the whole picture.
                this.icDrawingPane.Width = bi1.Width;
                this.icDrawingPane.Height =bi1.Height;
                // First access to ImageText happens here, so on first load the box is created with
                // the width and height just assigned; it then gets blank lines sized from the
                // canvas's last laid-out size.
                this.SetRischTexr();
                this.icDrawingPane.Background = new ImageBrush(img.Source);
                this.radInk.IsChecked = true;
                // The same box instance is re-added after the Clear above, keeping whatever text
                // it already holds.
                this.icDrawingPane.Children.Add(ImageText);
                this.fishButtons.Visibility = System.Windows.Visibility.Visible;
                mainToolBarText.Visibility = System.Windows.Visibility.Collapsed;
                bi1 = null;
                img = null;
                // Setting the notes raises txtNotes_TextChanged when the text differs, which sets
                // isEditPicture to true.
                this.txtNotes.Text = ImageUtils.GetImageNote(imageGuid);
            }
            catch (Exception e)
            {
                e.LogThis();
            }
        }
        private bool Save()
        {
            string tempSourcePath = "";
            // Both scroll offsets are captured before scrolling the pane to its origin and are
            // restored after rendering.
            double HorizontalOffset = this.svDrawingPane.HorizontalOffset;
            this.svDrawingPane.ScrollToHome();

            double VerticalOffset = this.svDrawingPane.VerticalOffset;
            this.svDrawingPane.ScrollToLeftEnd();

            this.InvalidateMeasure();
            var filePath = this.saveLocation;
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                // Takes the text after the last dot, upper-cased, e.g. "a.b.Jpeg" gives "JPEG"; a
                // name without a dot yields the whole string.
                string ext = imageLocation.Split('.').Last().ToUpper();

                // E.g. imageName "IMG", count 2 and extension PNG give DUMMYPath + "IMG2.png".
                tempSourcePath = DUMMYPath + this.imageName + this.SaveClickCount.ToString() + "." + ext.ToLower();


                using (FileStream a = new FileStream(filePath.Replace("file:///", string.Empty), FileMode.Create, FileAccess.Write))
                using (FileStream v = new FileStream(tempSourcePath.Replace("file:///", string.Empty), FileMode.Create, FileAccess.Write))
                {
                    // The left margin is added to both dimensions; int.Parse needs its text to be
                    // a whole number, otherwise the exception reaches the catch and Save returns
                    // false.
                    int scroll = int.Parse(this.icDrawingPane.Margin.Left.ToString());
                    var target = new RenderTargetBitmap((int)icDrawingPane.ActualWidth + scroll,
                        (int)icDrawingPane.ActualHeight + scroll, 0, 0, PixelFormats.Default);
                    // Strokes, the text box and the ImageBrush background are flattened together
                    // into one bitmap.
                    target.Render(icDrawingPane);
                    BitmapFrame frame = BitmapFrame.Create(target);

                    // An extension outside the listed cases writes nothing, leaving both files
                    // created but empty.
                    switch (ext)
                    {
                        case JPG_FORMAT:
                        case JPEG_FORMAT:
                        {
                            JpegBitmapEncoder savedImage = new JpegBitmapEncoder();
                            savedImage.Frames.Add(frame);
                            savedImage.Save(a);
                            a.Close();

                            JpegBitmapEncoder tempImage = new JpegBitmapEncoder();
                            tempImage.Frames.Add(frame);
                            tempImage.Save(v);
                            v.Close();
                            break;
                        }
                        case PNG_FORMAT:
                        {
                            PngBitmapEncoder savedImage = new PngBitmapEncoder();
                            savedImage.Frames.Add(frame);
                            savedImage.Save(a);
                            a.Close();

                            PngBitmapEncoder tempImage = new PngBitmapEncoder();
                            tempImage.Frames.Add(frame);
                            tempImage.Save(v);
                            v.Close();
                            break;
                        }
                        case BMP_FORMAT:
                        {

                            BmpBitmapEncoder savedImage = new BmpBitmapEncoder();
                            savedImage.Frames.Add(frame);
                            savedImage.Save(a);
                            a.Close();

                            BmpBitmapEncoder tempImage = new BmpBitmapEncoder();
                            tempImage.Frames.Add(frame);
                            tempImage.Save(v);
                            v.Close();
                            break;
                        }
                        case GIF_FORMAT:
                        {
                            GifBitmapEncoder savedImage = new GifBitmapEncoder();
                            savedImage.Frames.Add(frame);
                            savedImage.Save(a);
                            a.Close();

                            GifBitmapEncoder tempImage = new GifBitmapEncoder();
                            tempImage.Frames.Add(frame);
                            tempImage.Save(v);
                            v.Close();
                            break;
                        }
                        case TIF_FORMAT:
                        case TIFF_FORMAT:
                        {
                            TiffBitmapEncoder savedImage = new TiffBitmapEncoder();
                            savedImage.Frames.Add(frame);
                            savedImage.Save(a);
                            a.Close();

                            TiffBitmapEncoder tempImage = new TiffBitmapEncoder();
                            tempImage.Frames.Add(frame);
                            tempImage.Save(v);
                            v.Close();
                            break;
                        }
                    }

                    BitmapMetadata data = (BitmapMetadata)frame.Metadata;

                    double latitude, longtitude;
                    // a frame rendered from the pane has no metadata: the picture keeps the place stored with it
                    using (CameraImage stored = new CameraImage(imageGuid, DataManager.DbFactory))
                    {
                        // Coordinates from metadata go through ConvertCoordinate; a query that
                        // yields no ulong array makes it throw, and Save reports the error after
                        // both files are already written.
                        latitude = data == null ? stored.Row.LATITUDE : ConvertCoordinate(data.GetQuery(@"/app1/ifd/gps/subifd:{ulong=2}") as ulong[]);
                        longtitude = data == null ? stored.Row.LONGITUDE : ConvertCoordinate(data.GetQuery(@"/app1/ifd/gps/subifd:{ulong=4}") as ulong[]);
                    }

                    // Restores the view, then sets the window's Tag to Yes before the notes and
                    // coordinates are stored.
                    this.svDrawingPane.ScrollToHorizontalOffset(HorizontalOffset);
                    this.svDrawingPane.ScrollToVerticalOffset(VerticalOffset);
                    this.UpdateLayout();
                    this.Tag = System.Windows.Forms.DialogResult.Yes;
                    ImageUtils.UpdateImageNoteMetadata(imageGuid, txtNotes.Text.Trim().ToString(), latitude, longtitude);

                    // Reloading the working copy makes the flattened image the new background; the
                    // notes reload here can set isEditPicture again, which ApplyChanges clears
                    // afterwards.
                    loadImag(tempSourcePath);
                }

            }
            catch (Exception e)
            {
                // Any failure, from opening files to storing notes, is shown to the user and
                // returned as false, which keeps the window open in Window_Closing and skips the
                // post-save steps in ApplyChanges.
                wndMessageBox.Instance.ShowError(this, e.Message);
                return false;
            }
            return true;
        }

        private static double ConvertCoordinate(ulong[] coordinates)
        {
            // Each of the three entries has a fixed offset removed; the third is also divided by
            // 100 to give seconds with two decimals.
            int degree = (int)(coordinates[0] - 4294967296L);
            int minute = (int)(coordinates[1] - 4294967296L);
            double second = ((double)(coordinates[2] - 429496729600) / 100);

            // Degrees, minutes and seconds combine as d + m/60 + s/3600 and are truncated, not
            // rounded, to six decimals, e.g. 40, 30 and 36.0 give 40.51, while 40, 0 and 1.0 give
            // 40.000277.
            double location = degree + (minute / 60.0) + (second / 3600.0);
            location = (Math.Floor((double)(location * 1000000))) / 1000000;

            return location;
        }

        /// <summary>
        /// Gets the DPI transform of the main window
        /// </summary>
        private Matrix CalculateDpiFactors()
        {
            // The scale factors come from the application's main window, not this one; M11 and M22
            // are its horizontal and vertical device-pixel ratios.
            var mainWindow = Application.Current.MainWindow;
            var presentationSource = PresentationSource.FromVisual(mainWindow);
            var factors = presentationSource.CompositionTarget.TransformToDevice;

            return factors;
        }

        #endregion

        #region Public Properties for scalling in different resolutions
        public double MainWindowWorkingWidth
        {
            get
            {
                // Converts the primary screen's working area from pixels to device-independent
                // units, e.g. 1920 pixels at a 1.25 scale give 1536.
                return ((System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width) / CalculateDpiFactors().M11);
            }
        }
        public double MainWindowWorkingHeight
        {
            get
            {
                return ((System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height) / CalculateDpiFactors().M22);
            }
        }

        #endregion

        #region User Controls Events
        /// <param name="sender">The sended object</param>
        /// <param name="e">Event Arguments</param>
        private void rad_Click(object sender, RoutedEventArgs e)
        {
            // Each mode radio button carries an InkCanvasEditingMode in Tag; its name string picks
            // the toolbar below.
            RadioButton rad = sender as RadioButton;
            icDrawingPane.EditingMode = (InkCanvasEditingMode)rad.Tag;
            CurrentInkMode = rad.Tag.ToString();
            switch (CurrentInkMode)
            {
                // "None" is the text mode: the canvas stops taking ink, and the overlay box gets
                // focus with the text toolbar shown.
                case "None":
                    ImageText.Focus();
                    setControlsVisibility(true);
                    break;
                case "Ink":
                    setControlsVisibility(false);
                    break;
                case "Select":
                    setControlsVisibility(false);
                    break;
                case "EraseByPoint":
                    setControlsVisibility(false);
                    break;
                case "EraseByStroke":
                    setControlsVisibility(false);
                    break;
                // Other modes change the editing mode but leave the toolbars as they were.
                default:
                    break;
            }
        }

        private void setControlsVisibility(bool status)
        {
            // true makes the text box focusable for typing and shows the text toolbar; false hides
            // that toolbar and shows the ink one.
            ImageText.AutoWordSelection = status;
            ImageText.OverridesDefaultStyle = status;
            ImageText.Focusable = status;
            if (status)
            {
                mainToolBarText.Visibility = System.Windows.Visibility.Visible;
                fishButtons.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                mainToolBarText.Visibility = System.Windows.Visibility.Collapsed;
                fishButtons.Visibility = System.Windows.Visibility.Visible;
            }
        }

        private void mnuitem_Click(object sender, RoutedEventArgs e)
        {
            ImageText.Focus();
            ImageText.Focusable = true;
        }
        private void createGridOfColor()
        {
            // One swatch per public static property of Brushes; each value is cast to
            // SolidColorBrush.
            PropertyInfo[] ps = typeof(System.Windows.Media.Brushes).GetProperties(System.Reflection.BindingFlags.Public | BindingFlags.Static);
            foreach (PropertyInfo p in ps)
            {
                Border b = new Border();
                b.Background = (SolidColorBrush)p.GetValue(null, null);
                b.BorderBrush = Brushes.Transparent;
                b.MouseDown += new MouseButtonEventHandler(ColorPicker_MouseDown);
                this.ugColors.Children.Add(b);
            }
        }

        /// <param name="sender">The sended object</param>
        /// <param name="e">Event Arguments</param>
        void ColorPicker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the previous swatch's thickness is reset; its border brush stays black but is
            // no longer drawn.
            if (previousElement != null)
                previousElement.BorderThickness = new Thickness(0);

            Border b = sender as Border;
            b.BorderBrush = new SolidColorBrush(Colors.Black);
            b.BorderThickness = new Thickness(1);

            SolidColorBrush selectedBrush = (SolidColorBrush)b.Background;
            // The new color becomes the ink color, fills the selected-color toggle, closes it, and
            // recolors any selected text.
            this.icDrawingPane.DefaultDrawingAttributes.Color = selectedBrush.Color;
            previousElement = b;
            this.tbtnselectedColor.Background = new SolidColorBrush(this.icDrawingPane.DefaultDrawingAttributes.Color);
            this.tbtnselectedColor.IsChecked = false;

            try
            {
                ImageText.Selection.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(this.icDrawingPane.DefaultDrawingAttributes.Color));
            }
            catch (Exception exp)
            {
                exp.LogThis();
            }
        }
        /// <param name="sender">The sended object</param>
        /// <param name="e">Event Arguments</param>
        private void Button_GotFocus(object sender, RoutedEventArgs e)
        {
            // Scrolls the drawing pane back to its origin whenever the button takes focus.
            double HorizontalOffset = this.svDrawingPane.HorizontalOffset;
            this.svDrawingPane.ScrollToHome();

            double VerticalOffset = this.svDrawingPane.VerticalOffset;
            this.svDrawingPane.ScrollToLeftEnd();
        }
        private void SetRischTexr()
        {
            try
            {
                string val = "", temp = "";

                // Fills the text box with blank lines: half the canvas height in iterations, each
                // line three spaces per third of its width; e.g. 100 by 300 gives 50 iterations of
                // 300-space lines into each of val and temp, 100 lines in all. At zero size the
                // loop does not run and an empty string is appended.
                for (int i = 0; i < (int)(icDrawingPane.ActualHeight / 2); i++)
                {
                    val = val + GetLineText(i, (int)(icDrawingPane.ActualWidth / 3)) + Environment.NewLine;
                    temp = temp + GetLineText(i + 1, (int)(icDrawingPane.ActualWidth / 3)) + Environment.NewLine;
                }

                val += temp;
                ImageText.AppendText(val);
            }
            catch (Exception exp)
            {
                exp.LogThis();
            }
        }
        /// <param name="value">Int value</param>
        /// <param name="length">Length of string</param>
        private string GetLineText(int value, int length)
        {
            try
            {
                // Only value 0 rebuilds the cached line as three spaces per unit of length; any
                // other value returns the last built line, which is null before any build.
                if (value == 0)
                {
                    LineText = "";

                    for (int i = 0; i < length; i++)
                    {
                        LineText += @"   ";
                    }

                    return LineText;
                }
                else
                {
                    return LineText;
                }
            }
            catch
            {
                return LineText;
            }
        }

        private void btnNew_Click(object sender, RoutedEventArgs args)
        {
            // Clears the strokes, returns to ink mode and marks the picture edited, so closing
            // still offers to save.
            this.icDrawingPane.Strokes.Clear();
            radInk.IsChecked = true;
            rad_Click(radInk, null);
            this.isEditPicture = true;
        }

        private void ApplyChanges()
        {
            // A null result is treated like No.
            bool? rs = wndMessageBox.Instance.ShowDialog(this, "Once saved, image cannot be modified.  Are you sure that you want to save now?", WindowPopupBoxButton.YesNo, MessageBoxImage.Question);

            if (rs.HasValue && rs.Value == true)
            {
                // On failure the count, flag and strokes stay as they were, so the user can retry.
                if (!Save())
                    return;
                // While strokes remain at this point, the isEditPicture setter leaves the stroke
                // buttons enabled, since the strokes are cleared only afterwards.
                this.SaveClickCount += 1;
                this.isEditPicture = false;
                this.icDrawingPane.Strokes.Clear();
            }
        }
        /// <param name="sender">The sended object</param>
        /// <param name="args">Event Arguments</param>
        private void btnCut_Click(object sender, RoutedEventArgs args)
        {
            // Cut and copy act only on a non-empty selection.
            if (icDrawingPane.GetSelectedStrokes().Count > 0)
            {
                icDrawingPane.CutSelection();
            }
        }

        /// <param name="sender">The sended object</param>
        /// <param name="args">Event Arguments</param>
        private void btnCopy_Click(object sender, RoutedEventArgs args)
        {
            if (icDrawingPane.GetSelectedStrokes().Count > 0)
            {
                icDrawingPane.CopySelection();
            }
        }

        /// <param name="sender">The sended object</param>
        /// <param name="args">Event Arguments</param>
        private void btnPaste_Click(object sender, RoutedEventArgs args)
        {
            // Pasting switches back to ink mode, which also brings back the ink toolbar.
            if (icDrawingPane.CanPaste())
            {
                icDrawingPane.Paste();
                this.radInk.IsChecked = true;
                rad_Click(radInk, null);
            }
        }

        /// <param name="sender">The sended object</param>
        /// <param name="args">Event Arguments</param>
        private void btnDelete_Click(object sender, RoutedEventArgs args)
        {
            if (icDrawingPane.GetSelectedStrokes().Count > 0)
            {
                // The selection is copied to a list first, so the removals walk a fixed snapshot.
                System.Collections.Generic.List<Stroke> strk = icDrawingPane.GetSelectedStrokes().ToList();
                foreach (Stroke s in strk)
                    icDrawingPane.Strokes.Remove(s);

                this.radInk.IsChecked = true;
                rad_Click(radInk, null);
                this.isEditPicture = true;
            }
            // Cut and copy are disabled even when nothing was selected.
            btnCopy.IsEnabled = false;
            btnCut.IsEnabled = false;
        }

        /// <summary>
        /// Select all Strokes over the image
        /// </summary>
        /// <param name="sender">The sended object</param>
        /// <param name="args">Event Arguments</param>
        private void btnSelectAll_Click(object sender, RoutedEventArgs args)
        {
            // Selects every stroke and switches to Select mode; all four edit buttons are enabled
            // even on an empty canvas.
            icDrawingPane.Select(icDrawingPane.Strokes);
            radSelect.IsChecked = true;
            rad_Click(radSelect, null);
            btnCut.IsEnabled = true;
            btnCopy.IsEnabled = true;
            btnPaste.IsEnabled = true;
            btnDelete.IsEnabled = true;
        }
        private void cmbWidth_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A fresh attributes object replaces the default one, so only color and highlighter
            // carry over; the selected value, e.g. 4, sets both tip width and height.
            DrawingAttributes da = new DrawingAttributes();
            da.Width = Convert.ToInt32(this.cmbWidth.SelectedValue);
            da.Height = Convert.ToInt32(this.cmbWidth.SelectedValue);
            da.Color = icDrawingPane.DefaultDrawingAttributes.Color;
            da.IsHighlighter = icDrawingPane.DefaultDrawingAttributes.IsHighlighter;
            icDrawingPane.DefaultDrawingAttributes = da;
        }

        /// <param name="sender">The sended object</param>
        /// <param name="e">Event Arguments</param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // The prompt appears only if strokes are present or something marked the picture
                // edited, such as notes or erasing.
                if (icDrawingPane.Strokes.Count > 0 || isEditPicture)
                {
                    bool? rs = wndMessageBox.Instance.ShowDialog(this, "Do you want to save picture?", WindowPopupBoxButton.YesNo, MessageBoxImage.Question);

                    // No lets the window close without saving, while a dialog with no result
                    // cancels the close.
                    if (rs.HasValue && rs.Value == true)
                    {
                        // Yes saves and cancels the close when Save fails; the pause runs after
                        // either outcome.
                        e.Cancel = !this.Save();
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                        System.Threading.Thread.Sleep(500);
                    }
                    else
                        e.Cancel = !rs.HasValue;
                }
            }
            catch (Exception exp)
            {
                // An exception while prompting or saving is logged, and the close goes ahead.
                exp.LogThis();
            }
        }

        private void actx_Loaded(object sender, RoutedEventArgs e)
        {
            // Fills the chrome control's title, description and button captions, then sizes its
            // workspace to the primary screen's working area less 80 wide and 30 high, with the
            // layout 45 smaller again, e.g. 1536 wide gives 1456 and 1411.
            actx.windowname = this;
            actx.WindowTitle = "Picture Annotation";
            actx.WindowDescription = "You can annotate the current picture and save to apply changes. Please select cancel if you do not want to save changes.";
            actx.WindowErrorMessage = "";
            actx.WindowBtn1Message = "Save";
            actx.WindowBtn2Message = "Close";
            actx.WindowWorkspaceHeight = this.MainWindowWorkingHeight - 30;
            actx.WindowWorkspaceWidth = this.MainWindowWorkingWidth - 80;
            PhotoViewerLayout.Width = actx.WindowWorkspaceWidth - 45;
            PhotoViewerLayout.Height = actx.WindowWorkspaceHeight - 45;
        }

        private void actx_OnClose(object sender)
        {
            // Hides the caller's overlay before closing; Window_Closing then runs and may offer to
            // save.
            this.bgScreen.Visibility = Visibility.Collapsed;
            this.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The window stays open after saving; the overlay is hidden whether or not the save
            // was confirmed.
            this.ApplyChanges();
            this.bgScreen.Visibility = Visibility.Collapsed;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing here also runs Window_Closing, which may prompt to save pending strokes.
            this.bgScreen.Visibility = Visibility.Collapsed;
            this.Close();
        }

        private void txtNotes_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any change to the notes, including the one loadImag makes, marks the picture edited.
            isEditPicture = true;
        }

        private void icDrawingPane_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            // Drawing a stroke enables only New and Select All; the other buttons wait for a
            // selection.
            btnNew.IsEnabled = true;
            btnSelectAll.IsEnabled = true;
        }

        private void icDrawingPane_StrokeErased(object sender, RoutedEventArgs e)
        {
            isEditPicture = true;
        }

        private void icDrawingPane_SelectionChanged(object sender, EventArgs e)
        {
            // With a selection, paste is disabled and cut, copy and delete are enabled; without
            // one, the reverse.
            if (icDrawingPane.GetSelectedStrokes().Count > 0)
            {
                btnCut.IsEnabled = true;
                btnCopy.IsEnabled = true;
                btnPaste.IsEnabled = false;
                btnDelete.IsEnabled = true;
            }
            else
            {
                btnCut.IsEnabled = false;
                btnCopy.IsEnabled = false;
                btnPaste.IsEnabled = true;
                btnDelete.IsEnabled = false;
            }
        }

        #endregion
    }
}
