/*
 * Adds an attached Stretch property for ListView. Setting it hooks Loaded and SizeChanged, and
 * both handlers resize the GridView columns whose Width is Auto so that they share the width that
 * fixed-width columns leave over. The first run finds these stretch columns and stores them in the
 * ListView's Tag, and later runs reuse that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PAD.Util
{
    /// <summary>
    /// list view column width manage
    /// </summary>
    public class ListViewColumns : DependencyObject
    {
        public static readonly DependencyProperty StretchProperty = DependencyProperty.RegisterAttached("Stretch", typeof(bool), typeof(ListViewColumns), new UIPropertyMetadata(true, null, OnCoerceStretch));
        public static bool GetStretch(DependencyObject obj)
        {
            return (bool)obj.GetValue(StretchProperty);
        }

        public static void SetStretch(DependencyObject obj, bool value)
        {
            obj.SetValue(StretchProperty, value);
        }

        /// <summary>
        /// Coercion serves only to attach the handlers and returns the value unchanged. Using the
        /// property on anything other than a ListView throws.
        /// </summary>
        public static object OnCoerceStretch(DependencyObject source, Object value)
        {
            ListView lv = source as ListView;
            if (lv == null)
                throw new ArgumentException("This property may only be used on ListViews");
            lv.Loaded += new RoutedEventHandler(lv_Loaded);
            lv.SizeChanged += new SizeChangedEventHandler(lv_SizeChanged);
            return value;
        }
        private static void lv_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ListView lv = sender as ListView;
            // Resize events that arrive before loading are ignored, because the Loaded handler
            // does the first sizing.
            if (lv.IsLoaded)
            {
                SetColumnWidths(lv);
            }
        }

        private static void lv_Loaded(object sender, RoutedEventArgs e)
        {
            ListView lv = sender as ListView;
            SetColumnWidths(lv);
        }

        private static void SetColumnWidths(ListView listView)
        {
            // Tag holds the stretch columns found on an earlier run, so the ListView's Tag must
            // not be used for anything else.
            List<GridViewColumn> columns = (listView.Tag as List<GridViewColumn>);
            double width = 0;

            GridView gv = listView.View as GridView;
            if (gv != null)
            {

                if (columns == null)
                {
                    columns = new List<GridViewColumn>();
                    foreach (GridViewColumn gvc in gv.Columns)
                    {
                        // An Auto width is NaN, and every comparison with NaN is false, so this
                        // test picks out the Auto columns.
                        if (!(gvc.Width >= 0))
                            columns.Add(gvc);
                        else
                            width += gvc.ActualWidth;
                    }
                }
                else
                {
                    // NaN can't be used to find stretch columns on later runs, because they now
                    // have numeric widths, so the cached list decides instead.
                    foreach (GridViewColumn gvc in gv.Columns)
                    {
                        if (!columns.Contains(gvc))
                        {
                            width += gvc.ActualWidth;
                        }
                    }
                }

                foreach (GridViewColumn gvc in columns)
                {
                    // Example: with ActualWidth 500, fixed columns of 100 and 80, and two stretch
                    // columns, each share is (500 − 180) / 2 = 160, so each column is set to 150.
                    // A negative share leaves the widths unchanged.
                    double w = ((listView.ActualWidth - width) / columns.Count);

                    if (w >= 0)
                        gvc.Width = w - 10;
                }

                listView.Tag = columns;
            }
        }
    }
}
