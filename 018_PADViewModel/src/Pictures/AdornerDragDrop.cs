using System.Windows;
using System.Windows.Documents;

namespace PADViewModel.Pictures
{
    /// <summary>
    /// The adorner of the picture screen's drag and drop, which the screen removes from its grid's adorner layer
    /// when the mouse is released.
    /// </summary>
    public class AdornerDragDrop : Adorner
    {
        public AdornerDragDrop(UIElement adornedElement) : base(adornedElement)
        {
            IsHitTestVisible = false;
        }
    }
}
