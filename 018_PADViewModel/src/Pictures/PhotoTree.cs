namespace PADViewModel.Pictures
{
    /// <summary>
    /// A node of the picture tree: the thing (ItemType and Identifier) whose pictures are shown, and the name its
    /// pictures get.
    /// </summary>
    public class PhotoTree
    {
        public string Identifier { get; set; }

        public string ItemType { get; set; }

        public string Name { get; set; }

        public string ImageName { get; set; }
    }
}
