namespace PADViewModel
{
    public partial class PictureModel
    {
        /// <summary>
        /// The moisture point whose pictures are shown and taken (set by the moisture-map screens).
        /// </summary>
        public string MoisturePointId { get; set; }
    }
}
