using System.Windows.Controls;

namespace PAD.Options
{
    /// <summary>
    /// The screen of the Settings menu: the program's settings, as the log screen holds them (appearance, defaults,
    /// contacts, miscellaneous and floor-plan options).
    /// </summary>
    public class ucSettings : UserControl
    {
        public ucSettings()
        {
            Content = new ucLogExport();
        }
    }
}
