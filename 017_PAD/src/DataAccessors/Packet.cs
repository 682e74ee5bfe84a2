/*
 * Holds a data item together with its caption and value elements, and shows or hides all three at
 * once.
 */
using System.Windows;
using System.Windows.Controls;
using PADViewModel;

namespace PAD.DataAccessors
{
    public class Packet
    {
        #region Properties
        public IDataItem DataItem { get; set; }
        public UIElement CaptionElement { get; set; }
        public UIElement DataElement { get; set; }
        #endregion 
        #region Methods
        public void SetVisible(bool doVisible)
        {
            // DataItem must be set. Either element may be null and is then skipped. Hidden
            // elements are Collapsed, so they take no layout space.
            this.DataItem.Visibility = doVisible;
            Visibility state = Visibility.Collapsed;
            if (doVisible) state = Visibility.Visible;
            if (this.CaptionElement != null) this.CaptionElement.Visibility = state;
            if (this.DataElement != null) this.DataElement.Visibility = state;
        }
        #endregion
    }
}
