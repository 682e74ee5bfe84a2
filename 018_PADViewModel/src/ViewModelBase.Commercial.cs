using System.Collections;
using System.ComponentModel;
using System.Windows.Data;

namespace PADViewModel
{
    public abstract partial class ViewModelBase
    {
        /// <summary>
        /// A view of the items grouped by the value of one of their properties.
        /// </summary>
        public ICollectionView GetCollectionView(IEnumerable items, string groupProperty)
        {
            ICollectionView view = new CollectionViewSource { Source = items }.View;
            view.GroupDescriptions.Add(new PropertyGroupDescription(groupProperty));
            return view;
        }
    }
}
