namespace PADViewModel
{
    /// <summary>
    /// A material of the moisture map as the screens list it: its id, name, unit and the EMC it is dried to
    /// (GoalEmc: its latest EMC in the loss, else that of the material).
    /// </summary>
    public class MoistureContentItem
    {
        public long ContentId { get; set; }
        public string MaterialName { get; set; }
        public string MaterialUnit { get; set; }
        public double EMC { get; set; }
        public double GoalEmc { get; set; }

        public override string ToString()
        {
            return MaterialName;
        }
    }
}
