using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// The room's area and level name, which the floor-plan helpers show.
    /// </summary>
    public partial class AreaItem
    {
        public string LevelName { get; set; }

        public Area Area { get; set; }
    }
}
