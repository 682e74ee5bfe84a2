using System.Windows.Controls;

namespace PAD
{
    /// <summary>
    /// A box for a longer text (a description, a note, an e-mail's body).
    /// </summary>
    public partial class ucDescriptionBox : UserControl
    {
        public ucDescriptionBox()
        {
            InitializeComponent();
            txtDescription.TextChanged += (sender, e) => { if (ChangedCallBack != null) ChangedCallBack(this, e); };
        }

        /// <summary>
        /// Raised when the text changes; the sender is this box.
        /// </summary>
        public event TextChangedEventHandler ChangedCallBack;

        public void SetText(string text)
        {
            txtDescription.Text = text;
        }

        public string GetText()
        {
            return txtDescription.Text;
        }
    }
}
