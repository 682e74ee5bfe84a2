/*
 * Exposes the control's Left, Top, Width and Height through two interfaces, plus Visible through
 * IParentControl, by explicit members that read and write the inherited Control properties.
 */
using System.Windows.Forms;
using ZenveTo.FloorPlanner.ObjectClasses;

namespace ZenveTo.FloorPlanner
{
    public partial class FloorControl : UserControl, IParentControl, IFloorPlannerControl
    {
        #region IParentControl Members
        int IParentControl.Left { get { return this.Left; } set { this.Left = value; } }
        int IParentControl.Top { get { return this.Top; } set { this.Top = value; } }
        int IParentControl.Width { get { return this.Width; } set { this.Width = value; } }
        int IParentControl.Height { get { return this.Height; } set { this.Height = value; } }
        bool IParentControl.Visible { get { return this.Visible; } set { this.Visible = value; } }
        #endregion

        #region IFloorPlannerControl Members
        /// <summary>
        /// Both interfaces declare these names, so each gets its own explicit members; each pair
        /// forwards to the same inherited property, so a change made through one interface shows
        /// through the other.
        /// </summary>
        int IFloorPlannerControl.Left { get { return this.Left; } set { this.Left = value; } }
        int IFloorPlannerControl.Top { get { return this.Top; } set { this.Top = value; } }
        int IFloorPlannerControl.Width { get { return this.Width; } set { this.Width = value; } }
        int IFloorPlannerControl.Height { get { return this.Height; } set { this.Height = value; } }
        #endregion
    }
}
