/*
 * STAND-IN for the WPF Toolkit's DatePicker (assembly WPFToolkit), which no package registry serves: WPF's own
 * DatePicker under the toolkit's name, so the screens' XAML that names the toolkit's control gets WPF's.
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
