/*
 * STAND-IN for the WPF Toolkit's DatePicker, which no package registry serves: the date picker of WPF itself
 * does the work (its SelectedDate, Text, DisplayDateStart and DisplayDateEnd are those the program binds).
 */
namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// A date picker: WPF's own.
    /// </summary>
    public class DatePicker : System.Windows.Controls.DatePicker
    {
    }
}
