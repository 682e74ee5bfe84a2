/*
 * A WPF user control shows moisture readings from a loss summary model in two views: a line chart
 * with two series per material, and a grouped list box built in code. The constructor stores the
 * model and subscribes to its source-changed event. Each Loaded event asks the model to reload
 * moisture mapping data, but the list section is built and added to spMain only on the first load.
 * When the model raises its change event, the chart series are rebuilt from MoistureChartItems,
 * and either the panel or a no-data message is shown.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Data;
using System.Windows.Media;
using PADViewModel;
using System.Collections.Generic;

namespace PAD.LossInfo
{
    /// <summary>
    /// Interaction logic for ucSmryMoistureMaps.xaml
    /// </summary>
    public partial class ucSmryMoistureMaps : UserControl
    {
        public ucSmryMoistureMaps(LossSummaryModel model)
        {
            InitializeComponent();
            Model = model;
            // Subscribing in the constructor lets the chart rebuild whenever the model signals a
            // source change, even before the control is loaded.
            Model.LossSummarySourceChanged += Model_LossSummarySourceChanged;
        }


        private LossSummaryModel Model { get; set; }
        /// <summary>
        /// Guards against adding a second list grid when Loaded fires again, for example when the
        /// control is removed from and re-added to the visual tree.
        /// </summary>
        private bool listLoaded;

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The reload runs on every Loaded, before the guard, so data is refreshed even when
            // the list already exists.
            Model.ReloadMoistureMappingData();
            if (this.listLoaded)
                return;
            Grid grid = GetGrid();
            this.spMain.Children.Add(grid);
            this.listLoaded = true;
        }

        /// <summary>
        /// Any sender that is not a LossSummaryModel is ignored. Otherwise all chart series are
        /// cleared and rebuilt from scratch.
        /// </summary>
        void Model_LossSummarySourceChanged(object sender, EventArgs e)
        {
            LossSummaryModel model = sender as LossSummaryModel;
            if (model != null)
            {
                this.chrtLevels.Series.Clear();
                // The set keeps only distinct material names. For example, items for Drywall,
                // Drywall and Wood give two names and four series.
                HashSet<string> seriesName = new HashSet<string>();
                foreach (MoistureReadingChartItem item in model.MoistureChartItems)
                {
                    seriesName.Add(item.MaterialName);
                }
                // With no items, the panel is collapsed and the message is shown. The loop below
                // then has nothing to iterate, so these settings stand.
                if (seriesName.Count == 0)
                {
                    this.spMain.Visibility = Visibility.Collapsed;
                    this.tbNoMoistureMessage.Visibility = Visibility.Visible;

                }
                foreach (string s in seriesName)
                {
                    // The material name must match exactly, using case-sensitive string equality.
                    List<MoistureReadingChartItem> items = (from item in model.MoistureChartItems
                                                            where item.MaterialName.Equals(s)
                                                            select item).ToList();
                    // Visibility is reset inside the loop, so it flips back to the chart whenever
                    // at least one material exists.
                    this.spMain.Visibility = Visibility.Visible;
                    this.tbNoMoistureMessage.Visibility = Visibility.Collapsed;
                    this.chrtLevels.Series.Add(SetSeries("Reading", s,items));
                    this.chrtLevels.Series.Add(SetSeries("Emc", s,items));
                }
            }
        }

        /// <summary>
        /// dependentItem serves both as the Y-value property path and as the title suffix, for
        /// example "Wood - Emc". X values always bind to TimeStamp.
        /// </summary>
        private LineSeries SetSeries(string dependentItem,string seriesName,List<MoistureReadingChartItem> list)
        {
            LineSeries series = new LineSeries
            {
                Title = String.Format("{0} - {1}", seriesName, dependentItem),
                AnimationSequence = AnimationSequence.FirstToLast,
                DependentValueBinding = new Binding(dependentItem),
                IndependentValueBinding = new Binding("TimeStamp"),
                ItemsSource = list,
                ToolTip= String.Format("{0} - {1}", seriesName, dependentItem)
            };
            return series;
        }

        /// <summary>
        /// Builds Grid, then Border, then DockPanel. The heading is docked to the top, and the list
        /// box, added last, fills the remaining space by DockPanel's default last-child fill.
        /// </summary>
        private Grid GetGrid()
        {
            Grid mainGrid = new Grid();
            
            Border border = new Border();
            border.CornerRadius = new CornerRadius(5);
            border.Margin = new Thickness(2, 5, 2, 5);
            border.Background = new SolidColorBrush(Colors.Transparent);
           
            
            DockPanel dockPanel = new DockPanel();
            ContentControl headingTemplate = GetHeading();
            dockPanel.Children.Add(headingTemplate);
            DockPanel.SetDock(headingTemplate, Dock.Top);

            ListBox listBox = GetListBox();
           
            dockPanel.Children.Add(listBox);

            border.Child = dockPanel;

            mainGrid.Children.Add(border);
            return mainGrid;
        }
        #region List Section

        /// <summary>
        /// Gets the Heading Section of the List Box.
        /// </summary>
        /// <returns>List Box Header Content Control.</returns>
        public ContentControl GetHeading()
        {
            ContentControl header = new ContentControl();
            // The indexer looks only in this control's own Resources. If the key is missing or is
            // not a DataTemplate, `as` yields null and the header has no template.
            header.ContentTemplate = this.Resources["dtHeading"] as DataTemplate;
            return header;
        }
       
        /// <summary>
        /// Gets the List Box control of the Source.
        /// </summary>
        public ListBox GetListBox()
        {
            ListBox lstBox = new ListBox();
            // The binding has no explicit source, so MoistureMapReadings is resolved against the
            // inherited DataContext.
            lstBox.SetBinding(ListBox.ItemsSourceProperty, new Binding("MoistureMapReadings"));
            lstBox.Style = this.Resources["listBasic"] as Style;
            lstBox.ItemContainerStyle = this.Resources["listItemNoEffect"] as Style;
            lstBox.ItemTemplate = this.Resources["dtMMList"] as DataTemplate;
            // Group headers appear only when the bound collection's view defines groups.
            GroupStyle groupStyle = new GroupStyle();
            groupStyle.HeaderTemplate = this.Resources["grpHeaderTemplate"] as DataTemplate;
            lstBox.GroupStyle.Add(groupStyle);
            return lstBox;
        }

        /// <summary>
        /// Function to create a Grid View Column.
        /// </summary>
        /// <returns>Template Visible Column for Binding.</returns>
        public GridViewColumn GetGridViewColumn(string header, DataTemplate dTemplate)
        {
            return new GridViewColumn
            {
                CellTemplate = dTemplate,
                Header = header,
            };
        }
       
        #endregion

        #region Graph Section
        private LineSeries GetLineSeries(string dependentproperty)
        {
            LineSeries series = new LineSeries
            {
                Title = dependentproperty,
                AnimationSequence = AnimationSequence.FirstToLast,
                IndependentValueBinding = new Binding("TimeStamp"),
                DependentValueBinding = new Binding(dependentproperty),
            };
            // An empty Binding sets ItemsSource to the DataContext itself.
            series.SetBinding(LineSeries.ItemsSourceProperty, new Binding());
            return series;
        }
        #endregion
        #region Binding Functions
        internal void SetBinding(Binding binding,
                                       object ditem,
                                       String path,
                                       BindingMode mode)
        {
            // Source, path and mode are written onto the binding object held by this method.
            if (binding == null) binding = new Binding();
            binding.Source = ditem;
            binding.Path = new PropertyPath(path);
            binding.Mode = mode;
        }
        internal Binding SetBinding(DependencyProperty property,
                                           FrameworkElement source,
                                           String path, object ditem)
        {
            // Creates a TwoWay binding whose path is resolved on ditem, attaches it to the given
            // property of the source element, and returns it to the caller.
            Binding binding = new Binding(path);
            binding.Source = ditem;
            binding.Mode = BindingMode.TwoWay;
            source.SetBinding(property, binding);
            return binding;
        }

        #endregion
    }
}
