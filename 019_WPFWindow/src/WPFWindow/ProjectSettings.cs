using System.Windows;

namespace WPFWindow
{
    //This is a very simple class that holds the settings. You can extend this to include app specific settings as needed.
    public static class ProjectSettings
    {
        public static ResourceDictionary CurrentResourceDictionary;
    }
}
