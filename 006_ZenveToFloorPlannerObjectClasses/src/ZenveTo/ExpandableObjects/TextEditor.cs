using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;


namespace ZenveTo.ExpandableObjects
{
    /// <summary>
    /// Property-view editor for a longer text (a note): the "..." button opens a drop-down box
    /// of several lines; the text is taken when the box closes.
    /// </summary>
    public class TextEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService editorService = null;
            if (provider != null)
                editorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (editorService == null)
                return value;

            using (TextBox textBox = new TextBox())
            {
                textBox.Multiline = true;
                textBox.AcceptsReturn = true;
                textBox.ScrollBars = ScrollBars.Vertical;
                textBox.Size = new Size(250, 100);
                textBox.Text = value as string ?? string.Empty;
                editorService.DropDownControl(textBox);
                return textBox.Text;
            }
        }
    }
}
