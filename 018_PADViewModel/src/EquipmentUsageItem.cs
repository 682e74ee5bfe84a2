namespace PADViewModel
{
    /// <summary>
    /// The days a piece of equipment ran in a room, or (Count set) the days all equipment of a type ran in the loss.
    /// </summary>
    public class EquipmentUsageItem
    {
        public string AreaId { get; set; }
        public string AreaName { get; set; }
        public string LevelName { get; set; }
        public string Name { get; set; }
        public string EquipmentType { get; set; }
        public int Count { get; set; }
        public int Days { get; set; }

        public override string ToString()
        {
            return Count > 0 ? string.Format("{0}: {1} unit(s), {2} day(s)", EquipmentType, Count, Days)
                : string.Format("{0} / {1}: {2} ({3}), {4} day(s)", LevelName, AreaName, Name, EquipmentType, Days);
        }
    }
}
