using System;
using System.Windows.Forms;
using ZenveTo.FloorPlanner.DataUtil;


namespace ZenveTo.FloorPlanner.ObjectClasses
{
    public partial class Equipment
    {
        /// <summary>
        /// The "Delete" entry of the equipment's property view: after the user confirms, the
        /// equipment leaves the object it sits on and is stored inactive; the surface repaints.
        /// </summary>
        public void DeleteWithConfirm()
        {
            try
            {
                if (MessageBox.Show("Do you want to delete " + MenuText + "?", FloorPlannerConstants.MessageBoxCaption,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    return;

                IParentControl control = ParentControl;
                IsRemoved = true;
                if (ParentObject != null)
                    ParentObject.RemoveChildObject(this);
                Delete();
                if (control != null)
                    control.Refresh();
            }
            catch (Exception exp)
            {
                exp.LogThis();
            }
        }
    }
}
