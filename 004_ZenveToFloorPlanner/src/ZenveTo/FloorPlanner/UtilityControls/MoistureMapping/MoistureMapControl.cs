using System.Windows.Forms;
using ZenveTo.FloorPlanner.DataUtil;

namespace ZenveTo.FloorPlanner.UtilityControls.MoistureMapping
{
    /// <summary>
    /// The moisture-map panel that the screens host: the map of a room (MoistureMappingObj) filling it.
    /// </summary>
    public class MoistureMapControl : UserControl
    {
        public MoistureMapControl()
        {
            MoistureMappingObj = new MoistureMappingControl { Dock = DockStyle.Fill };
            Controls.Add(MoistureMappingObj);
        }

        public MoistureMappingControl MoistureMappingObj { get; private set; }

        /// <summary>Shows the area of the point and selects it.</summary>
        public void SelectPoint(MoistureMappingPoint point)
        {
            MoistureMappingObj.SelectPoint(point);
        }
    }
}
