namespace PAD.Options
{
    /// <summary>
    /// enum declaration for setting type
    /// </summary>
    public enum SettingsType : int
    {
        /// <summary>
        /// it is setting for full screen
        /// </summary>
        FULLSCREEN=0,
        /// <summary>
        /// it is setting for theme
        /// </summary>
        THEME=1,
        /// <summary>
        /// it is setting for workflow
        /// </summary>
        WORKFLOW=2
    }
}
