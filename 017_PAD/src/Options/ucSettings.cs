using System;
using System.Windows.Controls;
using PAD.Mitigation;

namespace PAD.Options
{
    /// <summary>
    /// The screen of the Settings menu: the program's settings, as the log screen holds them (appearance, defaults,
    /// contacts, miscellaneous and floor-plan options).
    /// </summary>
    public class ucSettings : UserControl
    {
        private readonly ucLogExport _logExport = new ucLogExport();

        public ucSettings()
        {
            Content = _logExport;
        }

        /// <summary>The log screen's settings changes (theme, full screen, workflow), passed on.</summary>
        public event EventHandler<NotifySettingsEventArgs> SettingsUpdate
        {
            add { _logExport.SettingsUpdate += value; }
            remove { _logExport.SettingsUpdate -= value; }
        }

        /// <summary>The log screen's messages, passed on.</summary>
        public event InvokeMessageDelegate InvokeMessage
        {
            add { _logExport.InvokeMessage += value; }
            remove { _logExport.InvokeMessage -= value; }
        }
    }
}
