/*
 * Builds, once the control has loaded, one expander for each drying chamber from the model's
 * PsychrometricLogs and stacks the expanders in a DockPanel that is appended to spMain. Each
 * expander holds a line chart of the chamber's readings over TimeStamp, a heading from the
 * dtHeading template and a list of the readings from dtLogList. The chart and the list both get
 * their data from a DataContext set to the item's Logs, through empty-path bindings, so they show
 * the same collection. Expanders are cached by chamber name in expanderList for as long as the
 * control exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.DataVisualization.Charting;
using PADViewModel;
using System.Windows.Media;
using System.Windows.Data;

namespace PAD.LossInfo
{
    /// <summary>
    /// Interaction logic for ucSmryPsychometricLogs.xaml
    /// </summary>
    public partial class ucSmryPsychometricLogs : UserControl
    {
        /// <summary>
        /// Expanders built so far, keyed by drying chamber name. GetExpander(string) both reads and
        /// fills this dictionary.
        /// </summary>
        private Dictionary<string, Expander> expanderList = new Dictionary<string, Expander>();
        private LossSummaryModel Model { get; set; }
        private bool chartsLoaded;
        public ucSmryPsychometricLogs()
        {
            this.InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.chartsLoaded)
            {
                return;
            }
            // The DataContext must already be a LossSummaryModel when Loaded fires, because the
            // "as" cast yields null for any other type.
            this.Model = this.DataContext as LossSummaryModel;
            LoadCharts();
            this.chartsLoaded = true;
        }

        private void LoadCharts()
        {
            Grid grdMainGrid = new Grid();

            Border brdContainer = new Border();
            brdContainer.CornerRadius = new CornerRadius(5);
            brdContainer.Margin = new Thickness(2, 5, 2, 5);
            brdContainer.Background = new SolidColorBrush(Colors.Transparent);
            DockPanel dpnlMainContent = new DockPanel();
            foreach (PsychrometricLogataItems item in this.Model.PsychrometricLogs)
            {
                // A failure while building one chamber is logged and skipped, so the remaining
                // chambers still appear.
                try
                {
                    Expander exp = this.GetExpander(item);
                    dpnlMainContent.Children.Add(exp);
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                }
            }
            brdContainer.Child = dpnlMainContent;
            grdMainGrid.Children.Add(brdContainer);
            this.spMain.Children.Add(grdMainGrid);
        }

        public GridViewColumn GetGridViewColumn(string header, DataTemplate dTemplate)
        {

            GridViewColumn gvc = new GridViewColumn();
            gvc.CellTemplate = dTemplate;
            gvc.Header = header;
            return gvc;
        }

        public ContentControl GetHeading()
        {
            ContentControl heading = new ContentControl();
            heading.ContentTemplate = this.Resources["dtHeading"] as DataTemplate;
            return heading;
        }

        public ListBox GetListBox(PsychrometricLogataItems ditem)
        {
            ListBox lbLogs = new ListBox();
            lbLogs.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Logs"));
            lbLogs.Style = this.Resources["listBasic"] as Style;
            lbLogs.ItemContainerStyle = this.Resources["listItemNoEffect"] as Style;
            lbLogs.Margin = new Thickness(25, 10, 25, 10);
            lbLogs.ItemTemplate = this.Resources["dtLogList"] as DataTemplate;
            return lbLogs;
        }

        public Expander GetExpander(PsychrometricLogataItems ditem)
        {
            Expander exp = this.GetExpander(ditem.DryingChamber);
            StackPanel spnl = exp.Content as StackPanel;
            Chart cht = this.GetChart(ditem);
            spnl.Children.Add(cht);
            // Docking each expander to the top stacks the chambers vertically, in the order of
            // PsychrometricLogs.
            DockPanel.SetDock(exp, Dock.Top);

            ContentControl heading = this.GetHeading();

            // The order of Add calls puts the heading between the chart and the reading list.
            spnl.Children.Add(heading);
            ListBox lbLogs = this.GetListBox(ditem);
            // This empty-path binding replaces the "Logs" binding set in GetListBox. ItemsSource
            // becomes the DataContext itself, which the next line sets to ditem.Logs.
            lbLogs.SetBinding(ItemsControl.ItemsSourceProperty, new Binding());
            lbLogs.DataContext = ditem.Logs;
            spnl.Children.Add(lbLogs);

            return exp;

        }
        private Chart GetChart(PsychrometricLogataItems ditem)
        {
            Chart cht = new Chart();
            // The "DisplayName" path is resolved against the chart's DataContext, which is
            // ditem.Logs.
            cht.SetBinding(Chart.TitleProperty, new Binding("DisplayName"));
            cht.Style = this.Resources["chrtStyle"] as Style;
            cht.SetBinding(DataPointSeries.ItemsSourceProperty, new Binding());
            cht.Series.Add(this.GetLineSeries("Temparature"));
            cht.Series.Add(this.GetLineSeries("RelativeHumidity"));
            cht.Series.Add(this.GetLineSeries("GrainsPerPound"));
            cht.Series.Add(this.GetLineSeries("GrainsDepression"));
            // DataContext is set last, and it is inherited by every series. Because the chart and
            // each series bind ItemsSource with an empty path, they all plot ditem.Logs.
            cht.DataContext = ditem.Logs;
            return cht;
        }
        public Expander GetExpander(string drychamber)
        {

            // A name already in the dictionary returns the stored expander, so every item of one
            // chamber shares one StackPanel of content.
            if (!this.expanderList.Any(item => item.Key.Equals(drychamber)))
            {
                Expander exp = new Expander();
                exp.IsExpanded = true;
                exp.Header = drychamber;
                exp.Foreground = this.Resources["defForegroundBrush"] as Brush;
                exp.FontSize = 20;
                StackPanel spnl = new StackPanel();
                spnl.Orientation = Orientation.Vertical;
                // GetExpander(PsychrometricLogataItems) casts this StackPanel back from Content
                // and appends the chart, heading and list to it.
                exp.Content = spnl;
                this.expanderList.Add(drychamber, exp);
                return exp;
            }
            else
            {
                return this.expanderList[drychamber];
            }

        }

        /// <summary>
        /// Each series plots one named property of a reading against its TimeStamp. The same string
        /// serves as the title, the tooltip and the binding path.
        /// </summary>
        private LineSeries GetLineSeries(string dependentproperty)
        {
            LineSeries ls = new LineSeries()
            {
                Title = dependentproperty,
                AnimationSequence = AnimationSequence.FirstToLast,
                IndependentValueBinding = new Binding("TimeStamp"),
                DependentValueBinding = new Binding(dependentproperty),
                ToolTip = dependentproperty
            };
            // With an empty path, the series takes its items from the DataContext it inherits from
            // the chart.
            ls.SetBinding(DataPointSeries.ItemsSourceProperty, new Binding());
            return ls;
        }

        #region Helpers
        internal void SetBinding(Binding binding, object ditem, string path, BindingMode mode)
        {
            binding = new Binding { Source = ditem, Path = new PropertyPath(path), Mode = mode };
        }

        /// <summary>
        /// Binds the given property on source, two-way, to path on ditem, and returns the binding
        /// it created.
        /// </summary>
        internal Binding SetBinding(DependencyProperty property, FrameworkElement source, string path, object ditem)
        {
            Binding binding = new Binding(path);
            binding.Source = ditem;
            binding.Mode = BindingMode.TwoWay;
            source.SetBinding(property, binding);
            return binding;
        }
        #endregion
    }
}
