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
        }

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
