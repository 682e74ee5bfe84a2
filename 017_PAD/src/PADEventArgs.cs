using System.Windows;

namespace PAD
{
    /// <summary>
    /// A screen's request to the home window, with the element it came from (Source).
    /// </summary>
    public class PADEventArgs : RoutedEventArgs
    {
    }
}
