using System.Windows.Controls;

namespace PAD
{
    /// <summary>
    /// The busy indicator that the screens show while work runs in the background.
    /// </summary>
    public class CircularProgressBar : UserControl
    {
        public CircularProgressBar()
        {
            Content = new ProgressBar { IsIndeterminate = true, Width = 120, Height = 16 };
        }
    }
}
