using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using BFSignatureControls;
using ZenveTo.BaseClasses;
using ZenveTo.CommonUtils;
using ZenveTo.ServiceUtils;
using PAD.DataAccessors;
using PAD.Mitigation;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using PADViewModel;
using PADViewModel.Pictures;
using PADViewModel.Security;
using WPFWindow;
using System.Text.RegularExpressions;

namespace PAD.Wizards
{
    /// <summary>
    /// Interaction logic for ucPictureWiz.xaml
    /// </summary>
    public partial class ucPictureWiz : UserControl, ILoss, IUpdateStatus, IUpdateAlert
    {
        /// <summary>
        /// One client shared by every instance of the control. DownloadPictures and
        /// DownloadImagesByAreaTemp2 queue many GetAsync calls on it at once and await them
        /// together, so no client is created per request.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();
        /// <summary>
        /// Backing store for IsStrokeUsed. The field is named isStrokeUsed but it is registered
        /// under the name "IsStrokeUsed", and that registered name is the one bindings see.
        /// </summary>
        public static readonly DependencyProperty isStrokeUsed = DependencyProperty.Register("IsStrokeUsed", typeof(bool), typeof(ucPictureWiz));
        /// <summary>
        /// This field is set only in the finally block of UserControl_Loaded, so it becomes true
        /// even when loading throws. Slider_ValueChanged checks it so that slider values applied
        /// during start-up do not flag the current image as savable.
        /// </summary>
        bool IsLoaded = false;
        /// <summary>
        /// Remembers the width that lstHeaders had before TextBlock_MouseDown collapsed it, so the
        /// next click can restore the same width.
        /// </summary>
        double expander_width;
        /// <summary>
        /// Set by any key press in the overlay text box and cleared by RefreshicMainImage.
        /// ReloadImages and ucPicModule_Unloaded read it to decide whether the canvas must be saved
        /// first.
        /// </summary>
        bool IsPictureTextUsed = false;
        /// <summary>
        /// Set when the user releases a key or right-clicks inside txtNotes. SaveNote writes the
        /// note only when this flag and IsNoteTextChanged are both true, and selection or move
        /// handlers clear it so that a note is not written against the wrong image.
        /// </summary>
        bool IsPictureNoteUsed = false;
        /// <summary>
        /// Set by an explicit save (SaveImage) or by a removal (btnSave_Click). While it is true,
        /// ImageSaveAndFocus does not auto-save the previous image. RefreshicMainImage clears it
        /// once the canvas has been reset.
        /// </summary>
        bool IsAnnotedSaveBtnClicked = false;

        /// <summary>
        /// The colour swatch Border clicked last. ColorPicker_MouseDown removes its highlight
        /// before it highlights the newly clicked swatch.
        /// </summary>
        private System.Windows.Controls.Border previousElement = null;
        int svimgctr = 0;
        /// <summary>
        /// SaveImageToDisc compares these extension constants, dot included, against the lowercased
        /// ImageExtension to choose a bitmap encoder.
        /// </summary>
        private const string JPG_FORMAT = ".jpg";
        private const string JPEG_FORMAT = ".jpeg";
        private const string PNG_FORMAT = ".png";
        private const string BMP_FORMAT = ".bmp";
        /// <summary>
        /// Size bounds used by test() to fit an image onto the canvas. SetMainImagedimention passes
        /// the same 770 and 426 values as literals.
        /// </summary>
        private const double DesiredWidth = 770;
        private const double DesiredHeight = 426;
        private const double DesiredMinWidth = 300;
        private const double DesiredMinHeight = 300;
        /// <summary>
        /// Holds the ToString of the Tag of the last clicked editing-mode radio button, for example
        /// "Ink" or "None". rad_Click switches on it.
        /// </summary>
        private string _currentInkMode;

        /// <summary>
        /// The padding line cached by GetLineText. Only a call with value 0 rebuilds it, and every
        /// other call returns the cached copy.
        /// </summary>
        private string _textstring;
        private bool _isPicTextChangeDirty = false;
        /// <summary>
        /// Starts as true, so btnCamera_Click opens the camera window unless IsCameraExists has
        /// reported that no camera exists.
        /// </summary>
        private bool _iscamerapresent = true;
        /// <summary>
        /// At most one camera window is kept. btnCamera_Click closes and replaces it on every
        /// click, and ucPicModule_Unloaded closes it.
        /// </summary>
        private PAD.Mitigation.wndPicrurePanel _WinPanel = null;
        /// <summary>
        /// Created on demand by the ImageText getter. rad_Click sets it to null so that text mode
        /// gets a new box sized to the current canvas.
        /// </summary>
        RichTextBox _rchTextBox;
        /// <summary>
        /// The list box on which the last drag started, recorded by MouseDownHandler.
        /// </summary>
        ListBox dragSource = null;

        /// <summary>
        /// RemoveAdorner detaches this adorner from grdMain's adorner layer whenever it is not
        /// null.
        /// </summary>
        private PADViewModel.Pictures.AdornerDragDrop adorner = null;

        /// <summary>
        /// Cached by the HomeDisplay getter after the first lookup of the parent window.
        /// </summary>
        private TextBlock _homeDisplay = null;
        /// <summary>
        /// Created in UserControl_Loaded, so LoadClick works only after the control has loaded. The
        /// same dialog instance is reused for every Add click.
        /// </summary>
        System.Windows.Forms.OpenFileDialog openFileDlg;

        /// <summary>
        /// While a video plays, this timer ticks every second to move sliderSeek (see
        /// icMainImageVideo_MediaOpened). CloseVideo stops it.
        /// </summary>
        DispatcherTimer _timer = new DispatcherTimer();

        private PictureModel _model;

        public ucPictureWiz()
        {
            InitializeComponent();
        }

        #region properties
        /// <summary>
        /// Exposes the padding line built by GetLineText. The text-mode code uses it to pad the
        /// overlay text box with rows of spaces.
        /// </summary>
        public string LineText
        {
            get { return _textstring; }
            set { _textstring = value; }
        }

        /// <summary>
        /// Set to "Ink" on load. After that only rad_Click writes it, taking the value from the
        /// clicked radio button's Tag.
        /// </summary>
        public string CurrentInkMode
        {
            get { return _currentInkMode; }
            set { _currentInkMode = value; }
        }

        /// <summary>
        /// Cleared on selection changes, moves and resets. When it is true, ReloadImages saves the
        /// canvas before it reloads the list.
        /// </summary>
        private bool IsPicTextChangeDirty
        {
            get { return _isPicTextChangeDirty; }
            set { _isPicTextChangeDirty = value; }
        }

        /// <summary>
        /// True once the canvas holds unsaved ink, paste or transform edits. Many handlers check it
        /// before they switch images or open the move and export popups.
        /// </summary>
        public bool IsStrokeUsed
        {
            get { return (bool)GetValue(isStrokeUsed); }
            set
            {
                // The old value is read before SetValue so that the event arguments built on the
                // next lines carry both the previous and the new value.
                var temp = IsStrokeUsed;
                SetValue(isStrokeUsed, value);
                OnPropertyChanged(new DependencyPropertyChangedEventArgs(isStrokeUsed, temp, value));
            }
        }

        /// <summary>
        /// Used as the padding of the overlay RichTextBox, so its text starts exactly at the canvas
        /// edge with no inset.
        /// </summary>
        private Thickness RtextBoxborderThickness
        {
            get
            {
                return new Thickness(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Assigned only when UserControl_Loaded has to create the default picture folder. The
        /// folder is then made accessible to the current user and its read-only attribute is
        /// cleared.
        /// </summary>
        public ACL AccessList { get; set; }

        /// <summary>
        /// Lazily builds the model on first read from Loss, the shared data utilities and the
        /// executing assembly path. Loss must therefore be set before anything touches Model. Only
        /// a model built here is given the UI dispatcher and the PropertyChanged subscription. A
        /// model assigned through the setter does not push CurrentImage changes to lstPhotos.
        /// </summary>
        public PictureModel Model
        {
            get
            {
                if (_model == null)
                {
                    _model = new PictureModel(Loss, PADDataManager.DataUtil, Utils.ExecutingAssemblyPath);
                    _model.UIDispatcher = this.Dispatcher;
                    _model.PropertyChanged += _model_PropertyChanged;
                }

                return _model;
            }

            set { _model = value; }
        }


        /// <summary>
        /// Only a CurrentImage change has an effect: it selects that item in lstPhotos, which
        /// raises lstPhotos_SelectionChanged and can load and auto-save through ImageSaveAndFocus.
        /// A CurrentTreeItem change is deliberately ignored.
        /// </summary>
        private void _model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CurrentTreeItem":
                    break;
                case "CurrentImage":
                    lstPhotos.SelectedItem = Model.CurrentImage;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Filled on load from WindowFactory.CurrentFloorSelection, and only when that selection
        /// has a floor object.
        /// </summary>
        public CurrentFloorSelection CurrentFloorSelectionEventArgs { get; set; }

        #endregion

        #region events

        /// <summary>
        /// Prepares the screen in a fixed order. The home display is cached, the file dialog and
        /// colour swatches are built, styles are merged, the licence is checked, the model is
        /// bound, the pen width is set, the picture folder is ensured, any floor selection is
        /// applied and the tag guidelines are loaded. An exception logs and skips the remaining
        /// steps, but IsLoaded is still set.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                LogExtensions.LogThis("ucPictureWiz loaded called");
                ResourceDictionary rd = Utils.GetStyleResource();

                // Reading HomeDisplay looks up the parent wndHome and hands its text block to both
                // data utility objects. Download and export later report progress there, and
                // clearing it here also primes the cache.
                HomeDisplay.Text = "";
                openFileDlg = new System.Windows.Forms.OpenFileDialog();
                createGridOfColor();

                if (rd != null)
                    this.Resources.MergedDictionaries.Add(rd);

                // When the host supplied a licence callback, the whole grid is enabled only if the
                // mitigation component is installed, and the host is told the result for the
                // picture option.
                if (LicenceException != null)
                {
                    grdMain.IsEnabled = Utils.IsMitigationInstalled;
                    LicenceException(LicenceOptions.PICTURE, Utils.IsMitigationInstalled);
                }
                // Setting the DataContext is the first read of Model, so the model is built here,
                // and the bindings resolve against it from this point on.
                this.DataContext = Model;
                tbtnselectedColor.Background = new SolidColorBrush(icMainImage.DefaultDrawingAttributes.Color);

                CurrentInkMode = "Ink";
                // Offers pen widths 1 to 10. SelectedIndex 3 picks the width 4, and the resulting
                // cmbWidth_SelectionChanged call sets 4 x 4 drawing attributes on the canvas.
                cmbWidth.DataContext = GetThicknessPoints();
                cmbWidth.SelectedIndex = 3;
                IsStrokeUsed = false;

                string defaultpath = Model.GetDefaultPath();

                // The default picture folder is created on first use and made writable for the
                // current user. An existing folder is left as it is.
                if (!Directory.Exists((defaultpath)))
                {
                    Directory.CreateDirectory(defaultpath);
                    AccessList = new ACL(defaultpath);
                    AccessList.SetAccessibleToCurrentUser();
                    AccessList.RemoveReadonlyAttribute();
                }

                // Coming from the floor planner, the Back button is shown and the model preselects
                // the area of the chosen floor object.
                if (WindowFactory.CurrentFloorSelection != null && WindowFactory.CurrentFloorSelection.CurrentFloorObject != null)
                {
                    var s = WindowFactory.CurrentFloorSelection;
                    CurrentFloorSelectionEventArgs = s;

                    btnBack.Visibility = Visibility.Visible;
                    Model.SelectArea(s.CurrentFloorObject);
                }
                resetCanvas();

                // The tag error button is shown only when the loss already has picture tags
                // stored.
                bool hasTags = PADDataManager.DataUtil.CommonDataUtils.IsPictureTagsPresent(Loss.GlobalId);
                btnTagError.Visibility = hasTags ? Visibility.Visible : Visibility.Collapsed;
                ResetGuidelines();
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
            finally
            {
                IsLoaded = true;
            }
        }

        /// <summary>
        /// Rebuilds the tag guideline list and binds it. Both properties are set to null and then
        /// read straight back, and the Count check below needs TagGuidelineList to return a list
        /// after that null assignment. With no guidelines the guideline labels are hidden, and
        /// otherwise the guideline popup is opened.
        /// </summary>
        private void ResetGuidelines()
        {
            cbTagFilter.DataContext = Model;
            Model.TagGuidelineList = null;
            Model.TagGuidelineListCollection = null;
            lstTagGuideline.ItemsSource = Model.TagGuidelineListCollection;
            lstTagGuideline.SelectedItem = Model.CurrentTagGuideline;
            if (Model.TagGuidelineList.Count == 0)
            {
                tbGuidelineUsed.Visibility = Visibility.Hidden;
                spGuideline.Visibility = Visibility.Hidden;
            }
            else
            {
                pupTagError.IsOpen = true;
            }
        }

        /// <summary>
        /// Toggles the width of the tree list. For example, a list 250 wide is stored and set to 0,
        /// and the next click restores 250. MinWidth is dropped to 0 before collapsing because WPF
        /// would otherwise clamp the zero width up to the 200 minimum.
        /// </summary>
        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (lstHeaders.Width != 0)
            {
                expander_width = lstHeaders.ActualWidth;
                lstHeaders.MinWidth = 0;
                lstHeaders.Width = 0;
            }
            else
            {
                lstHeaders.Width = expander_width;
                lstHeaders.MinWidth = 200;
            }
        }

        /// <summary>
        /// Binds lstPhotos, lstDragPhotos and lstExportPhotos to one collection view over
        /// ImageList, so all three show the same items in the same order. The canvas background is
        /// cleared first so the previous picture does not stay visible. With no images, the lists
        /// keep their earlier DataContext.
        /// </summary>
        private void LoadPicture()
        {
            try
            {
                icMainImage.Background = null;

                if (Model.HasImages)
                {
                    ICollectionView collectionView = Model.GetCollectionView(Model.ImageList);
                    lstPhotos.DataContext = collectionView;
                    lstDragPhotos.DataContext = collectionView;
                    lstExportPhotos.DataContext = collectionView;
                }

                rbDrag.IsEnabled = Model.IsImagelistAvailable;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Shows the multi-select Open dialog and passes the chosen files to SaveImages. cpb is
        /// shown before the dialog opens. When the user cancels, the finally block of btnLoad_Click
        /// hides it again. IsStatusDirty is raised only after an OK. Errors are reported to the
        /// user in a message box and logged.
        /// </summary>
        void LoadClick()
        {
            try
            {
                openFileDlg.Multiselect = true;
                Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                // Set filter options and filter index.
                openFileDlg.FileName = "";
                // Each filter entry is a "label|patterns" pair, and the first pair is preselected.
                // The dialog only narrows the choice, because SaveImages checks the extensions
                // again through IsValidImage and IsValidVideo.
                openFileDlg.Filter = "All Images|*.bmp;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.mp4"
                                        + "|BMP Files|*.bmp"
                                        + "|GIF Files|*.gif"
                                        + "|JPG Files|*.jpg;*.jpeg"
                                        + "|PNG Files|*.png"
                                        + "|TIFF Files|*.tif;*.tiff"
                                        + "|video files|*.mp4";

                openFileDlg.CheckFileExists = true;
                openFileDlg.CheckPathExists = true;
                openFileDlg.ValidateNames = true;
                openFileDlg.ShowHelp = true;
                openFileDlg.Title = "Select Images";

                // Call the ShowDialog method to show the dialog box.
                string[] SelectedFileName = null;
                cpb.Visibility = Visibility.Visible;
                if (openFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    SelectedFileName = openFileDlg.FileNames;
                    SaveImages(SelectedFileName);
                    IsStatusDirty = true;
                }
            }
            catch (Exception ex)
            {
                wndMessageBox.Instance.ShowError(this, "Error occurred while adding requested files. " + ex.Message);
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Saves the chosen files under the current tree item and the selected tag. Each accepted
        /// file gets the sequence number pktsize + seed. For example, with 12 images already
        /// present and three files chosen, the numbers are 13, 14 and 15. An oversized file is
        /// skipped before seed is incremented, while files with invalid characters or an unknown
        /// extension still use up a number. The cursor and cpb are reset in finally, whatever
        /// happens.
        /// </summary>
        private void SaveImages(string[] files)
        {
            try
            {
                this.Cursor = System.Windows.Input.Cursors.Wait;
                cpb.Visibility = Visibility.Visible;
                bool hasError = false;
                ImageUtils imageutils = PADDataManager.DataUtil.ImageUtils;
                // CameraImages is set to null and its Count is read two lines later, so the value
                // taken as the existing count comes from whatever the getter supplies after that
                // reset. The parent, type and tag are set first.
                imageutils.CameraImages = null;
                imageutils.CurrentCameraParentGuid = Model.CurrentTreeItem.Identifier;
                imageutils.CurrentCameraParentType = Model.CurrentTreeItem.ItemType;
                imageutils.CurrentCameraTag = Model.SelectedTag.Key;
                int pktsize = imageutils.CameraImages.Count;
                int seed = 0;
                bool IsCorruptedPictureFound = false;
                foreach (string f in files)
                {
                    FileInfo file = new FileInfo(f);
                    var fileSize = file.Length;
                    var maxsize = PADDataManager.DataUtil.CommonDataUtils.MaxVideoSizeLimit;
                    // The limit is maxsize x 1048000 bytes. For example, a limit of 50 allows
                    // 52,400,000 bytes. A larger file gets a message and is skipped, and the loop
                    // continues with the next file.
                    if (fileSize > (maxsize * 1048000)) //1 MB
                    {
                        wndMessageBox.Instance.ShowMessage(String.Format("The file {0} is larger than the maximum size permitted ({1} Mb per file)", Path.GetFileName(f), maxsize));
                        continue;
                    }

                    seed++;
                    // A path that fails ValidateCharacter is not saved and only sets hasError,
                    // which produces a single combined message after the loop.
                    if (PADDataManager.DataUtil.CommonDataUtils.ValidateCharacter(f))
                    {
                        string name = Path.GetFileName(f);
                        // Every listed character in the file name is replaced with an underscore,
                        // so "site#1 (a).jpg" becomes "site_1 _a_.jpg". RemoveSpecialchars, which
                        // is used for downloads, removes these characters instead.
                        string InvalidCharacters = "~!@#$%^&*()+:/\\";
                        foreach (char c in InvalidCharacters)
                        {
                            name = name.Replace(c, '_');
                        }
                        // The type is decided by extension alone. Pictures are saved with media
                        // type 0 and videos with media type 1. Anything else is counted as a
                        // corrupted picture and reported once, after the loop.
                        if (IsValidImage(f))
                        {
                            string imageid = Model.SaveImage(name, f, pktsize + seed, 0, chkKeepPicName.IsChecked);
                            Model.SetFileCreationDt(imageid, file);
                            txtNotes.IsEnabled = true;
                        }
                        else if (IsValidVideo(f))
                        {
                            // The per-loss video limit comes from Loss.Row.VIDEO_COUNT, and falls
                            // back to MaxVideoLimit if reading that column throws. The stored
                            // video count is read again for each video.
                            int vidcount = PADDataManager.DataUtil.CommonDataUtils.MaxVideoLimit;
                            try
                            {
                                vidcount = Loss.Row.VIDEO_COUNT;
                            }
                            catch { }
                            int clmvidcount = PADDataManager.DataUtil.CommonDataUtils.GetVideoCount(Loss.GlobalId);
                            if (vidcount > clmvidcount)
                            {
                                string imageid = Model.SaveImage(name, f, pktsize + seed, 1, chkKeepPicName.IsChecked);
                                Model.SetFileCreationDt(imageid, file);
                                txtNotes.IsEnabled = true;
                            }
                            else
                            {
                                // On reaching the video limit, the method returns at once. Later
                                // files are not processed, and the corrupted-file and
                                // invalid-character messages, the workflow update and resetCanvas
                                // are all skipped. The finally block still restores the cursor.
                                wndMessageBox.Instance.ShowMessage(String.Format("You have reached the maximum number of video files per claim upload limit ({0} per file).", vidcount));
                                return;
                            }
                        }
                        else
                        {
                            IsCorruptedPictureFound = true;
                        }
                    }
                    else
                    {
                        hasError = true;
                    }
                }

                if (IsCorruptedPictureFound)
                {
                    wndMessageBox.Instance.ShowError(this, Application.Current.Resources["rKeycorruptedpicture"] as string);
                }
                OnUpdateWorkflowStatus();
                resetCanvas();
                if (hasError)
                {
                    wndMessageBox.Instance.ShowError(this, "Some of the file(s) couldn't be saved due to the presence of invalid characters in file path.");
                }
            }
            catch { throw; }
            finally
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                cpb.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Called through the camera window's SaveAction. It stores the captured bitmap at the
        /// reported resolution, enables notes, updates the workflow status and refreshes the
        /// toolbar state.
        /// </summary>
        void SaveImage(System.Drawing.Image image, Resolution r)
        {
            try
            {
                Model.SaveImage(image, r.Width, r.Height);
                txtNotes.IsEnabled = true;
                OnUpdateWorkflowStatus();
                resetCanvas();
            }
            catch
            {
                throw;
            }
        }

        public enum ImageFormat
        {
            bmp,
            jpeg,
            gif,
            tiff,
            png,
            unknown
        }

        /// <summary>
        /// Tests the leading bytes against fixed prefixes in the order written, and the first match
        /// wins. Take on a shorter array yields fewer bytes, so SequenceEqual fails and an empty
        /// array gives unknown. The final three-byte prefix is also the start of the three longer
        /// jpeg prefixes, so any array beginning with those three bytes is reported as jpeg.
        /// </summary>
        public static ImageFormat GetImageFormat(byte[] bytes)
        {
            var bmp = Encoding.ASCII.GetBytes("BM");
            var gif = Encoding.ASCII.GetBytes("GIF");
            var png = new byte[] { 137, 80, 78, 71 };
            var tiff = new byte[] { 73, 73, 42 };
            var tiff2 = new byte[] { 77, 77, 42 };
            var jpeg = new byte[] { 255, 216, 255, 224 };
            var jpeg2 = new byte[] { 255, 216, 255, 225 };
            var jpeg3 = new byte[] { 255, 216, 255, 226 };
            var jpeg4 = new byte[] { 255, 216, 255 };

            if (bmp.SequenceEqual(bytes.Take(bmp.Length)))
                return ImageFormat.bmp;

            if (gif.SequenceEqual(bytes.Take(gif.Length)))
                return ImageFormat.gif;

            if (png.SequenceEqual(bytes.Take(png.Length)))
                return ImageFormat.png;

            if (tiff.SequenceEqual(bytes.Take(tiff.Length)))
                return ImageFormat.tiff;

            if (tiff2.SequenceEqual(bytes.Take(tiff2.Length)))
                return ImageFormat.tiff;

            if (jpeg.SequenceEqual(bytes.Take(jpeg.Length)))
                return ImageFormat.jpeg;

            if (jpeg2.SequenceEqual(bytes.Take(jpeg2.Length)))
                return ImageFormat.jpeg;

            if (jpeg3.SequenceEqual(bytes.Take(jpeg3.Length)))
                return ImageFormat.jpeg;

            if (jpeg4.SequenceEqual(bytes.Take(jpeg4.Length)))
                return ImageFormat.jpeg;

            return ImageFormat.unknown;
        }

        /// <summary>
        /// Decides by file extension alone and is case-insensitive because of ToUpper. The file
        /// content is never opened. Any exception while reading the extension yields false.
        /// </summary>
        private bool IsValidImage(string path)
        {
            try
            {
                switch (System.IO.Path.GetExtension(path).ToUpper())
                {
                    case ".BMP":
                    case ".JPEG":
                    case ".JPG":
                    case ".GIF":
                    case ".TIF":
                    case ".TIFF":
                    case ".PNG":
                        return true;
                    default:
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Extension-only check for the video types, the same as IsValidImage. A path with no
        /// extension yields an empty string and therefore false.
        /// </summary>
        private bool IsValidVideo(string path)
        {
            try
            {
                switch (System.IO.Path.GetExtension(path).ToUpper())
                {
                    case ".MP4":
                    case ".AVI":
                    case ".MPEG":
                    case ".FLV":
                        return true;
                    default:
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }

        private bool Save(ImageItem Image)
        {
            return Save(Image, false);
        }
        /// <summary>
        /// Renders the canvas over the image file at Image.ImageLoc and returns true when the file
        /// was handled. An empty canvas (no background and no child elements), a path that fails
        /// the whitelist check or a missing file return false without writing anything. Errors are
        /// logged, shown to the user and turned into false.
        /// </summary>
        private bool Save(ImageItem Image, bool isSavedForExport)
        {
            if (icMainImage.Background == null
                && icMainImage.Children.Count == 0
                )
            {
                return false;
            }

            // The scroll offsets are captured and the pane is scrolled to its start before
            // rendering. SaveImageToDisc scrolls back to scwid and schei once the encoding is
            // done.
            double scwid = svDrawingPane.HorizontalOffset;
            svDrawingPane.ScrollToHome();
            double schei = svDrawingPane.VerticalOffset;
            svDrawingPane.ScrollToLeftEnd();
            int left = Convert.ToInt32(icMainImage.Margin.Left);
            int top = Convert.ToInt32(icMainImage.Margin.Top);

            var sourcefilePath = Image.ImageLoc;

            try
            {
                string imageFormat = Image.ImageExtension;
                var destFile = sourcefilePath;
                if (PADDataManager.DataUtil.CommonDataUtils.Whitelist_Path_Validation(destFile))
                {
                    if (File.Exists(destFile))
                    {
                        // A video is not re-rendered. Only PreviousImage is updated, and the
                        // method still reports success.
                        if (imageFormat.Contains("mp4"))
                        {
                            Model.PreviousImage = Model.CurrentImage;
                        }
                        else
                        {
                            double _dpiX = 96, _dpiY = 96;

                            using (System.Drawing.Bitmap bitm = new System.Drawing.Bitmap(sourcefilePath))
                            {
                                try
                                {
                                    _dpiX = bitm.HorizontalResolution;
                                    _dpiY = bitm.VerticalResolution;
                                }
                                catch { }
                            }

                            // The original bytes are kept because FileMode.Create truncates the
                            // file. If rendering or saving the annotation throws, the catch block
                            // rewrites those bytes and rethrows, and the outer catch then logs the
                            // error and returns false.
                            byte[] originalBytes = File.ReadAllBytes(destFile);
                            using (FileStream stream = new FileStream(Path.GetFullPath(destFile), FileMode.Create, FileAccess.Write))
                            {
                                try
                                {
                                    // The order matters: the file is written first, the model
                                    // records the annotated image, and the transform sliders are
                                    // reset last.
                                    SaveImageToDisc(Image, isSavedForExport, scwid, schei, imageFormat, stream);
                                    Model.SaveAnnotedImage(Image);
                                    InitializeScrollers();
                                }
                                catch (Exception)
                                {
                                    stream.Dispose();
                                    File.WriteAllBytes(Path.GetFullPath(destFile), originalBytes);
                                    throw;
                                }
                                stream.Dispose();
                            }
                        }
                        return true;
                    }
                }

                return false;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                wndMessageBox.Instance.ShowError(this, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Renders icMainImage at 96 dpi into a bitmap whose pixel size is its ActualWidth and
        /// ActualHeight truncated to whole numbers (769.6 becomes 769). The bitmap is encoded in
        /// the format matching the file's extension and written to the stream. The scroll offsets
        /// are then restored, the item is marked saved unless this save is for an export, and GPS
        /// values are read from the frame's metadata.
        /// </summary>
        private void SaveImageToDisc(ImageItem Image, bool isSavedForExport, double scwid, double schei, string imageFormat, FileStream stream)
        {
            RenderTargetBitmap renderBitmap = new RenderTargetBitmap((int)icMainImage.ActualWidth, (int)icMainImage.ActualHeight, 96d, 96d, PixelFormats.Default);
            renderBitmap.Render(icMainImage);
            BitmapFrame bmp = BitmapFrame.Create(renderBitmap);

            switch (imageFormat.ToLower())
            {
                case JPG_FORMAT:
                    JpegBitmapEncoder encoder1 = new JpegBitmapEncoder();
                    encoder1.Frames.Add(bmp);
                    encoder1.Save(stream);
                    stream.Close();
                    break;
                case JPEG_FORMAT:
                    JpegBitmapEncoder encoder2 = new JpegBitmapEncoder();
                    encoder2.Frames.Add(bmp);
                    encoder2.Save(stream);
                    stream.Close();
                    break;
                case PNG_FORMAT:
                    PngBitmapEncoder encoder3 = new PngBitmapEncoder();
                    encoder3.Frames.Add(bmp);
                    encoder3.Save(stream);
                    stream.Close();
                    break;
                case BMP_FORMAT:
                    BmpBitmapEncoder encoder4 = new BmpBitmapEncoder();
                    encoder4.Frames.Add(bmp);
                    encoder4.Save(stream);
                    stream.Close();
                    break;
                case ".gif":
                    GifBitmapEncoder encoder5 = new GifBitmapEncoder();
                    encoder5.Frames.Add(bmp);
                    encoder5.Save(stream);
                    stream.Close();
                    break;
                case ".tif":
                case ".tiff":
                    TiffBitmapEncoder encoder6 = new TiffBitmapEncoder();
                    encoder6.Frames.Add(bmp);
                    encoder6.Save(stream);
                    stream.Close();
                    break;
            }

            double dinoribon = 0;
            double dinotop = 0;
            svDrawingPane.ScrollToHorizontalOffset(scwid);
            svDrawingPane.ScrollToVerticalOffset(schei);

            if (!isSavedForExport)
            {
                Image.LastStatus = true;
            }

            // Both coordinates are converted before either is assigned. A null metadata object, a
            // missing query result or a short array therefore logs the error and leaves Latitude
            // and Longitude unchanged.
            try
            {
                BitmapMetadata props = (BitmapMetadata)bmp.Metadata;
                dinoribon = ConvertCoordinate(props.GetQuery("/app1/ifd/gps/subifd:{ulong=2}") as ulong[]);
                dinotop = ConvertCoordinate(props.GetQuery("/app1/ifd/gps/subifd:{ulong=4}") as ulong[]);
                Image.Latitude = dinoribon;
                Image.Longitude = dinotop;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Expects three values (degrees, minutes and seconds) and subtracts the fixed offsets
        /// shown from each. It returns d + m/60 + s/3600, floored to six decimals. For example,
        /// after the subtraction d=10, m=30 and s=36 give 10 + 0.5 + 0.01 = 10.51. An array with
        /// fewer than three values throws, and the caller catches that.
        /// </summary>
        private static double ConvertCoordinate(ulong[] coordinates)
        {
            // Show as difference between reported value and big bias
            int d = (int)(coordinates[0] - 4294967296);
            int m = (int)(coordinates[1] - 4294967296);
            double s = (coordinates[2] - 429496729600) / 100.0;

            double value = d + m / 60.0 + s / 3600.0;
            return Math.Floor(value * 1e6) / 1e6;
        }

        /// <summary>
        /// Puts the transform sliders back to identity (no rotation, shift or skew, and scale 1).
        /// Each value that actually changes raises Slider_ValueChanged, which sets IsStrokeUsed
        /// again. SaveChanges clears that flag only after Save returns, so the order of these calls
        /// matters.
        /// </summary>
        private void InitializeScrollers()
        {
            RotationSlider.Value = TranslateYSlider.Value = TranslateXSlider.Value = SkewSlider.Value = 0;
            ScaleSlider.Value = 1;
        }

        /// <summary>
        /// The model's toolbar is enabled exactly when the current image list is not empty.
        /// </summary>
        private void resetCanvas()
        {
            try
            {
                if (Model.ImageList.Count == 0)
                {
                    Model.ToolbarEnable = false;
                }
                else
                {
                    Model.ToolbarEnable = true;
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// The note is saved while Model.CurrentImage still points at the old area's image, before
        /// AreaChanged swaps the list. The picture border is 0 when images exist and 1 when the
        /// area is empty.
        /// </summary>
        private void lstHeader_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                SaveNote();
                AreaChanged();
                brdImg.BorderThickness = Model.ImageList.Count > 0 ? new Thickness(0) : new Thickness(1);
            }
            catch { }
        }

        /// <summary>
        /// Reloads the image list for the newly selected tree item, but only while IsFirstReload is
        /// true. With no selection, IsFirstReload becomes null and later calls skip the reload. The
        /// video player is hidden first. RefreshicMainImage runs either way, so the strokes and
        /// dirty flags are always cleared on an area change.
        /// </summary>
        private void AreaChanged()
        {
            try
            {
                GC.Collect();
                PhotoTree item = lstHeaders.SelectedItem as PhotoTree;

                if (Model.IsFirstReload == true)
                {
                    icMainImageVideo.Visibility = Visibility.Collapsed;
                    brdVideocontrols.Visibility = Visibility.Collapsed;
                    if (lstHeaders.SelectedItem != null && lstHeaders.SelectedItem is PhotoTree)
                    {
                        // Setting ImageList to null makes the model rebuild it for the new tree
                        // item. The 500 ms sleep blocks the UI thread before the list is read.
                        Model.ImageList = null;
                        Thread.Sleep(500);
                        Model.IsAreaSelected = Model._currentTreeItem == null ? false : true;
                        try
                        {
                            Model.TotalPageNo = 1;
                            if (Model._imageList != null)
                            {
                                // The page count rounds up. For example, 23 images at 10 per page
                                // give 3 pages. It stays at 1 when the backing list is null or the
                                // calculation throws.
                                Model.TotalPageNo = Math.Ceiling(Model._imageList.Count / (double)Model.PicPerPage);
                            }
                        }
                        catch { }
                        ReloadImages();
                    }
                    if (lstHeaders.SelectedItem == null)
                    {
                        Model.IsFirstReload = null;
                    }
                }

                RefreshicMainImage();
            }

            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Saves any pending canvas edits unless a selection load is already running, because
        /// IsSelectedImageLoad guards against saving twice. It then resets validation and notes,
        /// returns to page 1, fills that page, rebinds the lists and defaults the tag to the first
        /// one. An empty list makes Items[0] throw, and that is swallowed after the page has been
        /// loaded.
        /// </summary>
        private void ReloadImages()
        {
            try
            {
                this.Cursor = System.Windows.Input.Cursors.Wait;
                cpb.Visibility = Visibility.Visible;

                if ((IsStrokeUsed || IsPictureTextUsed || IsPictureNoteUsed || IsPicTextChangeDirty) && !Model.IsSelectedImageLoad)
                    SaveChanges(Model.CurrentImage);

                Model.SetValidationMessage();
                txtNotes.ClearText();
                Model.PageNo = 1;
                Model.SetImageListByPage();
                LoadPicture();
                if (Model.selectedTag == null)
                    Model.selectedTag = Model.Tags[0];
                lstPhotos.ScrollIntoView(lstPhotos.Items[0]);
            }
            catch
            { }
            finally
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
                cpb.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Resets the editor for the current tree item. Notes are enabled only if the item has
        /// images, the overlay text box is removed, the text toolbar is hidden, ink mode is
        /// selected and the strokes are cleared.
        /// </summary>
        private void SelectPicture()
        {
            resetCanvas();
            if (Model.CurrentTreeItem.ImageCount == 0)
            {
                txtNotes.IsEnabled = false;
            }
            else
            {
                txtNotes.IsEnabled = true;
            }

            if (icMainImage.Children.Count > 0)
                icMainImage.Children.Clear();

            setControlsVisibility(false);

            radInk.IsChecked = true;
            RefreshicMainImage();

            SetRemovebtnStyle();
        }

        /// <summary>
        /// Shorthand for the shared data manager used across the download and note code.
        /// </summary>
        protected DataManager DataUtil { get { return PADDataManager.DataUtil; } }

        protected DownLoadDataUtil DownloadUtil { get { return DataUtil.DownLoadDataUtil; } }

        #endregion

        #region Picture events.

        /// <summary>
        /// Saves the canvas for ImgItem and, on success, clears IsStrokeUsed and raises a
        /// confirmation message. A canvas in Select mode is first switched through rad_Click with
        /// radText, as SaveImage also does. Failures are logged only and are not shown to the user.
        /// </summary>
        private void SaveChanges(ImageItem ImgItem)
        {
            try
            {
                if (icMainImage.EditingMode == InkCanvasEditingMode.Select)
                    rad_Click(radText, null);
                if (Save(ImgItem))
                {
                    IsStrokeUsed = false;
                    OnInvokeMessage("Item saved successfully", MessageSensitivity.INFORMATION);
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// The note is saved before the selection is processed, and then the text and note flags
        /// are cleared. When the model reports another operation (a move or export popup), the
        /// canvas is not reloaded for this selection.
        /// </summary>
        private void lstPhotos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SaveNote();
            IsPicTextChangeDirty = false;
            IsPictureNoteUsed = false;

            if (!Model.IsOtherOperation)
                ImageSaveAndFocus();
        }

        /// <summary>
        /// Loads the newly selected list item into the editor. First it auto-saves the edits of the
        /// item that was shown before. It does nothing while a download runs. IsSelectedImageLoad
        /// stays true for the whole load, so that ReloadImages does not save a second time, and it
        /// is cleared on both the success path and the error path.
        /// </summary>
        public void ImageSaveAndFocus()
        {
            try
            {
                if (Model.IsDownloadInProgress) return;
                Model.IsSelectedImageLoad = true;
                {
                    svimgctr = 0;
                    spPicSliders.Visibility = Visibility.Collapsed;
                    svDrawingPane.IsEnabled = Model.ImageList.Count > 0;

                    if (lstPhotos.SelectedItem != null)
                    {
                        spPicSliders.Visibility = Visibility.Visible;
                        ImageItem li = lstPhotos.SelectedItem as ImageItem;

                        // PreviousImage changes only when a different object is selected.
                        // Reselecting the same item keeps the earlier previous image.
                        if (!ReferenceEquals(li, Model.CurrentImage))
                        {
                            Model.PreviousImage = Model.CurrentImage;
                        }

                        Model.CurrentImage = li;

                        // The auto-save runs before SetMainImagedimention replaces the background,
                        // so the canvas still shows the previous image when it is rendered over
                        // that image's file. It is skipped when the item has left the list or the
                        // user has just saved explicitly. Ink edits are also recorded with the
                        // ANNOTATE edit status.
                        if (Model.ImageList.IndexOf(Model.PreviousImage) != -1)
                        {
                            if ((IsStrokeUsed || Model.PreviousImage.CanSave) && !IsAnnotedSaveBtnClicked)
                            {
                                if (IsStrokeUsed)
                                {
                                    DataUtil.ImageUtils.SaveImageEditStatusForS3(Model.PreviousImage.ImageId, "ANNOTATE");
                                }
                                SaveChanges(Model.PreviousImage);
                            }
                        }

                        SetMainImagedimention(li);

                        RefreshicMainImage();
                        SetRemovebtnStyle();

                        // Media type 1 is a video. The canvas is hidden and the file plays from
                        // its path as a URI. Any other media type shows the canvas and stops the
                        // player.
                        if (li.MediaType == 1)
                        {
                            icMainImage.Visibility = Visibility.Collapsed;
                            icVideo.Visibility = Visibility.Visible;
                            icMainImageVideo.Visibility = Visibility.Visible;
                            icMainImageVideo.Source = new System.Uri(li.ImageLoc);
                            icMainImageVideo.Play();
                            brdVideocontrols.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            icMainImage.Visibility = Visibility.Visible;
                            CloseVideo();
                        }
                    }
                    else
                    {
                        IsPicTextChangeDirty = false;
                    }

                    // In drag mode the canvas stays read-only even after a new picture loads.
                    if (rbDrag.IsChecked.HasValue && rbDrag.IsChecked.Value) icMainImage.EditingMode = InkCanvasEditingMode.None;
                }
                Model.IsSelectedImageLoad = false;

            }
            catch (Exception ex)
            {
                Model.IsSelectedImageLoad = false;
                LogExtensions.LogThis(ex);
            }
        }


        /// <summary>
        /// For a picture (media type 0), reads its pixel size with System.Drawing and fits it into
        /// 770 x 426 without enlarging. The file is loaded through a MemoryStream with OnLoad
        /// caching, so the file is not held open and Save can overwrite it later. The note, the
        /// overlay and the ink mode are then reset. Every exception is swallowed without logging.
        /// </summary>
        private void SetMainImagedimention(ImageItem li)
        {
            try
            {
                if (li.MediaType == 0)
                {
                    Size wh = new Size(1, 1);
                    using (System.Drawing.Bitmap sourceimage = new System.Drawing.Bitmap(li.ImageLoc)) //Grab Image Dims
                    {
                        wh.Height = sourceimage.Height;
                        wh.Width = sourceimage.Width;
                    }

                    // For example, 1540 x 852 scales by min(770/1540, 426/852) = 0.5 to 770 x 426.
                    // An image of 400 x 300 keeps its size, because the caps shrink to the source
                    // size.
                    wh = ResizeKeepAspect(wh, 770, 426);  //Convert To Aspect Ratio (this is set for the original size of the picture wizard.)

                    byte[] byteArray = File.ReadAllBytes(li.ImageLoc);
                    MemoryStream ms = new MemoryStream();
                    ms.Write(byteArray, 0, byteArray.Length);
                    ms.Seek(0, SeekOrigin.Begin);
                    BitmapImage img = new BitmapImage();
                    img.BeginInit();
                    img.CacheOption = BitmapCacheOption.OnLoad;
                    img.StreamSource = ms;
                    img.EndInit();
                    li.ImageBitmapContent = img;
                    ImageBrush cf = new ImageBrush(li.ImageBitmapContent);
                    icMainImage.Width = wh.Width;
                    icMainImage.Height = wh.Height;
                    icMainImage.Background = cf;
                }
                txtNotes.txtDescription.Text = Model.CurrentImage.ImageNote;
                if (icMainImage.Children.Count > 0)
                    icMainImage.Children.Clear();

                setControlsVisibility(false);

                radInk.IsChecked = true;
            }
            catch (Exception)
            {
                ;
            }
        }

        /// <summary>
        /// When enlarge is false the caps never exceed the source size, so the factor is at most 1.
        /// For example, 1000 x 500 capped to 770 x 426 gives min(0.77, 0.852) = 0.77, which
        /// produces 770 x 385. Decimal arithmetic is used, and a zero source dimension throws
        /// DivideByZeroException.
        /// </summary>
        public Size ResizeKeepAspect(Size src, int maxWidth, int maxHeight, bool enlarge = false) //This maintains appect ratio.
        {
            maxWidth = enlarge ? maxWidth : (int)Math.Min(maxWidth, src.Width);
            maxHeight = enlarge ? maxHeight : (int)Math.Min(maxHeight, src.Height);

            decimal rnd = Math.Min(maxWidth / (decimal)src.Width, maxHeight / (decimal)src.Height);
            return new Size((int)Math.Round((decimal)src.Width * rnd), (int)Math.Round((decimal)src.Height * rnd));
        }

        /// <summary>
        /// Stops the seek timer and the player and hides both video areas. The media Source is kept
        /// unless the caller clears it.
        /// </summary>
        private void CloseVideo()
        {
            _timer.Stop();
            icVideo.Visibility = Visibility.Collapsed;
            icMainImageVideo.Stop();
            brdVideocontrols.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Picture Text

        /// <summary>
        /// Uses reflection to read every public static property of Brushes, each a SolidColorBrush,
        /// and adds one swatch Border per colour to ugColors in reflection order. Every swatch
        /// shares ColorPicker_MouseDown.
        /// </summary>
        void createGridOfColor()
        {
            PropertyInfo[] list = typeof(Brushes).GetProperties(BindingFlags.Static | BindingFlags.Public);
            foreach (var p in list)
            {
                Border cb = new Border();
                cb.Background = (SolidColorBrush)p.GetValue(null, null);

                cb.BorderBrush = Brushes.Transparent;
                cb.MouseDown += new MouseButtonEventHandler(ColorPicker_MouseDown);
                ugColors.Children.Add(cb);
            }
        }

        IList<int> GetThicknessPoints()
        {
            IList<int> points = new List<int>();
            for (int i = 1; i <= 10; i++)
                points.Add(i);
            return points;
        }

        /// <summary>
        /// Builds fresh drawing attributes with the chosen size in both directions, copying only
        /// the current colour and the highlighter setting. Any other attribute on the old defaults
        /// goes back to its default value.
        /// </summary>
        private void cmbWidth_SelectionChanged(object sender, SelectionChangedEventArgs e) //Ink Stroke Thinkness control.
        {
            DrawingAttributes newAttributes = new DrawingAttributes();
            newAttributes.Width = Convert.ToInt32(cmbWidth.SelectedValue);
            newAttributes.Height = Convert.ToInt32(cmbWidth.SelectedValue);
            newAttributes.Color = icMainImage.DefaultDrawingAttributes.Color;
            newAttributes.IsHighlighter = icMainImage.DefaultDrawingAttributes.IsHighlighter;
            icMainImage.DefaultDrawingAttributes = newAttributes;
        }

        /// <summary>
        /// Moves the highlight to the clicked swatch and makes its colour the pen colour. The
        /// colour is also applied to the current selection in the overlay text box, which is
        /// created here if it does not exist yet. The dropdown toggle is closed. A failure while
        /// colouring the text is logged without undoing the pen change.
        /// </summary>
        private void ColorPicker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (previousElement != null)
                    previousElement.BorderThickness = new Thickness(0);

                Border clickedElement = sender as Border;
                clickedElement.BorderBrush = new SolidColorBrush(Colors.Black);
                clickedElement.BorderThickness = new Thickness(1);

                SolidColorBrush str = (SolidColorBrush)clickedElement.Background;
                icMainImage.DefaultDrawingAttributes.Color = str.Color;

                previousElement = clickedElement;
                tbtnselectedColor.Background = new SolidColorBrush(icMainImage.DefaultDrawingAttributes.Color);
                tbtnselectedColor.IsChecked = false;

                try
                {
                    this.ImageText.Selection.ApplyPropertyValue(Run.ForegroundProperty, new SolidColorBrush(icMainImage.DefaultDrawingAttributes.Color));
                }
                catch (Exception ex)
                {
                    LogExtensions.LogThis(ex);
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Fills the overlay text box with blank padding: Height/2 lines from the first loop, then
        /// the same number again appended from asdist1. For example, a 300 x 200 canvas gives 100 +
        /// 100 lines, each made of 100 groups of three spaces, that is 300 spaces per line. Only
        /// the first call, with i = 0, builds the line, and later calls reuse it.
        /// </summary>
        private void SetRischTexr()
        {
            try
            {
                string sdist = "";
                string asdist1 = "";
                for (int i = 0; i < (int)(icMainImage.Height / 2); i++)
                {
                    sdist += GetLineText(i, (int)icMainImage.Width / 3) + System.Environment.NewLine;
                    asdist1 += GetLineText(i + 1, (int)icMainImage.Width / 3) + System.Environment.NewLine;
                }
                sdist += asdist1;
                this.ImageText.AppendText(sdist);
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// A value of 0 rebuilds LineText as length groups of three spaces, so a length of 4 gives
        /// 12 spaces. Any other value returns the cached line unchanged, whatever the length.
        /// </summary>
        private string GetLineText(int value, int length)
        {
            try
            {
                if (value == 0)
                {
                    this.LineText = "";
                    for (int i = 0; i < length; i++)
                    {
                        this.LineText += "   ";
                    }
                    return this.LineText;
                }
                else
                    return this.LineText;
            }
            catch
            {
                return this.LineText;
            }
        }

        /// <summary>
        /// Builds the overlay text box on first access and sizes it to the canvas as it is at that
        /// moment. That is why rad_Click discards it before text mode starts. The box is
        /// transparent and has no padding, no scrollbars and no Return or Tab input, and it gets
        /// the colour and key handlers.
        /// </summary>
        public RichTextBox ImageText
        {
            get
            {
                if (_rchTextBox == null)
                {
                    _rchTextBox = new RichTextBox();
                    _rchTextBox.Name = "rctxt";
                    _rchTextBox.Width = icMainImage.Width;
                    _rchTextBox.Height = icMainImage.Height;
                    _rchTextBox.Padding = RtextBoxborderThickness;
                    _rchTextBox.Background = new SolidColorBrush(Colors.Transparent);
                    _rchTextBox.AcceptsReturn = false;
                    _rchTextBox.AcceptsTab = false;
                    _rchTextBox.AutoWordSelection = false;
                    _rchTextBox.AllowDrop = true;
                    _rchTextBox.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    _rchTextBox.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    _rchTextBox.PreviewKeyDown += _rchTextBox_PreviewKeyDown;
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

        /// <summary>
        /// The current pen colour is applied to the selection before each typed character is
        /// inserted, so new text takes the colour of the ink.
        /// </summary>
        private void _rchTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            this.ImageText.Selection.ApplyPropertyValue(Run.ForegroundProperty, new SolidColorBrush(icMainImage.DefaultDrawingAttributes.Color));
        }

        /// <summary>
        /// Delete or Backspace appends a padding line as long as the selected text, so that
        /// deleting does not shorten the padded area. Any key marks the text as used and flags the
        /// current image as savable and checked.
        /// </summary>
        void _rchTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.IsDown && (e.Key == Key.Delete || e.Key == Key.Back))
                {
                    this.ImageText.AppendText(this.GetLineText(0, this.ImageText.Selection.Text.Length));
                }

                IsPictureTextUsed = true;

                if (Model.CurrentImage != null)
                {
                    Model.CurrentImage.IsChecked = true;
                    Model.CurrentImage.CanSave = true;
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        private void mnuitem_Click(object sender, RoutedEventArgs e) //End text editing.
        {
            this.ImageText.Focus();
            this.ImageText.Focusable = true;
        }

        #endregion

        #region ILoss members

        /// <summary>
        /// Optional licence callback supplied by the host and invoked during loading with the
        /// picture option and the installation result.
        /// </summary>
        public Action<LicenceOptions, bool> LicenceException { get; set; }
        /// <summary>
        /// Must be set before Model is first read, because the model is built from it.
        /// </summary>
        public PredictADry.BizLogic.Loss Loss { get; set; }
        private event InvokeMessageDelegate _invokeMessage;
        public event InvokeMessageDelegate InvokeMessage
        {
            add { _invokeMessage += value; }
            remove { _invokeMessage -= value; }
        }
        /// <summary>
        /// Raises the message event only when a subscriber exists, so the control can run without a
        /// host listening.
        /// </summary>
        protected virtual void OnInvokeMessage(string message, MessageSensitivity sensitivity)
        {
            if (_invokeMessage != null)
                _invokeMessage(message, sensitivity);
        }

        /// <summary>
        /// Clears the canvas for a fresh start. All strokes are selected and removed one by one,
        /// and every edit flag and the current image's CanSave flag are reset. Editing returns to
        /// Ink mode. The caller has to save anything worth keeping beforehand, because nothing is
        /// saved here.
        /// </summary>
        private void RefreshicMainImage()
        {
            try
            {
                icMainImage.Select(icMainImage.Strokes);
                if (icMainImage.GetSelectedStrokes().Count > 0)
                {
                    foreach (Stroke _stroke in icMainImage.GetSelectedStrokes())
                        icMainImage.Strokes.Remove(_stroke);
                }
                IsStrokeUsed = false;
                IsPictureTextUsed = false;
                IsPictureNoteUsed = false;
                if (Model.CurrentImage != null)
                    Model.CurrentImage.CanSave = false;
                IsPicTextChangeDirty = false;
                IsAnnotedSaveBtnClicked = false;
                icMainImage.EditingMode = InkCanvasEditingMode.Ink;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        private void SaveImage()
        {
            SaveImage(false);
        }

        /// <summary>
        /// The explicit save path. It marks the save as done by the user so the selection change it
        /// triggers does not auto-save again, leaves Select mode and copies the notes text into the
        /// image. After a successful save, the list item whose ImageId matches PreviousImage is
        /// selected again.
        /// </summary>
        private void SaveImage(bool isSaveForExport)
        {
            IsAnnotedSaveBtnClicked = true;
            if (icMainImage.EditingMode == InkCanvasEditingMode.Select)
                rad_Click(radText, null);

            Model.CurrentImage.ImageNote = txtNotes.GetText();
            if (Save(Model.CurrentImage, isSaveForExport))
            {
                for (int i = 0; i < Model.ImageList.Count; i++)
                {
                    if (Model.ImageList[i].ImageId == Model.PreviousImage.ImageId)
                    {
                        lstPhotos.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the add-files flow and then restores the selection to the current image in both
        /// lists. It refreshes drag availability, the remove button, tag counts, tag error status
        /// and the range text. The finally block hides cpb and clears the progress text even when
        /// the dialog was cancelled.
        /// </summary>
        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LogExtensions.LogThis("Add picture called");
                tbDownloadProgress.Text = "Adding images...";
                LoadClick();
                var previtem = Model.CurrentImage;
                lstPhotos.SelectedItem = previtem;
                lstDragPhotos.SelectedItem = previtem;
                rbDrag.IsEnabled = Model.IsImagelistAvailable;
                SetRemovebtnStyle();
                RefreshTagCount();
                Model.ResetTagErrorStatus();
                Model.OnPropertyChanged("ImageRangeMessage");
            }
            catch
            {
            }
            finally
            {
                cpb.Visibility = Visibility.Collapsed;
                tbDownloadProgress.Text = string.Empty;
            }
        }

        /// <summary>
        /// Keeps the selected tag's Code, sets Tags to null so the model supplies an updated list,
        /// and reselects by Code. If no tag with that code exists any more, SelectedTag becomes
        /// null.
        /// </summary>
        private void RefreshTagCount()
        {
            var temp = Model.SelectedTag;
            Model.Tags = null;
            Model.SelectedTag = Model.Tags.FirstOrDefault(i => i.Code.Equals(temp.Code));
        }

        /// <summary>
        /// Sets the style for the Remove/Clear button of the images.
        /// </summary>
        private void SetRemovebtnStyle()
        {
            try
            {
                // btnSave is the button whose click removes the current image (see btnSave_Click).
                // It is enabled only while the list has items, and an empty list also blanks the
                // canvas background.
                if (Model.ImageList.Count == 0)
                {
                    icMainImage.Background = null;
                    btnSave.IsEnabled = false;
                }
                else
                {
                    btnSave.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Removes the current image. The video is stopped first, and the explicit-save flag is set
        /// so that no auto-save writes to the image being removed. All follow-up refreshes run only
        /// if RemoveImage reports that something was removed.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            CloseVideo();
            LogExtensions.LogThis("Delete picture loaded");

            IsAnnotedSaveBtnClicked = true;
            bool toremove = Model.RemoveImage();
            if (toremove)
            {
                if (Model.CurrentTreeItem.ImageCount == 0)
                    txtNotes.IsEnabled = false;
                RefreshicMainImage();
                SetRemovebtnStyle();
                OnUpdateWorkflowStatus();
                resetCanvas();

                rbDrag.IsEnabled = Model.IsImagelistAvailable;
                IsStatusDirty = true;
                RefreshTagCount();
                Model.ResetTagErrorStatus();
                Model.OnPropertyChanged("ImageRangeMessage");
            }
        }

        public bool IsCameraPresent
        {
            get
            {
                return _iscamerapresent;
            }
            set
            {
                _iscamerapresent = value;
            }
        }

        /// <summary>
        /// Probes for a camera through a WebCam object attached to a temporary PictureBox. The
        /// result is stored through Dispatcher.Invoke, so the method can run on a background thread
        /// while IsCameraPresent is updated on the UI thread.
        /// </summary>
        private void IsCameraExists()
        {
            using (WebCam wcam = new WebCam())
            {
                bool isCameraExists = false;
                PADDataManager.DataUtil.LoggerUtils.SaveNewLoggerValue("2. before picturebox obj creation", "Info", "PAD.Wizards.ucPictureWiz", LogTypes.Trace);
                System.Windows.Forms.PictureBox picCapture = new System.Windows.Forms.PictureBox();
                wcam.Container = picCapture;

                PADDataManager.DataUtil.LoggerUtils.SaveNewLoggerValue("3. after picturebox obj creation", "Info", "PAD.Wizards.ucPictureWiz", LogTypes.Trace);
                isCameraExists = wcam.IsExistCamera();

                PADDataManager.DataUtil.LoggerUtils.SaveNewLoggerValue("8. isCameraExists: " + isCameraExists.ToString(), "Info", "PAD.Wizards.ucPictureWiz", LogTypes.Trace);

                this.Dispatcher.Invoke(new Action(() =>
                {
                    PADDataManager.DataUtil.LoggerUtils.SaveNewLoggerValue("9. dispatcher start", "Info", "PAD.Wizards.ucPictureWiz", LogTypes.Trace);

                    IsCameraPresent = isCameraExists;

                    PADDataManager.DataUtil.LoggerUtils.SaveNewLoggerValue("10. this.btnCamera.Visibility" + this.btnCamera.Visibility.ToString(), "Info", "PAD.Wizards.ucPictureWiz", LogTypes.Trace);
                }));
            }
        }

        private PAD.Mitigation.wndPicrurePanel WinPanel
        {
            get { return _WinPanel; }
            set
            {
                _WinPanel = value;
            }
        }

        /// <summary>
        /// Always closes the open camera window and creates a new one, so every click starts a
        /// fresh capture session. With no camera reported, only an error dialog is shown.
        /// </summary>
        private void btnCamera_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                #region close existing camera instance

                if (WinPanel != null)
                {
                    try
                    {
                        WinPanel.Close();
                    }
                    catch { }
                }
                WinPanel = null;
                #endregion

                PADDataManager.DataUtil.LoggerUtils.SaveNewLoggerValue("test", "Info", "PAD.Wizards.ucPictureWiz", LogTypes.Trace);
                if (IsCameraPresent)
                {
                    if (WinPanel == null)
                    {
                        WinPanel = new PAD.Mitigation.wndPicrurePanel();
                        // The window calls this delegate with a sender whose Tag holds the
                        // captured System.Drawing.Bitmap, together with the resolution. It returns
                        // true only when a bitmap was present and saved. A missing bitmap, or an
                        // exception, which is logged, returns false.
                        WinPanel.SaveAction = (s, r) =>
                        {
                            if (s.Tag != null)
                            {
                                try
                                {
                                    System.Drawing.Bitmap newimg = s.Tag as System.Drawing.Bitmap;

                                    if (newimg != null)
                                    {
                                        SaveImage(newimg, r);

                                        return true;
                                    }
                                    return false;
                                }
                                catch (Exception ex)
                                {
                                    LogExtensions.LogThis(ex);
                                }
                            }
                            return false;
                        };
                    }
                    PADDataManager.DataUtil.LoggerUtils.SaveNewLoggerValue("test", "Info", "PAD.Wizards.ucPictureWiz", LogTypes.Trace);
                    WinPanel.Show();
                    WinPanel.Activate();
                    PADDataManager.DataUtil.LoggerUtils.SaveNewLoggerValue("test", "Info", "PAD.Wizards.ucPictureWiz", LogTypes.Trace);
                }
                else
                {
                    wndMessageBox.Instance.ShowDialog("Camera not found. Please check your settings.", WindowPopupBoxButton.Close, MessageBoxImage.Error, DialogStyle.DialogWithOutTitleMessage);
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// Selects every stroke and switches to Select mode. The cut, copy, paste and delete
        /// buttons become usable.
        /// </summary>
        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            icMainImage.Select(icMainImage.Strokes);
            radSelect.IsChecked = true;
            rad_Click(radSelect, null);
            btnCut.IsEnabled = true;
            btnCopy.IsEnabled = true;
            btnPaste.IsEnabled = true;
            btnDelete.IsEnabled = true;
        }

        /// <summary>
        /// Deletes the selected strokes and returns to ink. The image stops counting as edited only
        /// when no stroke remains.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (icMainImage.GetSelectedStrokes().Count > 0)
            {
                foreach (Stroke _stroke in icMainImage.GetSelectedStrokes())
                    icMainImage.Strokes.Remove(_stroke);
                radInk.IsChecked = true;
                rad_Click(radInk, null);
            }
            if (icMainImage.Strokes.Count == 0)
            {
                IsStrokeUsed = false;
                if (Model.CurrentImage != null)
                    Model.CurrentImage.CanSave = false;
            }
        }

        /// <summary>
        /// Pastes from the clipboard when possible. The image is flagged as edited even when there
        /// was nothing to paste.
        /// </summary>
        private void btnPaste_Click(object sender, RoutedEventArgs e)
        {
            if (icMainImage.CanPaste())
            {
                // Copy() and Paste() methods of the InkCanvas class
                icMainImage.Paste();
                radInk.IsChecked = true;
                rad_Click(radInk, null);
            }

            IsStrokeUsed = true;
            if (Model.CurrentImage != null)
            {
                Model.CurrentImage.CanSave = true;
                Model.CurrentImage.IsChecked = true;
            }
        }

        private void btnCopy_Click(object sender, RoutedEventArgs e)
        {
            if (icMainImage.GetSelectedStrokes().Count > 0)
            {
                icMainImage.CopySelection();
            }
        }

        /// <summary>
        /// Cutting removes strokes but leaves the dirty flags untouched. The image therefore stays
        /// savable even if no stroke remains.
        /// </summary>
        private void btnCut_Click(object sender, RoutedEventArgs e)
        {
            if (icMainImage.GetSelectedStrokes().Count > 0)
            {
                icMainImage.CutSelection();
            }
        }

        /// <summary>
        /// Clears all strokes and returns to ink. Nothing can be selected after the clear, so the
        /// edit flags are always reset here.
        /// </summary>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            icMainImage.Strokes.Clear();
            radInk.IsChecked = true;
            rad_Click(radInk, null);
            if (icMainImage.GetSelectedStrokes().Count == 0)
            {
                IsStrokeUsed = false;
                if (Model.CurrentImage != null)
                    Model.CurrentImage.CanSave = false;
            }
        }

        /// <summary>
        /// The radio button's Tag has to be an InkCanvasEditingMode, because it is cast directly.
        /// Its ToString, for example "None", selects the branch below. Text mode ("None") stops the
        /// canvas from taking ink so the overlay box receives the input. The clicked radio button
        /// is re-checked at the end because setControlsVisibility unchecks all of them.
        /// </summary>
        private void rad_Click(object sender, RoutedEventArgs e)
        {
            RadioButton rad = sender as RadioButton;

            icMainImage.EditingMode = (InkCanvasEditingMode)rad.Tag;
            icMainImage.UseCustomCursor = false;

            CurrentInkMode = rad.Tag.ToString();

            switch (CurrentInkMode)
            {
                case "None":
                    // The order matters here. The old box is dropped, SetRischTexr builds and pads
                    // a new one sized to the canvas, the old children are removed, and the new box
                    // is added and focused. Entering text mode marks the image as savable.
                    _rchTextBox = null;
                    SetRischTexr();
                    if (icMainImage.Children.Count > 0)
                        icMainImage.Children.Clear();

                    icMainImage.Children.Add(ImageText);
                    this.ImageText.Focus();
                    setControlsVisibility(true);
                    if (Model.CurrentImage != null)
                        Model.CurrentImage.CanSave = true;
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
                default:
                    break;
            }
            rad.IsChecked = true;
        }

        /// <summary>
        /// Unchecks all five mode radio buttons, so callers check one again afterwards. The text
        /// box's word selection, default style and focus are switched on only in text mode. The
        /// text toolbar is hidden rather than collapsed, so it keeps its layout space.
        /// </summary>
        void setControlsVisibility(bool status)
        {
            radEraseByStroke.IsChecked = false;
            radErasePoint.IsChecked = false;
            radSelect.IsChecked = false;
            radText.IsChecked = false;
            radInk.IsChecked = false;

            ImageText.AutoWordSelection = status;
            ImageText.OverridesDefaultStyle = status;
            ImageText.Focusable = status;

            if (status)
                mainToolBar.Visibility = Visibility.Visible;
            else
                mainToolBar.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Set CanSave, IsChecked properties of ImageItem object(currentimage) on each stroke bying added to the current image.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void icMainImage_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            // The New and Select All buttons become usable once the first stroke exists.
            btnNew.IsEnabled = true;
            btnSelectAll.IsEnabled = true;
            IsStrokeUsed = true;
            if (Model.CurrentImage != null)
            {
                Model.CurrentImage.CanSave = true;
                Model.CurrentImage.IsChecked = true;
            }
        }

        /// <summary>
        /// The edit flags are cleared only when the erase left no stroke at all. A partial erase
        /// keeps the image savable.
        /// </summary>
        private void icMainImage_StrokeErased(object sender, RoutedEventArgs e)
        {
            if (icMainImage.Strokes.Count == 0)
            {
                IsStrokeUsed = false;
                if (Model.CurrentImage != null)
                    Model.CurrentImage.CanSave = false;
            }
        }

        #endregion

        /// <summary>
        /// Saves pending ink, text or note edits on unload, then closes the camera window and
        /// releases the video source. Every error is swallowed so unloading always completes.
        /// </summary>
        private void ucPicModule_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if ((IsStrokeUsed || IsPictureTextUsed) || IsPictureNoteUsed)
                    SaveChanges(Model.CurrentImage);
                if (WinPanel != null)
                {
                    try
                    {
                        WinPanel.Close();
                        WinPanel = null;
                    }
                    catch
                    { }
                }
                icMainImageVideo.Stop();
                icMainImageVideo.Source = null;
                GC.Collect();
            }
            catch { }
        }

        #region drag and drop
        /// <summary>
        /// Starts a blocking Move drag with the data item under the pointer. A press on empty space
        /// starts no drag.
        /// </summary>
        private void MouseDownHandler(object sender, MouseButtonEventArgs e)
        {
            // save the dragging source object as ListBox 
            ListBox listBox = (ListBox)sender;
            dragSource = listBox;
            //Get the data item container from items source
            Object data = Utils.GetDataFromListBox(dragSource, e.GetPosition(listBox));
            if (data != null)
            {
                DragDrop.DoDragDrop(listBox, data, DragDropEffects.Move);

            }
        }

        /// <summary>
        /// Only a hit on an Image element counts. From that element the method walks up the visual
        /// tree until ItemFromContainer recognises a container, and returns null if it reaches the
        /// list box itself. The container found is returned through dataContainer.
        /// </summary>
        private static object GetObjectDataFromPoint(ListBox source, Point point, out UIElement dataContainer)
        {
            dataContainer = null;
            UIElement element = source.InputHitTest(point) as UIElement;
            if (element != null && element is System.Windows.Controls.Image)
            {
                object data = DependencyProperty.UnsetValue;
                while (data == DependencyProperty.UnsetValue)
                {
                    data = source.ItemContainerGenerator.ItemFromContainer(element);

                    if (data == DependencyProperty.UnsetValue)
                        element = VisualTreeHelper.GetParent(element) as UIElement;

                    if (element == source)
                        return null;
                }

                if (data != DependencyProperty.UnsetValue)
                {
                    dataContainer = element;
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// Removes the drag adorner from grdMain's layer when one exists. The field is not reset to
        /// null afterwards.
        /// </summary>
        private void RemoveAdorner()
        {
            if (adorner != null)
                AdornerLayer.GetAdornerLayer(grdMain).Remove(adorner);
        }
        #endregion

        private void ucPicModule_MouseUp(object sender, MouseButtonEventArgs e)
        {
            RemoveAdorner();
        }

        public Action UpdateWorkflowStatus { get; set; }
        /// <summary>
        /// Invokes the host's workflow callback, if any, after images are added or removed.
        /// </summary>
        public void OnUpdateWorkflowStatus()
        {
            if (UpdateWorkflowStatus != null)
                UpdateWorkflowStatus();
        }

        /// <summary>
        /// Entering drag mode first saves the current canvas through the explicit save path, then
        /// makes the canvas read-only with a No cursor and hides the text toolbar.
        /// </summary>
        private void rbDrag_Checked(object sender, RoutedEventArgs e)
        {
            if (rbDrag.IsChecked.GetValueOrDefault())
            {
                SaveImage();
                if (icMainImage != null)
                {
                    icMainImage.Cursor = Cursors.No;
                    icMainImage.EditingMode = InkCanvasEditingMode.None;
                }
                mainToolBarText.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Leaving drag mode shows the text toolbar again and restores the pen cursor and ink
        /// editing.
        /// </summary>
        private void rbEdit_Checked(object sender, RoutedEventArgs e)
        {
            if (rbEdit.IsChecked.GetValueOrDefault())
            {
                mainToolBarText.Visibility = Visibility.Visible;
                if (icMainImage != null)
                {
                    icMainImage.Cursor = Cursors.Pen;
                    icMainImage.EditingMode = InkCanvasEditingMode.Ink;
                }
            }
        }

        public PAD.Loss.ucLossExplorer LossModule { get; set; }
        public Action<String> LoadContentMethod { get; set; }
        /// <summary>
        /// The host must set LoadContentMethod, because it is called without a null check to return
        /// to "FLOORPLANNER".
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            LoadContentMethod("FLOORPLANNER");
        }

        /// <summary>
        /// Moves the items flagged DoMove to the tree item chosen in lstMoveItems. It refuses when
        /// nothing is flagged, when no target is chosen or when the target is the current tree
        /// item. The note flags are cleared first so no note is written during the move.
        /// IsSelectedImageLoad stays true during the reload so ReloadImages does not save the
        /// canvas.
        /// </summary>
        private void btnMove_Click(object sender, RoutedEventArgs e)
        {
            IsPicTextChangeDirty = false;
            IsPictureNoteUsed = false;

            if (!Model.ImageList.Any(img => img.DoMove))
            {
                OnInvokeMessage("Please select the pictures you want to move", MessageSensitivity.INFORMATION);
                return;
            }

            IEnumerable<ImageItem> images = Model.ImageList.Where(img => img.DoMove);
            PhotoTree destination = lstMoveItems.SelectedItem as PhotoTree;
            if (destination != null)
            {
                if (Model.CurrentTreeItem.Identifier.Equals(destination.Identifier))
                {
                    OnInvokeMessage("Source and target levels cannot be same. Please choose a different level as target.", MessageSensitivity.WARNING);
                    return;
                }
                Model.IsSelectedImageLoad = true;
                Model.ChangeLevel(images, destination);
                txtNotes.ClearText();
                Model.IsFirstReload = true;
                Model.IsMoveReload = true;
                ReloadImages();
                RefreshTagCount();
                Model.IsMoveReload = false;
                Model.IsSelectedImageLoad = false;
            }
            else
                OnInvokeMessage("Please select a level to move selected pictures", MessageSensitivity.WARNING);
        }

        /// <summary>
        /// Any transform slider change counts as an edit: IsStrokeUsed is set even before loading
        /// completes, but the current image is flagged only afterwards. For the scale slider, 1.25
        /// shows as "Zoom by 125%".
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            btnNew.IsEnabled = true;
            btnSelectAll.IsEnabled = true;
            IsStrokeUsed = true;
            if (IsLoaded)
            {
                if (Model.CurrentImage != null)
                {
                    Model.CurrentImage.CanSave = true;
                    Model.CurrentImage.IsChecked = true;
                }
            }

            Slider s = sender as Slider;
            if (s.Name.Equals("ScaleSlider"))
                tbScaleSlider.Text = String.Format("Zoom by {0:F0}%", s.Value * 100);
        }

        /// <summary>
        /// After zooming, the lower bound of each shift slider grows by the extra size the zoom
        /// adds. For example, scale 1.5 on a canvas 600 wide gives wid 300, so X ranges from -600
        /// to 300. A height of 400 gives thei 200, so Y ranges from -500 to 300.
        /// </summary>
        private void ScaleSlider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Slider s = sender as Slider;
            try
            {
                double wid = (s.Value - 1) * (icMainImage.ActualWidth / 1);
                TranslateXSlider.Maximum = 300;
                TranslateXSlider.Minimum = (-1 * wid) - 300;

                double thei = (s.Value - 1) * (icMainImage.ActualHeight / 1);
                TranslateYSlider.Maximum = 300;
                TranslateYSlider.Minimum = (-1 * thei) - 300;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// The shift ranges are reset to the symmetric -300 to 300 before a zoom drag.
        /// ScaleSlider_MouseUp widens them again for the new scale.
        /// </summary>
        private void ScaleSlider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TranslateXSlider.Maximum = 300;
            TranslateXSlider.Minimum = -300;
            TranslateYSlider.Maximum = 300;
            TranslateYSlider.Minimum = -300;
        }

        #region Export

        /// <summary>
        /// Runs on a thread-pool thread through BeginInvoke. When offline it reports through
        /// RunThread and returns, otherwise it asks the model to export. CallBack runs afterwards
        /// in both cases.
        /// </summary>
        private void CallServer()
        {
            if (!Utils.IsConnectedToInternet)
            {
                RunThread.OnInvokeCallBack(ZenveTo.Common.Utils.PADResources.GetItem("rKeynotConnected"));
                return;
            }
            Model.ExportLoadedImages();
        }
        /// <summary>
        /// Requires at least one item flagged DoMove. It disables Export and shows cpb, then either
        /// awaits ExportS3 or starts CallServer in the background. On the background path, CallBack
        /// re-enables the button on the UI thread.
        /// </summary>
        private async void btnExport_Click(object sender, RoutedEventArgs e)
        {
            LogExtensions.LogThis("Picture export called");
            if (!Model.ImageList.Any(img => img.DoMove))
            {
                OnInvokeMessage("Please select the pictures you want to export", MessageSensitivity.INFORMATION);
                return;
            }
            if (Model.ImageList.Count > 0)
            {
                btnExport.IsEnabled = false;
                cpb.Visibility = Visibility.Visible;
            }

            if (PADDataManager.DataUtil.CommonDataUtils.IsS3Enabled)
            {
                await ExportS3();
            }
            else
            {
                Action ac = new Action(CallServer);
                ac.BeginInvoke(new AsyncCallback(CallBack), null);
            }
        }
        /// <summary>
        /// Flags every item that is not yet uploaded and runs the same export paths as
        /// btnExport_Click. When every item is uploaded, ExportS3 finds nothing flagged and shows
        /// its selection message.
        /// </summary>
        private async void btnExportFailedImages_Click(object sender, RoutedEventArgs e)
        {
            foreach (var imi in Model.ImageList)
            {
                imi.DoMove = !imi.ISUPLOADED;
            }
            if (Model.ImageList.Count > 0)
            {
                btnExport.IsEnabled = false;
                cpb.Visibility = Visibility.Visible;
            }

            if (PADDataManager.DataUtil.CommonDataUtils.IsS3Enabled)
            {
                await ExportS3();
            }
            else
            {
                Action ac = new Action(CallServer);
                ac.BeginInvoke(new AsyncCallback(CallBack), null);
            }

        }
        /// <summary>
        /// On first read, looks up the enclosing wndHome and caches its tbTimeZone text block. It
        /// also hands that block to both data utility objects, which report progress through it.
        /// The control must sit inside a wndHome, because the lookup result is used without a null
        /// check.
        /// </summary>
        public TextBlock HomeDisplay
        {
            get
            {
                if (_homeDisplay == null)
                {
                    var window = Utils.TryFindParent<wndHome>(this);
                    _homeDisplay = window.tbTimeZone;

                    PADDataManager.DataUtil.CommonDataUtils.HomeDisplay = _homeDisplay;
                    DataManager.Bridge.CommonDataUtils.HomeDisplay = _homeDisplay;
                }

                return _homeDisplay;
            }

        }
        /// <summary>
        /// Uploads the flagged images and maps the outcome back onto the list. Each flagged image's
        /// row gets CLOUD_UPLOAD_STATUS 0 and is saved before the upload, and only images reporting
        /// IsSavedImage are sent. A non-success status or any text message counts as a failure.
        /// Exceptions are logged, shown and re-enable Export, and cpb is always hidden at the end.
        /// </summary>
        async Task ExportS3()
        {
            LogExtensions.LogThis("Picture export called");
            cpb.Visibility = Visibility.Visible;
            try
            {
                if (!Model.ImageList.Any(img => img.DoMove))
                {
                    OnInvokeMessage("Please select the pictures you want to export", MessageSensitivity.INFORMATION);
                    return;
                }
                if (Model.ImageList.Count > 0)
                {
                    btnExport.IsEnabled = false;
                    List<CameraImage> images = new List<CameraImage>();
                    foreach (ImageItem image in Model.ImageList.Where(img => img.DoMove))
                    {
                        CameraImage img = new CameraImage(image.ImageId, PADDataManager.DataUtil.DBFactory);
                        img.Row.CLOUD_UPLOAD_STATUS = 0;
                        images.Add(img);
                        img.Save();
                    }

                    var ci = images.Where(img => img.IsSavedImage);
                    ReturnMessage<Boolean> result = await PADDataManager.DataUtil.DownLoadDataUtil.UploadOnlyCameraImagesS3(Loss.GlobalId, ci, HomeDisplay);
                    cpb.Visibility = Visibility.Collapsed;

                    try
                    {
                        // Items are matched by GUID_TX. An uploaded item is unflagged and marked
                        // as uploaded, while a failed one stays flagged, so the next export picks
                        // it up again.
                        foreach (ImageItem img in Model.ImageList.Where(img => img.DoMove))
                        {
                            var temp = ci.FirstOrDefault(cim => cim.Row.GUID_TX.Equals(img.ImageId));
                            if (temp != null)
                            {
                                img.DoMove = !temp.IsUploaded;
                                img.IsCloudUploaded = temp.IsUploaded;
                            }
                        }
                    }
                    catch { }
                    btnExport.IsEnabled = true;
                    if (!result.Status || !string.IsNullOrEmpty(result.TextMessage))
                    {
                        wndMessageBox.Instance.ShowError("The export operation could not be completed. " + result.TextMessage);
                    }
                    else
                    {
                        OnInvokeMessage("The export operation is successful", MessageSensitivity.INFORMATION);
                    }
                    pupExportTo.IsOpen = false;
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
                btnExport.IsEnabled = true;
                wndMessageBox.Instance.ShowError("The export operation could not be completed. " + ex.Message);
            }
            finally
            {
                cpb.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Runs on the worker thread when CallServer finishes, and marshals to the UI thread to
        /// hide cpb, reload the list and re-enable Export.
        /// </summary>
        void CallBack(IAsyncResult aresult)
        {
            Action method = (aresult as System.Runtime.Remoting.Messaging.AsyncResult).AsyncDelegate as Action;

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                cpb.Visibility = Visibility.Collapsed;
                ReloadImages();
                btnExport.IsEnabled = true;
            }));
        }

        private void tbtnMoveTo_Click(object sender, RoutedEventArgs e)
        {
            tbDownloadProgress.Text = "Opening image list...";
            pupMoveTo.IsOpen = true;
            OpenMoveOrExport(false);
        }
        private void tbtnExportTo_Click(object sender, RoutedEventArgs e)
        {
            tbDownloadProgress.Text = "Opening image list...";
            pupExportTo.IsOpen = true;
            OpenMoveOrExport(true);
        }
        /// <summary>
        /// Prepares the move or export popup. Pending ink is saved first, and for export every item
        /// not yet uploaded is preselected. With 3 such items, for example, the extra button reads
        /// "Export 3 Unsent Image(s)". The editor panels stay disabled until pup_Closed.
        /// </summary>
        private void OpenMoveOrExport(bool isExport)
        {
            if (IsStrokeUsed)
            {
                SaveChanges(Model.CurrentImage);
                Model.SaveAnnotedImage(Model.CurrentImage);
                RefreshicMainImage();
            }

            if (isExport)
            {
                foreach (ImageItem img in Model.ImageList)
                {
                    img.DoMove = !img.IsCloudUploaded;
                }
                int i = Model.ImageList.Count(im => im.DoMove);
                if (i > 0)
                {
                    btnExportFailedImages.Content = string.Format("Export {0} Unsent Image(s)", i);
                    btnExportFailedImages.Visibility = Visibility.Visible;
                }
                else
                    btnExportFailedImages.Visibility = Visibility.Collapsed;
            }
            else
            {
                btnExportFailedImages.Visibility = Visibility.Collapsed;
            }

            CloseVideo();
            icMainImageVideo.Source = null;
            icMainImageVideo.Visibility = Visibility.Collapsed;

            svDrawingPane.IsEnabled = false;
            spToolbars.IsEnabled = false;
            lstHeaders.IsEnabled = false;
            spTaskBar.IsEnabled = false;

            // IsMoveReload is set only around this page fill, so the model can treat this fill
            // differently from a normal reload.
            Model.IsMoveReload = true;
            Model.SetImageListByPage();
            Model.IsMoveReload = false;
            Model.OnPropertyChanged("ImageRangeMessage");
            tbDownloadProgress.Text = "";
        }

        /// <summary>
        /// Re-enables the panels, clears the other-operation state and unflags every item. The next
        /// move or export therefore starts with nothing selected.
        /// </summary>
        private void pup_Closed(object sender, EventArgs e)
        {
            svDrawingPane.IsEnabled = Model.ImageList.Count > 0;
            spToolbars.IsEnabled = true;
            lstHeaders.IsEnabled = true;
            spTaskBar.IsEnabled = true;

            SetRemovebtnStyle();
            Model.IsOtherOperation = false;
            foreach (ImageItem img in Model.ImageList)
            {
                img.DoMove = false;
            }
        }

        private void listBox1_Drop(object sender, DragEventArgs e)
        {

        }

        private void listBox1_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }
        /// <summary>
        /// Same search as the overload above, except that it accepts a hit on any element, not only
        /// on an Image, and does not return the container.
        /// </summary>
        private static object GetObjectDataFromPoint(ListBox source, Point point)
        {
            UIElement element = source.InputHitTest(point) as UIElement;
            if (element != null)
            {
                object data = DependencyProperty.UnsetValue;
                while (data == DependencyProperty.UnsetValue)
                {
                    data = source.ItemContainerGenerator.ItemFromContainer(element);

                    if (data == DependencyProperty.UnsetValue)
                        element = VisualTreeHelper.GetParent(element) as UIElement;

                    if (element == source)
                        return null;
                }

                if (data != DependencyProperty.UnsetValue)
                    return data;
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Downloads the media of the selected tree item. With IsS3Enabled it awaits
        /// DownloadPictures keyed by the loss GlobalId. Otherwise it starts the zip download keyed
        /// by LossName. IsDownloadInProgress is set first, so ImageSaveAndFocus ignores selections
        /// until the download resets it.
        /// </summary>
        private async void btnImageDownload_Click(object sender, RoutedEventArgs e)
        {
            if (PADDataManager.DataUtil.CommonDataUtils.IsS3Enabled)
            {
                LogExtensions.LogThis("Download picture called");
                if (Model.CurrentTreeItem.ItemType != null)
                {
                    Model.IsDownloadInProgress = true;
                    await DownloadPictures(Model.CurrentTreeItem.Identifier, Model.CurrentTreeItem.ItemType, Loss.GlobalId);
                }
                else
                {
                    OnInvokeMessage("Please select an area for downloading images", MessageSensitivity.INFORMATION);
                }
            }
            else
            {
                LogExtensions.LogThis("1. Download picture called");
                if (Model.CurrentTreeItem.ItemType != null)
                {
                    Model.IsDownloadInProgress = true;
                    DownloadPicturesNonS3(Model.CurrentTreeItem.Identifier, Model.CurrentTreeItem.ItemType, Loss.LossName);
                }
                else
                {
                    OnInvokeMessage("Please select an area for downloading images", MessageSensitivity.INFORMATION);
                }
            }
        }

        /// <summary>
        /// Empty parent id and type request the media of the whole loss, not of one tree item.
        /// </summary>
        private async void btnImageDownloadAll_Click(object sender, RoutedEventArgs e)
        {
            if (PADDataManager.DataUtil.CommonDataUtils.IsS3Enabled)
            {
                LogExtensions.LogThis("Download All picture called");
                await DownloadPictures(string.Empty, string.Empty, Loss.GlobalId);
            }
            else
            {
                LogExtensions.LogThis("Download All picture called");
                DownloadAllPictures(string.Empty, string.Empty, Loss.LossName);
            }
        }

        /// <summary>
        /// Starts an asynchronous zip download, and client_DownloadStringCompleted processes the
        /// reply. The current dirty state of the loss is captured so that it can be restored after
        /// saving. The method always returns null, and only a WebException raised while starting is
        /// handled here.
        /// </summary>
        public ReturnMessage<Boolean> DownloadPicturesNonS3(string parentId, string parentType, string lossname)
        {
            try
            {
                btnImageDownload.IsEnabled = false;
                cpb.Visibility = Visibility.Visible;
                IsLossDirty = DataManager.Bridge.CommonDataUtils.CurrentlySelectedLoss.Dirty;
                using (WebClient client = new WebClient())
                {
                    ServiceHandlerUtil shandler = new ServiceHandlerUtil(PADDataManager.DataUtil.MachineIdentification, PADDataManager.DataUtil.DBFactory);
                    TopInfo header = shandler.Header;
                    shandler.SetServiceHeaderForWebClient("GETPICTURE");
                    header.FranId = Loss.FranId;
                    header.AddHeader("PT", parentType);
                    header.AddHeader("PID", parentId);
                    header.Language = CommonDataUtils.GetConfigValue("LICENCE", "LG", PADDataManager.DataUtil.DBFactory);

                    StringBuilder sbUri = new StringBuilder();
                    string surl = System.Configuration.ConfigurationManager.AppSettings["ServiceUrl"];
                    // The URL is derived from the configured service URL, with the app setting as
                    // the fallback. For example, ".../Service.asmx" becomes
                    // ".../Service.event?header=" followed by the path-encoded header, the escaped
                    // loss name as body and the fixed footer "bb".
                    sbUri.Append(CommonDataUtils.GetConfigValue("ServiceUrl", "SU", surl, DataManager.DbFactory).Replace("asmx", "event?header="));
                    sbUri.Append(HttpUtility.UrlPathEncode(header.ToString()));
                    sbUri.AppendFormat("&body={0}&footer={1}", Uri.EscapeDataString(lossname ?? string.Empty), "bb");

                    client.DownloadStringCompleted += client_DownloadStringCompleted;
                    LogExtensions.LogThis("2. " + sbUri.ToString());
                    client.DownloadStringAsync(new Uri(sbUri.ToString()));
                }
            }
            catch (WebException ex)
            {
                OnInvokeMessage(ex.Message, MessageSensitivity.ERROR);
                btnImageDownload.IsEnabled = true;
                LogExtensions.LogThis(ex);
                cpb.Visibility = Visibility.Collapsed;
            }

            return null;
        }
        public bool IsLossDirty { get; set; }

        /// <summary>
        /// Downloads the media listed by the server in batches and saves each item through the
        /// model, then rebuilds the lists and reports how many items were saved. Any exception
        /// after the request is logged and shown as "Download could not be completed". The finally
        /// block always clears the progress text and re-enables the button.
        /// </summary>
        public async Task<ReturnMessage<Boolean>> DownloadPictures(string parentId, string parentType, string lossguid)
        {
            try
            {
                btnImageDownload.IsEnabled = false;
                cpb.Visibility = Visibility.Visible;
                tbDownloadProgress.Text = "Download started...";
                IsLossDirty = DataManager.Bridge.CommonDataUtils.CurrentlySelectedLoss.Dirty;

                string imdIdlist = string.Empty;
                // In failed-only mode, just the IDs missing locally are requested. An empty ID
                // list ends the download with an explanation before the server is called.
                if (PADDataManager.DataUtil.CommonDataUtils.IsFailedImgDwnldOnlyEnabled)
                {
                    imdIdlist = DataManager.Bridge.ImageUtils.GetAbsentImageIDs(parentId, lossguid);
                    if (string.IsNullOrEmpty(imdIdlist))
                    {
                        OnInvokeMessage("No previously failed images found to download. If there are images present in the server which cannot be seen from here please export all unexported images and download this loss once more before downloading images.", MessageSensitivity.INFORMATION);
                        Model.IsDownloadInProgress = false;
                        return null;
                    }
                }
                DataSet ds = null;

                // If the server call fails, ds stays null, and ds.Tables throws. The inner catch
                // below reports that as a download that could not be completed.
                if (PADDataManager.DataUtil.ServiceHandler.DownloadS3Images(parentId, parentType, lossguid, imdIdlist))
                {
                    ds = PADDataManager.DataUtil.ServiceHandler.ReturnDataset;
                }

                try
                {
                    var responses = new List<Task<HttpResponseMessage>>();
                    DataTable dt = ds.Tables[0];
                    bool dwldstatus = true;
                    try
                    {
                        // A single table whose first row has Status "False" is the server's
                        // failure reply. A table without that column simply throws into the empty
                        // catch and counts as a success.
                        if (ds.Tables.Count == 1 && dt.Rows[0]["Status"].ToString() == "False")
                        {
                            dwldstatus = false;
                        }
                    }
                    catch { }
                    if (dwldstatus)
                    {
                        int batchNumber = 0;
                        int batchSize = PADDataManager.DataUtil.CommonDataUtils.ImgDwnldBatchSize;
                        int imageCount = 0;
                        int savestatus = 0;
                        int downloadimgcount = 0;
                        int startfrom = batchNumber * batchSize;
                        int fetch = batchSize;
                        bool isLossDownloadRequired = false;

                        while (true)
                        {
                            int stopat = startfrom + batchSize - 1;

                            // GetNextVideoPos shortens a batch so that a video row is fetched on
                            // its own. For example, with a batch size of 10 and a video at row 4,
                            // rows 0 to 3 come first, then row 4 alone, then rows 5 to 14.
                            fetch = GetNextVideoPos(dt, startfrom, stopat, batchSize);
                            var rows = dt.AsEnumerable().Skip(startfrom).Take(fetch);
                            if (rows.Count() == 0)
                            {
                                break;
                            }

                            foreach (DataRow dr in rows)
                            {
                                try
                                {
                                    var url = dr["URL"].ToString();
                                    var response = httpClient.GetAsync(url);
                                    responses.Add(response);
                                }
                                catch
                                { }
                            }

                            // The requests in a batch run concurrently. WhenAll returns results in
                            // request order, so the code pairs each result with row startfrom +
                            // ctr.
                            var results = await Task.WhenAll(responses);

                            var ctr = 0;
                            foreach (var result in results)
                            {
                                try
                                {
                                    var dr = dt.Rows[startfrom + ctr];
                                    string id = dr["ID"].ToString();
                                    string url = dr["URL"].ToString();
                                    string mediatype = dr["MEDIATYPE"].ToString();
                                    ctr++;
                                    // Only status codes below 300 with a non-empty body are saved.
                                    // The format is sniffed from the bytes and overrides the
                                    // server's MEDIATYPE. An item that is new locally, or has no
                                    // LOSS_GUID, makes the final message ask for a fresh loss
                                    // download.
                                    if ((int)result.StatusCode < 300)
                                    {
                                        var imgdata = await result.Content.ReadAsByteArrayAsync();
                                        if (imgdata.Length > 0)
                                        {
                                            using (CameraImage cameraimage = new CameraImage(id, PADDataManager.DataUtil.DBFactory))
                                            {
                                                if (!cameraimage.IsExists || string.IsNullOrEmpty(cameraimage.Row.LOSS_GUID)) isLossDownloadRequired = true;
                                            }
                                            string defaultpath = Model.GetDefaultPath();
                                            ImageUtils.BFSupportedFileFormat fileformat = BFSupportedFileFormat(imgdata);
                                            string ext = string.Empty;
                                            GetMediaFormatandExtension(fileformat, ref mediatype, ref ext);
                                            savestatus = Convert.ToInt32(Model.SaveDownloadedImageAndVideoFromServerS3(id, imgdata, mediatype, ext, defaultpath));
                                            downloadimgcount++;
                                            imageCount += savestatus;
                                            tbDownloadProgress.Text = String.Format("{0} items downloaded...", downloadimgcount);
                                        }
                                    }
                                }
                                catch { }
                            }
                            startfrom = startfrom + fetch;
                            responses.Clear();
                            batchNumber++;
                        }

                        btnImageDownload.IsEnabled = true;
                        Model.IsDownloadInProgress = false;
                        // After a whole-loss download the tree list is rebuilt. The images and
                        // tags are always reloaded, with the first tag, page 1 and the first image
                        // selected.
                        if (string.IsNullOrEmpty(parentId))
                        {
                            Model.PhotoTreeList = null;
                        }

                        Model.ImageList = null;
                        Model.Tags = null;
                        Model.SelectedTag = Model.Tags.First();
                        Model.PageNo = 1;
                        Model.SetImageListByPage();
                        if (Model.ImageList.Count > 0)
                            Model.CurrentImage = Model.LoadImage(Model.ImageList[0].ImageId);
                        LoadPicture();
                        PADDataManager.DataUtil.CommonDataUtils.ResetLossDirtyStatus(IsLossDirty);
                        if (isLossDownloadRequired)
                        {
                            OnInvokeMessage(String.Format("{0} new item(s) downloaded from server. If there are images present in the server which cannot be seen from here please export all unexported images and download this loss once more before downloading images.", imageCount), MessageSensitivity.INFORMATION);
                        }
                        else
                        {
                            OnInvokeMessage(String.Format("{0} new item(s) downloaded from server.", imageCount), MessageSensitivity.INFORMATION);

                        }
                    }
                    else
                    {
                        wndMessageBox.Instance.ShowMessage("Unable to download.");
                    }
                }
                catch (Exception ex)
                {
                    LogExtensions.LogThis(ex.Message);
                    wndMessageBox.Instance.ShowMessage("Download could not be completed.");
                }
            }
            catch (WebException ex)
            {
                OnInvokeMessage(ex.Message, MessageSensitivity.ERROR);
                btnImageDownload.IsEnabled = true;
                LogExtensions.LogThis(ex);
            }
            finally
            {
                tbDownloadProgress.Text = string.Empty;
                cpb.Visibility = Visibility.Collapsed;
                btnImageDownload.IsEnabled = true;
            }

            return null;
        }

        /// <summary>
        /// Returns how many rows to fetch from position from onward. It returns 1 when the first
        /// row is a video. It returns the count of rows before the first video found up to to. It
        /// returns batchSize when none is found, and Take copes with a batch running past the table
        /// end. A row counts as a video when its URL contains ".mp4?".
        /// </summary>
        public int GetNextVideoPos(DataTable dt, int from, int to, int batchSize)
        {
            string urlext = ".mp4?";
            for (int i = from; i < dt.Rows.Count; i++)
            {
                if (i > to)
                    break;
                else if (dt.Rows[i]["URL"].ToString().Contains(urlext))
                {
                    if (from == i) return 1;
                    return (i - from);
                }
            }
            return batchSize;
        }

        /// <summary>
        /// Downloads all the pictures(for all models that are downloaded). 
        /// </summary>
        /// <returns></returns>
        public ReturnMessage<Boolean> DownloadAllPictures(string parentId, string parentType, string lossname)
        {
            try
            {
                // Works like DownloadPicturesNonS3 but hands the reply to
                // client_DownloadAllStringCompleted. It also marks the download as in progress, so
                // selections are ignored until it finishes.
                IsLossDirty = DataManager.Bridge.CommonDataUtils.CurrentlySelectedLoss.Dirty;
                btnImageDownload.IsEnabled = false;
                Model.IsDownloadInProgress = true;
                cpb.Visibility = Visibility.Visible;
                using (WebClient client = new WebClient())
                {
                    ServiceHandlerUtil shandler = new ServiceHandlerUtil(PADDataManager.DataUtil.MachineIdentification, PADDataManager.DataUtil.DBFactory);
                    TopInfo header = shandler.Header;
                    shandler.SetServiceHeaderForWebClient("GETPICTURE");
                    header.FranId = Loss.FranId;
                    header.AddHeader("PT", parentType);
                    header.AddHeader("PID", parentId);
                    header.Language = CommonDataUtils.GetConfigValue("LICENCE", "LG", PADDataManager.DataUtil.DBFactory);

                    StringBuilder sbUri = new StringBuilder();
                    string surl = System.Configuration.ConfigurationManager.AppSettings["ServiceUrl"];
                    sbUri.Append(CommonDataUtils.GetConfigValue("ServiceUrl", "SU", surl, DataManager.DbFactory).Replace("asmx", "event?header="));
                    sbUri.Append(HttpUtility.UrlPathEncode(header.ToString()));
                    sbUri.AppendFormat("&body={0}&footer={1}", Uri.EscapeDataString(lossname ?? string.Empty), "bb");

                    client.DownloadStringCompleted += client_DownloadAllStringCompleted;
                    client.DownloadStringAsync(new Uri(sbUri.ToString()));
                }
            }
            catch (WebException ex)
            {
                OnInvokeMessage(ex.Message, MessageSensitivity.ERROR);
                btnImageDownload.IsEnabled = true;
                LogExtensions.LogThis(ex);
                cpb.Visibility = Visibility.Collapsed;
            }

            return null;
        }

        /// <summary>
        /// Maps a sniffed format to an extension without the dot, plus a media type: "1" for MP4
        /// and "0" for everything else. OLE, PACKAGE, PDF and UNKNOWN get an empty extension. A
        /// value not listed leaves both ref arguments as they were.
        /// </summary>
        private void GetMediaFormatandExtension(ImageUtils.BFSupportedFileFormat fileformat, ref string mediatype, ref string ext)
        {
            switch (fileformat)
            {
                case ImageUtils.BFSupportedFileFormat.GIF:
                    ext = "GIF";
                    mediatype = "0";
                    break;
                case ImageUtils.BFSupportedFileFormat.JPEG:
                    ext = "JPG";
                    mediatype = "0";
                    break;
                case ImageUtils.BFSupportedFileFormat.MP4:
                    ext = "MP4";
                    mediatype = "1";
                    break;
                case ImageUtils.BFSupportedFileFormat.OLE:
                    ext = "";
                    mediatype = "0";
                    break;
                case ImageUtils.BFSupportedFileFormat.PACKAGE:
                    ext = "";
                    mediatype = "0";
                    break;
                case ImageUtils.BFSupportedFileFormat.PDF:
                    ext = "";
                    mediatype = "0";
                    break;
                case ImageUtils.BFSupportedFileFormat.PNG:
                    ext = "PNG";
                    mediatype = "0";
                    break;
                case ImageUtils.BFSupportedFileFormat.UNKNOWN:
                    ext = "";
                    mediatype = "0";
                    break;
            }
        }

        /// <summary>
        /// Requests every row URL at once and awaits them together. Responses below 300 are read as
        /// text and turned into bytes locally. Any exception is swallowed.
        /// </summary>
        private async void DownloadImagesByAreaTemp2(DataSet ds)
        {
            try
            {
                var responses = new List<Task<HttpResponseMessage>>();
                DataTable dt = ds.Tables[0];
                foreach (DataRow dr in dt.Rows)
                {
                    var url = dr["URL"].ToString();
                    var response = httpClient.GetAsync(url);
                    responses.Add(response);
                }
                var results = await Task.WhenAll(responses);
                foreach (var result in results)
                {
                    if ((int)result.StatusCode < 300)
                    {
                        var img = result.Content.ReadAsStringAsync();
                        byte[] imgdata = Encoding.ASCII.GetBytes(img.ToString());
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Processes a zip reply in the same steps as DownloadImagesByArea: it unpacks the zip,
        /// parses PICTUREINFO.XML and saves each entry by sniffed type, then reloads the page. A
        /// failure re-enables the download button.
        /// </summary>
        private void DownloadImagesByAreaTemp(DownloadStringCompletedEventArgs e)
        {
            try
            {
                string reply = e.Result;
                byte[] imagesStream = Encoding.Default.GetBytes(reply);
                ZipUtils zipFilesUtils = new ZipUtils();

                Dictionary<String, Byte[]> zipFiles = zipFilesUtils.UnZipFileStream(imagesStream);
                int imageCount = 0;

                string xmlData = Encoding.ASCII.GetString(zipFiles["PICTUREINFO.XML"]).Trim();
                xmlData = Regex.Replace(xmlData, @"\p{C}+", string.Empty);
                if (!xmlData.Contains("<PICTUREINFOS></PICTUREINFOS>"))
                {
                    XDocument doc = XDocument.Parse(xmlData);
                    IEnumerable<XElement> elements1 = doc.Descendants("PICTUREINFO");
                    foreach (XElement element in elements1)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                string id = GetElement(element, "ID");
                                string filename = GetElement(element, "FILENM");
                                filename = RemoveSpecialchars(filename);
                                string displayname = GetElement(element, "DISPNM");
                                displayname = RemoveSpecialchars(displayname);
                                string parenttype = GetElement(element, "PARENTTYPE");
                                parenttype = parenttype.ToUpper() == "DRY_LEVEL" ? "DRYLEVEL" : parenttype;
                                parenttype = parenttype.ToUpper() == "DRY_AREA" ? "DRYAREA" : parenttype;
                                string parentid = GetElement(element, "PARENTID");
                                string mediatype = GetElement(element, "MEDIATYPE");
                                string note = GetElement(element, "NOTE");
                                string tag = GetElement(element, "TAG");
                                string imglon = GetElement(element, "IMG_LON");
                                string imglat = GetElement(element, "IMG_LAT");
                                string creationuserid = GetElement(element, "CREATION_USER_ID");
                                string creationdt = GetElement(element, "CREATION_DT");
                                string updateuserid = GetElement(element, "UPDATE_USER_ID");
                                string updatedt = GetElement(element, "UPDATE_DT");

                                KeyValuePair<String, Byte[]> tempimg = zipFiles.FirstOrDefault(item => item.Key.Equals(filename));
                                string defaultpath = Model.GetDefaultPath();


                                var format = BFSupportedFileFormat(tempimg.Value);
                                string ext = string.Empty;

                                switch (format)
                                {
                                    case ImageUtils.BFSupportedFileFormat.GIF:
                                        ext = "GIF";
                                        mediatype = "0";
                                        break;
                                    case ImageUtils.BFSupportedFileFormat.JPEG:
                                        ext = "JPG";
                                        mediatype = "0";
                                        break;
                                    case ImageUtils.BFSupportedFileFormat.MP4:
                                        ext = "MP4";
                                        mediatype = "1";
                                        break;
                                    case ImageUtils.BFSupportedFileFormat.OLE:
                                        ext = "";
                                        mediatype = "0";
                                        break;
                                    case ImageUtils.BFSupportedFileFormat.PACKAGE:
                                        ext = "";
                                        mediatype = "0";
                                        break;
                                    case ImageUtils.BFSupportedFileFormat.PDF:
                                        ext = "";
                                        mediatype = "0";
                                        break;
                                    case ImageUtils.BFSupportedFileFormat.PNG:
                                        ext = "PNG";
                                        mediatype = "0";
                                        break;
                                    case ImageUtils.BFSupportedFileFormat.UNKNOWN:
                                        ext = "";
                                        mediatype = "0";
                                        break;
                                }
                                SetFileType(filename, ext);
                                SetFileType(displayname, ext);

                                if (mediatype == "1")
                                {
                                    imageCount += Convert.ToInt32(Model.SaveVideoFromServer(filename, tempimg.Value, id, parentid, parenttype, displayname, note, tag, imglon, imglat, creationuserid, creationdt, updateuserid, updatedt, false, defaultpath));
                                }
                                else
                                {
                                    System.Drawing.Image newimage = DataUtil.ImageUtils.byteArrayToImage(tempimg.Value);
                                    imageCount += Convert.ToInt32(Model.SaveImageFromServer(filename, newimage, id, parentid, parenttype, displayname, note, tag, imglon, imglat, creationuserid, creationdt, updateuserid, updatedt, false, defaultpath));
                                }
                                Model.PreviousImage = Model.CurrentImage;
                            }
                            catch { }
                        }));
                    }
                    if (Model.ImageList.Count > 0)
                        Model.CurrentImage = Model.LoadImage(Model.ImageList[0].ImageId);
                    Model.PageNo = 1;
                    Model.SetImageListByPage();
                    LoadPicture();
                    Model.selectedTag = Model.Tags[0];
                    OnInvokeMessage(String.Format("{0} new item(s) downloaded from server", imageCount), MessageSensitivity.INFORMATION);
                }
                else
                    OnInvokeMessage("No item(s) downloaded from server", MessageSensitivity.INFORMATION);
                btnImageDownload.IsEnabled = true;
                Model.IsDownloadInProgress = false;
                cpb.Visibility = Visibility.Collapsed;
                try
                {
                    Model.ImageList = null;
                    Model.Tags = null;
                    Model.SelectedTag = Model.Tags.First();
                }
                catch { }
                PADDataManager.DataUtil.CommonDataUtils.ResetLossDirtyStatus(IsLossDirty);
            }
            catch (Exception)
            {

                btnImageDownload.IsEnabled = true;
                cpb.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Removes each listed character instead of replacing it, so "a#b(1).jpg" becomes
        /// "ab1.jpg". A null input throws inside the try block, and that is swallowed, so the
        /// method returns null.
        /// </summary>
        private string RemoveSpecialchars(string path)
        {
            try
            {
                string InvalidCharacters = "~!@#$%^&*()+:/\\";
                foreach (char c in InvalidCharacters)
                {
                    path = path.Replace(c.ToString(), string.Empty);
                }
            }
            catch { }
            return path;
        }

        /// <summary>
        /// Copies the first 16 bytes and compares them against fixed signatures in the order
        /// written, and the first match wins. The MP4 test looks at bytes 4 to 7 and not at the
        /// start of the data. Input shorter than 16 bytes, or null, makes Array.Copy throw, and
        /// every caller wraps this call in a catch.
        /// </summary>
        public ImageUtils.BFSupportedFileFormat BFSupportedFileFormat(byte[] bytearray)
        {
            ImageUtils.BFSupportedFileFormat fileFormat = ImageUtils.BFSupportedFileFormat.UNKNOWN;

            byte[] signature = new byte[16];
            int pos = Array.IndexOf(bytearray, (byte)0x55);
            Array.Copy(bytearray, signature, 16);

            if (signature[0] == 0xFF && signature[1] == 0xD8)
            {
                fileFormat = ImageUtils.BFSupportedFileFormat.JPEG;
            }
            else if (signature[0] == 0x89 && signature[1] == 0x50 && signature[2] == 0x4E && signature[3] == 0x47 && signature[4] == 0x0D && signature[5] == 0x0A && signature[6] == 0x1A && signature[7] == 0x0A)
            {
                fileFormat = ImageUtils.BFSupportedFileFormat.PNG;
            }
            else if (signature[0] == 0x47 && signature[1] == 0x49 && signature[2] == 0x46 && signature[3] == 0x38)
            {
                fileFormat = ImageUtils.BFSupportedFileFormat.GIF;
            }
            else if (signature[4] == 0x66 && signature[5] == 0x74 && signature[6] == 0x79 && signature[7] == 0x70)
            {
                fileFormat = ImageUtils.BFSupportedFileFormat.MP4;
            }
            else if (signature[0] == 0x25 && signature[1] == 0x50 && signature[2] == 0x44 && signature[3] == 0x46)
            {
                fileFormat = ImageUtils.BFSupportedFileFormat.PDF;
            }
            else if (signature[0] == 0x50 && signature[1] == 0x4b && signature[2] == 0x03 && signature[3] == 0x04 && signature[4] == 0x14 && signature[5] == 0x00 && signature[6] == 0x06 && signature[7] == 0x00)
            {
                fileFormat = ImageUtils.BFSupportedFileFormat.PACKAGE;
            }
            else if (signature[0] == 0xD0 && signature[1] == 0xCF && signature[2] == 0x11 && signature[3] == 0xE0 && signature[4] == 0xA1 && signature[5] == 0xB1 && signature[6] == 0x1A && signature[7] == 0xE1)
            {
                fileFormat = ImageUtils.BFSupportedFileFormat.OLE;
            }

            return fileFormat;
        }

        /// <summary>
        /// Keeps the name when it already ends with the extension, comparing case-insensitively.
        /// Otherwise it replaces everything after the last dot, so "photo.jpeg" with "JPG" becomes
        /// "photo.JPG". An empty extension always matches and leaves the name as it is. A name
        /// without a dot makes Substring throw.
        /// </summary>
        public String SetFileType(string name, string ext)
        {
            string imgname = string.Empty;

            if (name.ToLower().EndsWith(ext.ToLower()))
                return name;
            else
            {
                imgname = name;
                imgname = imgname.Substring(0, imgname.LastIndexOf(".")) + "." + ext;
                return imgname;
            }
        }

        /// <summary>
        /// The reply is processed through Dispatcher.Invoke, because it updates controls and the
        /// model.
        /// </summary>
        void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                DownloadImagesByArea(e);
            }));
        }

        /// <summary>
        /// Turns the reply string back into bytes with Encoding.Default and unzips them. The zip
        /// must contain PICTUREINFO.XML, otherwise the outer catch only re-enables the button.
        /// Control characters are stripped before the XML is parsed, and the exact empty root means
        /// there is nothing to save.
        /// </summary>
        private void DownloadImagesByArea(DownloadStringCompletedEventArgs e)
        {
            try
            {
                LogExtensions.LogThis("3. Service call complete");
                string reply = e.Result;
                byte[] imagesStream = Encoding.Default.GetBytes(reply);
                ZipUtils zipFilesUtils = new ZipUtils();

                Dictionary<String, Byte[]> zipFiles = zipFilesUtils.UnZipFileStream(imagesStream);
                int imageCount = 0;

                string xmlData = Encoding.ASCII.GetString(zipFiles["PICTUREINFO.XML"]).Trim();
                xmlData = Regex.Replace(xmlData, @"\p{C}+", string.Empty);
                if (!xmlData.Contains("<PICTUREINFOS></PICTUREINFOS>"))
                {
                    LogExtensions.LogThis("4. Pictureinfos tag present in xml");
                    XDocument doc = XDocument.Parse(xmlData);
                    IEnumerable<XElement> elements1 = doc.Descendants("PICTUREINFO");
                    foreach (XElement element in elements1)
                    {
                        // This runs on the UI thread already, so Invoke executes each entry
                        // immediately and in order. A failure on one entry is swallowed and the
                        // loop continues.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                string id = GetElement(element, "ID");
                                string filename = GetElement(element, "FILENM");
                                filename = RemoveSpecialchars(filename);
                                string displayname = GetElement(element, "DISPNM");
                                displayname = RemoveSpecialchars(displayname);
                                string parenttype = GetElement(element, "PARENTTYPE");
                                // The server's DRY_LEVEL and DRY_AREA parent types, matched
                                // case-insensitively, become DRYLEVEL and DRYAREA. Other types
                                // pass through unchanged.
                                parenttype = parenttype.ToUpper() == "DRY_LEVEL" ? "DRYLEVEL" : parenttype;
                                parenttype = parenttype.ToUpper() == "DRY_AREA" ? "DRYAREA" : parenttype;
                                string parentid = GetElement(element, "PARENTID");
                                string mediatype = GetElement(element, "MEDIATYPE");
                                string note = GetElement(element, "NOTE");
                                string tag = GetElement(element, "TAG");
                                string imglon = GetElement(element, "IMG_LON");
                                string imglat = GetElement(element, "IMG_LAT");
                                string creationuserid = GetElement(element, "CREATION_USER_ID");
                                string creationdt = GetElement(element, "CREATION_DT");
                                string updateuserid = GetElement(element, "UPDATE_USER_ID");
                                string updatedt = GetElement(element, "UPDATE_DT");

                                // The file is looked up by its exact cleaned name. When no entry
                                // matches, the default pair has a null value, the sniffing throws
                                // and this entry is skipped.
                                KeyValuePair<String, Byte[]> tempimg = zipFiles.FirstOrDefault(item => item.Key.Equals(filename));
                                string defaultpath = Model.GetDefaultPath();


                                var format = BFSupportedFileFormat(tempimg.Value);
                                string ext = string.Empty;

                                switch (format)
                                {
                                    case ImageUtils.BFSupportedFileFormat.GIF:
                                        ext = "GIF";
                                        mediatype = "0";
                                        break;
                                    case ImageUtils.BFSupportedFileFormat.JPEG:
                                        ext = "JPG";
                                        mediatype = "0";
                                        break;
                                    case ImageUtils.BFSupportedFileFormat.MP4:
                                        ext = "MP4";
                                        mediatype = "1";
                                        break;
                                    case ImageUtils.BFSupportedFileFormat.OLE:
                                        ext = "";
                                        mediatype = "0";
                                        break;
                                    case ImageUtils.BFSupportedFileFormat.PACKAGE:
                                        ext = "";
                                        mediatype = "0";
                                        break;
                                    case ImageUtils.BFSupportedFileFormat.PDF:
                                        ext = "";
                                        mediatype = "0";
                                        break;
                                    case ImageUtils.BFSupportedFileFormat.PNG:
                                        ext = "PNG";
                                        mediatype = "0";
                                        break;
                                    case ImageUtils.BFSupportedFileFormat.UNKNOWN:
                                        ext = "";
                                        mediatype = "0";
                                        break;
                                }
                                filename = SetFileType(filename, ext);
                                displayname = SetFileType(displayname, ext);

                                if (mediatype == "1")
                                {
                                    imageCount += Convert.ToInt32(Model.SaveVideoFromServer(filename, tempimg.Value, id, parentid, parenttype, displayname, note, tag, imglon, imglat, creationuserid, creationdt, updateuserid, updatedt, false, defaultpath));
                                }
                                else
                                {
                                    System.Drawing.Image newimage = DataUtil.ImageUtils.byteArrayToImage(tempimg.Value);
                                    imageCount += Convert.ToInt32(Model.SaveImageFromServer(filename, newimage, id, parentid, parenttype, displayname, note, tag, imglon, imglat, creationuserid, creationdt, updateuserid, updatedt, false, defaultpath));
                                }
                                Model.PreviousImage = Model.CurrentImage;
                            }
                            catch { }
                        }));
                    }
                    if (Model.ImageList.Count > 0)
                        Model.CurrentImage = Model.LoadImage(Model.ImageList[0].ImageId);
                    Model.PageNo = 1;
                    Model.SetImageListByPage();
                    LoadPicture();
                    Model.selectedTag = Model.Tags[0];
                    LogExtensions.LogThis("7. file save block end reached. " + imageCount.ToString() + " items downloaded");
                    OnInvokeMessage(String.Format("{0} new item(s) downloaded from server", imageCount), MessageSensitivity.INFORMATION);
                }
                else
                    OnInvokeMessage("No item(s) downloaded from server", MessageSensitivity.INFORMATION);
                btnImageDownload.IsEnabled = true;
                Model.IsDownloadInProgress = false;
                cpb.Visibility = Visibility.Collapsed;
                // Setting ImageList and Tags to null and then selecting the first tag makes the
                // model supply lists that include the downloaded items.
                try
                {
                    Model.ImageList = null;
                    Model.Tags = null;
                    Model.SelectedTag = Model.Tags.First();
                }
                catch { }
                PADDataManager.DataUtil.CommonDataUtils.ResetLossDirtyStatus(IsLossDirty);
            }
            catch (Exception)
            {
                btnImageDownload.IsEnabled = true;
                cpb.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Calls DownloadAllImages directly, without going through the dispatcher as
        /// client_DownloadStringCompleted does.
        /// </summary>
        void client_DownloadAllStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            DownloadAllImages(e);
        }

        /// <summary>
        /// Saves the media of the whole loss. Before each entry is saved, ImageUtils is pointed at
        /// that entry's parent id and type, so every file is attached to its own tree item. Picture
        /// objects are disposed right after saving. Afterwards the first tag is selected, the tree
        /// is rebuilt and the loss dirty state is restored.
        /// </summary>
        private void DownloadAllImages(DownloadStringCompletedEventArgs e)
        {
            try
            {
                string reply = e.Result;
                byte[] imagesStream = Encoding.Default.GetBytes(reply);
                ZipUtils zipFilesUtils = new ZipUtils();

                Dictionary<String, Byte[]> zipFiles = zipFilesUtils.UnZipFileStream(imagesStream);
                int imageCount = 0;

                string xmlData = Encoding.ASCII.GetString(zipFiles["PICTUREINFO.XML"]).Trim();
                xmlData = Regex.Replace(xmlData, @"\p{C}+", string.Empty);
                if (!xmlData.Contains("<PICTUREINFOS></PICTUREINFOS>"))
                {
                    XDocument doc = XDocument.Parse(xmlData);
                    IEnumerable<XElement> elements1 = doc.Descendants("PICTUREINFO");
                    foreach (XElement element in elements1)
                    {
                        string id = GetElement(element, "ID");
                        string filename = GetElement(element, "FILENM");
                        filename = RemoveSpecialchars(filename);
                        string displayname = GetElement(element, "DISPNM");
                        displayname = RemoveSpecialchars(displayname);
                        string parenttype = GetElement(element, "PARENTTYPE");
                        parenttype = parenttype.ToUpper() == "DRY_LEVEL" ? "DRYLEVEL" : parenttype;
                        parenttype = parenttype.ToUpper() == "DRY_AREA" ? "DRYAREA" : parenttype;
                        string parentid = GetElement(element, "PARENTID");
                        string note = GetElement(element, "NOTE");
                        string mediatype = GetElement(element, "MEDIATYPE");
                        string tag = GetElement(element, "TAG");
                        string imglon = GetElement(element, "IMG_LON");
                        string imglat = GetElement(element, "IMG_LAT");
                        string creationuserid = GetElement(element, "CREATION_USER_ID");
                        string creationdt = GetElement(element, "CREATION_DT");
                        string updateuserid = GetElement(element, "UPDATE_USER_ID");
                        string updatedt = GetElement(element, "UPDATE_DT");

                        Model.PADDataManager.ImageUtils.CurrentCameraParentGuid = parentid;
                        Model.PADDataManager.ImageUtils.CurrentCameraParentType = parenttype;
                        KeyValuePair<String, Byte[]> tempimg = zipFiles.FirstOrDefault(item => item.Key.Equals(filename));
                        string defaultpath = Model.GetDefaultPath();

                        var format = BFSupportedFileFormat(tempimg.Value);
                        string ext = string.Empty;

                        switch (format)
                        {
                            case ImageUtils.BFSupportedFileFormat.GIF:
                                ext = "GIF";
                                mediatype = "0";
                                break;
                            case ImageUtils.BFSupportedFileFormat.JPEG:
                                ext = "JPG";
                                mediatype = "0";
                                break;
                            case ImageUtils.BFSupportedFileFormat.MP4:
                                ext = "MP4";
                                mediatype = "1";
                                break;
                            case ImageUtils.BFSupportedFileFormat.OLE:
                                ext = "";
                                mediatype = "0";
                                break;
                            case ImageUtils.BFSupportedFileFormat.PACKAGE:
                                ext = "";
                                mediatype = "0";
                                break;
                            case ImageUtils.BFSupportedFileFormat.PDF:
                                ext = "";
                                mediatype = "0";
                                break;
                            case ImageUtils.BFSupportedFileFormat.PNG:
                                ext = "PNG";
                                mediatype = "0";
                                break;
                            case ImageUtils.BFSupportedFileFormat.UNKNOWN:
                                ext = "";
                                mediatype = "0";
                                break;
                        }
                        filename = SetFileType(filename, ext);
                        displayname = SetFileType(displayname, ext);

                        if (mediatype == "1")
                        {
                            imageCount += Convert.ToInt32(Model.SaveVideoFromServer(filename, tempimg.Value, id, parentid, parenttype, displayname, note, tag, imglon, imglat, creationuserid, creationdt, updateuserid, updatedt, false, defaultpath));
                        }
                        else
                        {
                            using (System.Drawing.Image newimage = DataUtil.ImageUtils.byteArrayToImage(tempimg.Value))
                            {
                                imageCount += Convert.ToInt32(Model.SaveImageFromServer(filename, newimage, id, parentid, parenttype, displayname, note, tag, imglon, imglat, creationuserid, creationdt, updateuserid, updatedt, false, defaultpath));
                            }
                        }

                    }
                    try
                    {
                        Model.SelectedTag = Model.Tags.First();
                        Model.PhotoTreeList = null;
                    }
                    catch { }
                    OnInvokeMessage(String.Format("Item(s) downloaded from server"), MessageSensitivity.INFORMATION);
                }
                else
                    OnInvokeMessage("No item(s) downloaded from server", MessageSensitivity.INFORMATION);
                btnImageDownload.IsEnabled = true;
                Model.IsDownloadInProgress = false;
                cpb.Visibility = Visibility.Collapsed;
                lstHeaders.SelectedItem = -1;
                try
                {
                    if (lstHeaders.SelectedItem != null && lstHeaders.SelectedItem is PhotoTree)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            ReloadImages();
                        }));
                    }
                }
                catch (Exception ex)
                {
                    LogExtensions.LogThis(ex);
                }
                PADDataManager.DataUtil.CommonDataUtils.ResetLossDirtyStatus(IsLossDirty);
            }
            catch
            {
                btnImageDownload.IsEnabled = true;
                cpb.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns the text of the named child element. A missing child throws on Value, which is
        /// logged, and the method returns an empty string. A null element also returns an empty
        /// string.
        /// </summary>
        private string GetElement(XElement element, string p)
        {
            string result = string.Empty;
            try
            {
                if (element != null)
                {
                    XElement tempelement = element.Element(p);
                    result = tempelement.Value;
                }
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
            return result;
        }

        #region ILoss IUpdateAlert Members

        /// <summary>
        /// Set after files are added or an image is removed, telling the host that the picture
        /// status changed.
        /// </summary>
        public bool IsStatusDirty
        {
            get;
            set;
        }

        public UpdateType Type
        {
            get { return UpdateType.IMAGE; }
        }

        #endregion

        private void btnCam_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnImgAICancel_Click(object sender, RoutedEventArgs e)
        {
            pupImgAI.IsOpen = false;
        }

        private void btnPicAction_Click(object sender, RoutedEventArgs e)
        {
            pupImgAI.IsOpen = true;
        }

        /// <summary>
        /// Goes back one page and scrolls to its first item. For example, going from page 3 to page
        /// 2 at 10 per page scrolls to index 10. On page 1 it only shows a message, and an
        /// exception shows a similar message.
        /// </summary>
        private void btnPrevPic_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Model.PageNo > 1)
                {
                    Model.PageNo--;
                    int Position = this.SetPosition();
                    Model.SetImageListByPage();
                    lstPhotos.ScrollIntoView(lstPhotos.Items[(Model.PageNo - 1) * Model.PicPerPage]);
                    Model.OnPropertyChanged("ImageRangeMessage");
                }
                else
                    OnInvokeMessage("No more previous images available..", MessageSensitivity.INFORMATION);
            }
            catch
            {
                {
                    OnInvokeMessage("No more previous images available.", MessageSensitivity.INFORMATION);
                }
            }
        }
        /// <summary>
        /// The page count comes from lstPhotos.Items. For example, 25 items at 10 per page give 3
        /// pages, so Next works while PageNo is below 3. The new page's last index is computed
        /// before the page is filled, and the list scrolls there.
        /// </summary>
        private void btnNextPic_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                cpb.Visibility = Visibility.Visible;
                if (Model.PageNo < Math.Ceiling(lstPhotos.Items.Count / (double)Model.PicPerPage))
                {
                    Model.PageNo++;
                    int Position = this.SetPosition();
                    Model.SetImageListByPage();
                    lstPhotos.ScrollIntoView(lstPhotos.Items[Position]);
                    Model.OnPropertyChanged("ImageRangeMessage");
                    cpb.Visibility = Visibility.Collapsed;
                }
                else
                    OnInvokeMessage("No more images available..", MessageSensitivity.INFORMATION);
            }
            catch
            {
                {
                    OnInvokeMessage("No more images available.", MessageSensitivity.INFORMATION);
                }
            }
            finally
            {
                cpb.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns the last index of the current page, capped at the last item. With 25 items at 10
        /// per page, page 2 gives 19 and page 3 gives 24.
        /// </summary>
        int SetPosition()
        {
            int Position = 0;
            if (lstPhotos.Items.Count > (Model.PageNo * Model.PicPerPage - 1))
            {
                Position = Model.PageNo * Model.PicPerPage - 1;
            }
            else
            {
                Position = lstPhotos.Items.Count - 1;
            }
            return Position;
        }

        /// <summary>
        /// Alternative image loader that sizes the canvas from BigImageBrush within DesiredWidth x
        /// DesiredHeight instead of reading the file. It auto-saves the previous image under the
        /// same conditions as ImageSaveAndFocus, plus the text and note flags.
        /// </summary>
        private void test()
        {
            try
            {
                spPicSliders.Visibility = Visibility.Collapsed;
                svDrawingPane.IsEnabled = Model.ImageList.Count > 0;

                if (lstPhotos.SelectedItem != null)
                {
                    spPicSliders.Visibility = Visibility.Visible;
                    ImageItem li = lstPhotos.SelectedItem as ImageItem;

                    if (!ReferenceEquals(li, Model.CurrentImage))
                    {
                        Model.PreviousImage = Model.CurrentImage;
                    }

                    if (Model.CurrentImage != null && !ReferenceEquals(li, Model.CurrentImage))
                        IsPicTextChangeDirty = false;

                    Model.CurrentImage = li;

                    if (Model.ImageList.IndexOf(Model.PreviousImage) != -1)
                    {
                        if ((IsStrokeUsed || IsPictureTextUsed || IsPictureNoteUsed || Model.PreviousImage.CanSave) && !IsAnnotedSaveBtnClicked)
                            SaveChanges(Model.PreviousImage);
                    }

                    double heratio = li.BigImageBrush.ImageSource.Height / (li.BigImageBrush.ImageSource.Height + li.BigImageBrush.ImageSource.Width);
                    double wratio = li.BigImageBrush.ImageSource.Width / (li.BigImageBrush.ImageSource.Height + li.BigImageBrush.ImageSource.Width);

                    if ((li.BigImageBrush.ImageSource.Width > DesiredWidth || DesiredHeight < li.BigImageBrush.ImageSource.Height))
                    {
                        double h = (li.BigImageBrush.ImageSource.Height > DesiredHeight) ? DesiredHeight : li.BigImageBrush.ImageSource.Height;
                        double w;
                        if (h == DesiredHeight)
                        {
                            // (1 / heratio) x wratio reduces to width / height, so the width
                            // follows the image's aspect at the capped height. For example, 1600 x
                            // 1200 gives h = 426 and w = 568, and w is capped at 770.
                            w = h * (1 / heratio) * wratio;
                            if (w > DesiredWidth)
                                w = DesiredWidth;
                        }
                        else
                            w = (li.BigImageBrush.ImageSource.Width > DesiredWidth) ? DesiredWidth : li.BigImageBrush.ImageSource.Width;

                        ImageBrush cf = new ImageBrush(li.ImageBitmapContent);
                        icMainImage.Width = w;
                        icMainImage.Height = h;
                        icMainImage.Background = cf;
                        txtNotes.txtDescription.Text = Model.CurrentImage.ImageNote;
                    }
                    else
                    {
                        icMainImage.Width = li.BigImageBrush.ImageSource.Width;
                        icMainImage.Height = li.BigImageBrush.ImageSource.Height;
                        icMainImage.Background = li.BigImageBrush;
                        txtNotes.txtDescription.Text = Model.CurrentImage.ImageNote;
                    }
                    if (icMainImage.Children.Count > 0)
                        icMainImage.Children.Clear();

                    setControlsVisibility(false);

                    radInk.IsChecked = true;
                    RefreshicMainImage();
                    SetRemovebtnStyle();
                }
                else
                {
                    IsPicTextChangeDirty = false;
                }

                if (rbDrag.IsChecked.HasValue && rbDrag.IsChecked.Value) icMainImage.EditingMode = InkCanvasEditingMode.None;
            }
            catch (Exception ex)
            {
                LogExtensions.LogThis(ex);
            }
        }

        /// <summary>
        /// A right-click on the canvas opens the tag popup, filled with the tags available for
        /// editing.
        /// </summary>
        private void icMainImage_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            cmbTagsPopup.ItemsSource = Model.TagsForEdit;
            pupTags.IsOpen = true;
        }

        private void cmbTagsPopup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            pupTags.IsOpen = false;
        }

        private void btnTagError_Click(object sender, RoutedEventArgs e)
        {
            ResetGuidelines();
        }

        /// <summary>
        /// A guideline with an entity query disables every tree item and then re-enables only those
        /// whose Identifier appears in the first column of the query result. The query is run once
        /// per tree item. A guideline without a query enables all items. A null selection throws
        /// into the empty catch.
        /// </summary>
        private void lstTagGuideline_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ImageTagItem li = lstTagGuideline.SelectedItem as ImageTagItem;
                if (!string.IsNullOrEmpty(li.EntityQuery))
                {
                    foreach (var item in Model.PhotoTreeList)
                    {
                        item.IsAreaEnabled = false;
                        item.IsGuidelineSelected = false;
                    }
                    foreach (var item in Model.PhotoTreeList)
                    {
                        DataTable dt = PADDataManager.DataUtil.CommonDataUtils.EntityQueryResult(li.EntityQuery, Loss.GlobalId, li.Type, li.Code);
                        foreach (DataRow dr in dt.Rows)
                        {
                            if (item.Identifier == dr[0].ToString())
                            {
                                item.IsAreaEnabled = true;
                                item.IsGuidelineSelected = true;
                            }
                        }
                    }
                }
                else
                {
                    foreach (var item in Model.PhotoTreeList)
                    {
                        item.IsAreaEnabled = true;
                        item.IsGuidelineSelected = false;
                    }
                }
                tbGuideline.Text = li.DisplayName;
                tbGuideline.ToolTip = li.DisplayName;
                pupTagError.IsOpen = false;
            }
            catch { }
        }

        private void btnClearTagGuideline_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in Model.PhotoTreeList)
            {
                item.IsAreaEnabled = true;
                item.IsGuidelineSelected = false;
            }
            pupTagError.IsOpen = false;
        }

        private void btnTagGuideline_Click(object sender, RoutedEventArgs e)
        {
            pupTagError.IsOpen = false;
        }

        /// <summary>
        /// Each click adds 90 to VideoMode, so it goes from 0 to 90 to 180. Any wrapping happens in
        /// the model.
        /// </summary>
        private void btnRotate_Click(object sender, RoutedEventArgs e)
        {
            Model.VideoMode += 90;
        }

        /// <summary>
        /// Each timer tick moves the seek slider to the playback position. That raises
        /// sliderSeek_ValueChanged, which seeks the player to the slider value rounded to whole
        /// seconds.
        /// </summary>
        private void ticktock(object sender, EventArgs e)
        {
            sliderSeek.Value = icMainImageVideo.Position.TotalSeconds;

        }

        private void sliderSeek_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            int pos = Convert.ToInt32(sliderSeek.Value);
            icMainImageVideo.Position = new TimeSpan(0, 0, 0, pos, 0);
        }
        TimeSpan _position;
        /// <summary>
        /// The tick handler is removed before it is added, so playing several videos never stacks
        /// handlers on the shared timer. The seek range runs from 0 to the video's length in
        /// seconds, and Pause is shown because playback has started.
        /// </summary>
        private void icMainImageVideo_MediaOpened(object sender, RoutedEventArgs e)
        {
            if (icMainImageVideo.NaturalDuration.HasTimeSpan)
            {
                _timer.Interval = TimeSpan.FromMilliseconds(1000);
                _timer.Tick -= new EventHandler(ticktock);
                _timer.Tick += new EventHandler(ticktock);
                _timer.Start();
                _position = icMainImageVideo.NaturalDuration.TimeSpan;
                sliderSeek.Minimum = 0;
                sliderSeek.Maximum = _position.TotalSeconds;
                btnPlay.Visibility = Visibility.Collapsed;
                btnPause.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Seeks to the slider value in whole seconds. When that equals the natural duration, the
        /// player rewinds to 0, pauses and shows Play again.
        /// </summary>
        private void sliderSeek_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (icMainImageVideo.NaturalDuration.HasTimeSpan)
            {
                int pos = Convert.ToInt32(sliderSeek.Value);
                icMainImageVideo.Position = new TimeSpan(0, 0, 0, pos, 0);
                if (icMainImageVideo.Position == icMainImageVideo.NaturalDuration.TimeSpan)
                {
                    btnPlay.Visibility = Visibility.Visible;
                    btnPause.Visibility = Visibility.Collapsed;
                    sliderSeek.Value = 0;
                    icMainImageVideo.Position = new TimeSpan(0, 0, 0, 0, 0);
                    icMainImageVideo.Pause();
                }
            }
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            icMainImageVideo.Play();
            btnPlay.Visibility = Visibility.Collapsed;
            btnPause.Visibility = Visibility.Visible;
        }

        private void btnPause_Click(object sender, RoutedEventArgs e)
        {
            icMainImageVideo.Pause();
            btnPlay.Visibility = Visibility.Visible;
            btnPause.Visibility = Visibility.Collapsed;
        }

        private void icMainImageVideo_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            cmbTagsPopup.ItemsSource = Model.TagsForEdit;
            pupTags.IsOpen = true;
        }

        private void cbTagFilter_Checked(object sender, RoutedEventArgs e)
        {
            Model.IsTagErrorFilterOn = true;
        }

        private void cbTagFilter_Unchecked(object sender, RoutedEventArgs e)
        {
            Model.IsTagErrorFilterOn = false;
        }

        private void btnTagGuidelineClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (var item in Model.PhotoTreeList)
                {
                    item.IsAreaEnabled = true;
                    item.IsGuidelineSelected = false;
                }
                tbGuideline.Text = "";
                Model.CurrentTagGuideline = null;
                lstTagGuideline.SelectedItem = null;

            }
            catch { }
        }

        /// <summary>
        /// Rebuilds the guideline list for the chosen programme, rebinds it and refreshes the view.
        /// </summary>
        private void cmbProgList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Model.TagGuidelineList = null;
            Model.TagGuidelineListCollection = null;
            lstTagGuideline.ItemsSource = Model.TagGuidelineListCollection;
            lstTagGuideline.SelectedItem = Model.CurrentTagGuideline;
            Model.TagGuidelineListCollection.Refresh();
        }
        /// <summary>
        /// Set by any text change in the notes box. SaveNote also needs IsPictureNoteUsed, so a
        /// change only counts once the user has typed or right-clicked in the box.
        /// </summary>
        bool isNoteTextChanged = false;
        public bool IsNoteTextChanged
        {
            get
            {
                return isNoteTextChanged;
            }
            set
            {
                isNoteTextChanged = value;
            }
        }
        private void txtNotes_TextChanged(object sender, TextChangedEventArgs e)
        {
            IsNoteTextChanged = true;
        }

        private void txtNotes_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            IsPictureNoteUsed = true;
        }

        private void txtNotes_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            IsPictureNoteUsed = true;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            SaveNote();
        }

        /// <summary>
        /// Writes the note to the current image's stored row and records a NOTE edit status. The
        /// list item is updated and marked as not uploaded to the cloud, so the next export
        /// preselects it. Both flags are cleared afterwards, and every error, including a missing
        /// current image, is swallowed.
        /// </summary>
        void SaveNote()
        {
            try
            {
                if (IsNoteTextChanged && IsPictureNoteUsed)
                {
                    CameraImage img = new CameraImage(Model.CurrentImage.ImageId, PADDataManager.DataUtil.DBFactory);
                    img.Row.NOTE = txtNotes.GetText();
                    img.Save();
                    PADDataManager.DataUtil.ImageUtils.SaveImageEditStatusForS3(Model.CurrentImage.ImageId, "NOTE");
                    ImageItem im = Model.ImageList.FirstOrDefault(i => i.ImageId.Equals(Model.CurrentImage.ImageId));
                    im.ImageNote = img.Row.NOTE;
                    im.IsCloudUploaded = false;
                    IsPictureNoteUsed = false;
                    IsNoteTextChanged = false;
                    OnInvokeMessage("Note saved successfully.", MessageSensitivity.INFORMATION);
                }
            }
            catch { }
        }

        private void chkExportAll_Checked(object sender, RoutedEventArgs e)
        {
            SetImgCheckStatus(true);
        }

        private void chkExportAll_Unchecked(object sender, RoutedEventArgs e)
        {
            SetImgCheckStatus(false);
        }

        private void chkMoveAll_Checked(object sender, RoutedEventArgs e)
        {
            SetImgCheckStatus(true);
        }

        private void chkMoveAll_Unchecked(object sender, RoutedEventArgs e)
        {
            SetImgCheckStatus(false);
        }
        /// <summary>
        /// DoMove is the single flag used by both the move and the export popups, which is why both
        /// select-all boxes call this method.
        /// </summary>
        void SetImgCheckStatus(bool ischecked)
        {
            foreach (var imi in Model.ImageList)
            {
                imi.DoMove = ischecked;
            }
        }

        private void pupExportTo_Opened(object sender, EventArgs e)
        {

        }
    }
}
