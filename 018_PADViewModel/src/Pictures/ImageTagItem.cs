namespace PADViewModel.Pictures
{
    /// <summary>
    /// A picture tag (PICTURE_TAGS): its code, the key stored on its pictures, the name shown (with the number of
    /// pictures of the place that carry it) and its guideline (the type of entity and the query of those that should
    /// have such pictures).
    /// </summary>
    public class ImageTagItem
    {
        public string Code { get; set; }

        public string Key { get; set; }

        public string Name { get; set; }

        public int Count { get; set; }

        public string Type { get; set; }

        public string EntityQuery { get; set; }

        public string DisplayName
        {
            get { return string.Format("{0} ({1})", Name, Count); }
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
