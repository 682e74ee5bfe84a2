/*
 * Stand-in for WPFToolkit's date picker (no registry serves WPFToolkit): the screens name
 * Microsoft.Windows.Controls.DatePicker; WPF's own date picker does the work (SelectedDate, Text, DisplayDateEnd).
 * The XAML namespace the screens use maps to it.
 */
[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.microsoft.com/wpf/2008/toolkit", "Microsoft.Windows.Controls")]

namespace Microsoft.Windows.Controls
{
    public class DatePicker : System.Windows.Controls.DatePicker
    {
    }
}
