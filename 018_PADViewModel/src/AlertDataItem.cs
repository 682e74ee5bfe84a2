namespace PADViewModel
{
    /// <summary>
    /// What an alert of a loss is about: a moisture map, a reading or a psychrometric log.
    /// </summary>
    public enum AlertType
    {
        MOISTUREMAP,
        READING,
        PSYCHROMETRICLOG
    }

    /// <summary>
    /// One alert of a loss in an alert list: its kind, the item it is about and its parent, and its text.
    /// </summary>
    public class AlertDataItem
    {
        public AlertType Type { get; set; }

        public string ParentId { get; set; }

        public string ItemId { get; set; }

        public string Text { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
