namespace PAD
{
    /// <summary>
    /// The busy indicator that the screens show while they wait: 019's wait control (ucWaitControl).
    /// </summary>
    public class CircularProgressBar : WPFWindow.ucWaitControl
    {
    }
}
