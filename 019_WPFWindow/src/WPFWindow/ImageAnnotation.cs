/*
 * A text label placed on an InkCanvas (a floor sketch or a picture). It shows as a TextBlock in
 * the annotation style; a double click, or creating a new one, swaps in a TextBox in the editor
 * style, and leaving it or pressing Enter puts the typed text back on the label. Its position is
 * read from the canvas, so a label moved with the canvas's select tool reports where it now is.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WPFWindow
{
    /// <summary>
    /// A text label on an InkCanvas that the user can type into.
    /// </summary>
    public class ImageAnnotation
    {
        #region Variables
        private readonly InkCanvas _canvas;
        private readonly TextBlock _label;
        private readonly TextBox _editor;
        private bool _isDeleted;
        #endregion

        #region Properties
        /// <summary>
        /// The id of the saved annotation; empty until it has been saved.
        /// </summary>
        public string AnnotationId { get; set; }

        /// <summary>
        /// The label's text, or what is being typed while it is open for typing.
        /// </summary>
        public string Text
        {
            get { return _canvas.Children.Contains(_editor) ? _editor.Text : _label.Text; }
            set
            {
                _label.Text = value;
                _editor.Text = value;
            }
        }

        /// <summary>
        /// Where the label sits on the canvas.
        /// </summary>
        public Point ImageAnnotationPosition
        {
            get
            {
                UIElement shown = _canvas.Children.Contains(_editor) ? (UIElement)_editor : _label;
                return new Point(InkCanvas.GetLeft(shown), InkCanvas.GetTop(shown));
            }
        }

        /// <summary>
        /// The label's background, e.g. the colour of an equipment type.
        /// </summary>
        public Brush BackgroundBrush
        {
            get { return _label.Background; }
            set
            {
                _label.Background = value;
                _editor.Background = value;
            }
        }
        #endregion

        #region Constructor
        private ImageAnnotation(string annotationId, InkCanvas canvas, Point position, Style annotationStyle, Style editorStyle)
        {
            AnnotationId = annotationId;
            _canvas = canvas;

            _label = new TextBlock();
            if (annotationStyle != null)
                _label.Style = annotationStyle;
            _label.MouseLeftButtonDown += Label_MouseLeftButtonDown;

            _editor = new TextBox();
            if (editorStyle != null)
                _editor.Style = editorStyle;
            _editor.MinWidth = 40;
            _editor.LostFocus += Editor_LostFocus;
            _editor.KeyDown += Editor_KeyDown;

            InkCanvas.SetLeft(_label, position.X);
            InkCanvas.SetTop(_label, position.Y);
            InkCanvas.SetLeft(_editor, position.X);
            InkCanvas.SetTop(_editor, position.Y);
        }

        /// <summary>
        /// Places a label on the canvas at position. A new label (no id) opens for typing; a
        /// saved one is shown as a label.
        /// </summary>
        public static ImageAnnotation Create(string annotationId, InkCanvas canvas, Point position, Style annotationStyle, Style editorStyle)
        {
            ImageAnnotation annotation = new ImageAnnotation(annotationId, canvas, position, annotationStyle, editorStyle);
            if (string.IsNullOrEmpty(annotationId))
                annotation.StartEditing();
            else
                canvas.Children.Add(annotation._label);
            return annotation;
        }
        #endregion

        #region Functions
        /// <summary>
        /// Takes the label off the canvas.
        /// </summary>
        public void Delete()
        {
            _isDeleted = true;
            _canvas.Children.Remove(_label);
            _canvas.Children.Remove(_editor);
        }

        private void StartEditing()
        {
            InkCanvas.SetLeft(_editor, InkCanvas.GetLeft(_label));
            InkCanvas.SetTop(_editor, InkCanvas.GetTop(_label));
            _editor.Text = _label.Text;
            _canvas.Children.Remove(_label);
            if (!_canvas.Children.Contains(_editor))
                _canvas.Children.Add(_editor);
            _editor.Focus();
        }

        private void EndEditing()
        {
            if (_isDeleted || !_canvas.Children.Contains(_editor))
                return;

            InkCanvas.SetLeft(_label, InkCanvas.GetLeft(_editor));
            InkCanvas.SetTop(_label, InkCanvas.GetTop(_editor));
            _label.Text = _editor.Text;
            _canvas.Children.Remove(_editor);
            _canvas.Children.Add(_label);
        }
        #endregion

        #region Events
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                StartEditing();
                e.Handled = true;
            }
        }

        private void Editor_LostFocus(object sender, RoutedEventArgs e)
        {
            EndEditing();
        }

        private void Editor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                EndEditing();
        }
        #endregion
    }
}
