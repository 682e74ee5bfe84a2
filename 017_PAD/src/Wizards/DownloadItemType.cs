namespace PAD.Wizards
{
    /// <summary>
    /// enummerator to define type of data to download.
    /// </summary>
    internal enum DownloadItemType : int
    {
        /// <summary>
        /// work sheet for structural calculations
        /// </summary>
        WORKSHEET = 0,
        /// <summary>
        /// loss rules
        /// </summary>
        RULE = 1
    }
}
