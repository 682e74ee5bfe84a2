/*
 * Chooses a header style for each group in a grouped WPF view, looking both styles up through the
 * control of the currently selected module.
 */
using PAD.DataAccessors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
namespace PAD.Loss
{
    public class GroupItemStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style stlye = null;
            var group = item as CollectionViewGroup;
            UserControl surface = (PADDataManager.DataUtil.CommonDataUtils.CurrentSelectedModuleUI as UserControl);
            // IsBottomLevel is false when a group holds subgroups, so outer groups get the
            // first-level style and the innermost groups get the second-level style.
            if (!group.IsBottomLevel)
            {
                stlye = surface.FindResource("GroupHeaderStyleForFirstLevel") as Style;
            }
            else
            {
                stlye = surface.FindResource("GroupHeaderStyleForSecondLevel") as Style;
            }
            return stlye;
        }
    }
}
