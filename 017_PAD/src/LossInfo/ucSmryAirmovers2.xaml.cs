/*
 * Sorts the air-mover equipment list when the user clicks a column header. A column that is
 * already sorted flips direction and becomes the primary key; a new column is added as ascending.
 * The handler takes the LossSummaryModel from the ListView's DataContext and edits the
 * SortDescriptions of its Equipments view inside DeferRefresh, so the view re-sorts only once.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PADViewModel;

namespace PAD.LossInfo
{
    /// <summary>
    /// Interaction logic for ucSmryAirmovers.xaml
    /// </summary>
    public partial class ucSmryAirmovers : UserControl
    {
        public ucSmryAirmovers()
        {
            InitializeComponent();
        }

        private void ListView_Click(object sender, RoutedEventArgs e)
        {
            ListView list = sender as ListView;
            LossSummaryModel model = list.DataContext as LossSummaryModel;

            // get header that was clicked on  
            GridViewColumnHeader currentHeader =
                e.OriginalSource as GridViewColumnHeader;
            // The Padding header is the filler to the right of the last column and has no real
            // column, so clicks on it are ignored.
            if (currentHeader != null
                && currentHeader.Role != GridViewColumnHeaderRole.Padding)
            {
                // DeferRefresh holds off re-sorting until the block ends, so the remove and insert
                // below cause one refresh, not two.
                using (model.Equipments.DeferRefresh())
                {
                    // apply grid sorting...  
                    if (model.Equipments.SortDescriptions.Where(item => item.PropertyName.Equals(currentHeader.Column.Header.ToString())).Count() > 0)
                    {
                        SortDescription sd =
                            model.Equipments.SortDescriptions.First(
                                item => item.PropertyName.Equals(currentHeader.Column.Header.ToString()));
                        ListSortDirection lsd =
                            sd.Direction == ListSortDirection.Ascending
                                ? ListSortDirection.Descending
                                : ListSortDirection.Ascending;

                        // The arrow shows the new direction: a column that was ascending becomes
                        // descending and gets the down arrow.
                        currentHeader.Column.HeaderTemplate = sd.Direction == ListSortDirection.Ascending
                            ? Resources["HeaderTemplateArrowDown"] as DataTemplate
                            : Resources["HeaderTemplateArrowUp"] as DataTemplate;

                        model.Equipments.SortDescriptions.Remove(sd);
                        // Inserting at index 0 makes the clicked column the primary key, for
                        // example [A asc, B asc] becomes [B desc, A asc] after a click on B.
                        model.Equipments.SortDescriptions.Insert(0, new SortDescription(currentHeader.Column.Header.ToString(), lsd));
                    }
                    else
                    {
                        // A newly sorted column goes after the existing keys, so it only breaks
                        // ties, and its header template is left unchanged.
                        model.Equipments.SortDescriptions.Add(new SortDescription(currentHeader.Column.Header.ToString(), ListSortDirection.Ascending));
                    }
                }
            }
        }
    }
}
