/*
 * Stand-in for the WPF Toolkit's charting (no registry serves it): the chart and line series that the loss-summary
 * panels build. The chart draws each series as a line over its items, the independent values in their order along
 * the width and the dependent values scaled to the height; it has no axes, legend or animation.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>
    /// The order in which a series' points would appear.
    /// </summary>
    public enum AnimationSequence
    {
        Simultaneous,
        FirstToLast,
        LastToFirst
    }

    /// <summary>
    /// A series of points taken from the items: the dependent value of each by DependentValueBinding.
    /// </summary>
    public abstract class DataPointSeries : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable),
            typeof(DataPointSeries), new PropertyMetadata(null, (d, e) => ((DataPointSeries)d).OnChanged()));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object Title { get; set; }

        public AnimationSequence AnimationSequence { get; set; }

        public Binding DependentValueBinding { get; set; }

        public Binding IndependentValueBinding { get; set; }

        internal event EventHandler Changed;

        private void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// The dependent values of the items, as numbers (NaN where an item has none).
        /// </summary>
        internal List<double> Values()
        {
            List<double> values = new List<double>();
            if (ItemsSource == null || DependentValueBinding == null)
                return values;
            foreach (object item in ItemsSource)
            {
                object value = item == null ? null : item.GetType().GetProperty(DependentValueBinding.Path.Path) == null ? null
                    : item.GetType().GetProperty(DependentValueBinding.Path.Path).GetValue(item, null);
                double number;
                values.Add(value != null && double.TryParse(Convert.ToString(value), out number) ? number : double.NaN);
            }
            return values;
        }
    }

    /// <summary>
    /// A series drawn as a line.
    /// </summary>
    public class LineSeries : DataPointSeries
    {
    }

    /// <summary>
    /// A chart of series, with a title.
    /// </summary>
    public class Chart : ContentControl
    {
        private static readonly Brush[] CON_COLOURS = { Brushes.SteelBlue, Brushes.OrangeRed, Brushes.SeaGreen, Brushes.Goldenrod, Brushes.Purple };

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(object), typeof(Chart));

        private readonly Canvas _canvas = new Canvas { ClipToBounds = true };

        public Chart()
        {
            ObservableCollection<DataPointSeries> series = new ObservableCollection<DataPointSeries>();
            Series = series;
            series.CollectionChanged += (s, e) =>
            {
                foreach (DataPointSeries item in Series)
                {
                    item.Changed -= Redraw;
                    item.Changed += Redraw;
                }
                Draw();
            };
            TextBlock title = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
            title.SetBinding(TextBlock.TextProperty, new Binding("Title") { Source = this });
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(title, Dock.Top);
            panel.Children.Add(title);
            panel.Children.Add(_canvas);
            Content = panel;
            _canvas.SizeChanged += (s, e) => Draw();
        }

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public Collection<DataPointSeries> Series { get; private set; }

        private void Redraw(object sender, EventArgs e)
        {
            Draw();
        }

        /// <summary>
        /// Draws every series as a line, all on one scale.
        /// </summary>
        private void Draw()
        {
            _canvas.Children.Clear();
            List<List<double>> all = Series.Select(s => s.Values()).ToList();
            List<double> numbers = all.SelectMany(v => v).Where(v => !double.IsNaN(v)).ToList();
            if (numbers.Count == 0 || _canvas.ActualWidth <= 0 || _canvas.ActualHeight <= 0)
                return;
            double min = numbers.Min(), max = numbers.Max(), range = max - min == 0 ? 1 : max - min;
            for (int s = 0; s < all.Count; s++)
            {
                Polyline line = new Polyline { Stroke = CON_COLOURS[s % CON_COLOURS.Length], StrokeThickness = 2, ToolTip = Series[s].Title };
                List<double> values = all[s];
                for (int i = 0; i < values.Count; i++)
                    if (!double.IsNaN(values[i]))
                        line.Points.Add(new Point(values.Count == 1 ? 0 : i * _canvas.ActualWidth / (values.Count - 1),
                            _canvas.ActualHeight - (values[i] - min) / range * _canvas.ActualHeight));
                _canvas.Children.Add(line);
            }
        }
    }
}
