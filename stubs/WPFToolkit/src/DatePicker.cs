/*
 * Stand-in for WPFToolkit's date picker (no registry serves WPFToolkit): the screens name
 * Microsoft.Windows.Controls.DatePicker; WPF's own date picker does the work (SelectedDate, Text, DisplayDateEnd).
 */
namespace Microsoft.Windows.Controls
{
    public class DatePicker : System.Windows.Controls.DatePicker
    {
    }
}
