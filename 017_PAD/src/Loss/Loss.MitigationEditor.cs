/*
 * Places shapes and controls on a WPF canvas given by the caller, and packages a selected loss
 * with its mitigation module for event handlers. GetNode and GetConstraint both shift a shared
 * cursor before placing their shape, so the order of those calls decides where each shape lands.
 * GetDiagram loads workflow step rows from the data manager, walks them grouped by priority, and
 * returns the same canvas it was given. SelectedLossEventArgs either takes a loss object or builds
 * one from an id, and casts an integer to PAD.Loss.Module.
 */
namespace PAD.Loss
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Shapes;
    using System.Windows.Media;

    using PredictADry.BizLogic;
    using ZenveTo.DataLayer;
    using System;

    using System.Globalization;

    internal class GenerateDiagrams
    {
        /// <summary>
        /// Running position shared by GetNode and GetConstraint; each shifts it before placing, so
        /// shapes cascade from wherever it starts.
        /// </summary>
        Position Current;
        /// <summary>
        /// Horizontal cursor that GetDiagram advances for every workflow step row it visits.
        /// </summary>
        Position Next;
        /// <summary>
        /// Canvas that receives every added shape and control; GetDiagram returns this same
        /// instance.
        /// </summary>
        Canvas _currentCanvas;
        /// <summary>
        /// Workflow step rows, reloaded by GetCurrentUserLinks at the start of each GetDiagram
        /// call.
        /// </summary>
        IEnumerable<System.Data.DataRow> _workflowSteps;
        Style style;
        public GenerateDiagrams(Canvas element, Style btnStyle)
        {
            _currentCanvas = element;
            style = btnStyle;
        }

        public Rectangle GetNode(string message, RoutedEventHandler ohandler)
        {
            Rectangle _mextNode = new Rectangle();

            // Example: starting from X=0, Y=0, the rectangle lands at (5,30), and a GetConstraint
            // called next puts its circle at (55,5).
            Current.X = Current.X + 5;
            Current.Y = Current.Y + 30;

            _mextNode.Width = 100;
            _mextNode.Height = 40;

            // Alpha 100 out of 255 makes the blue fill partly see-through.
            _mextNode.Fill = new SolidColorBrush(Color.FromArgb(100, 0, 0, 255));

            _currentCanvas.Children.Add(_mextNode);
            Canvas.SetLeft(_mextNode, Current.X);
            Canvas.SetTop(_mextNode, Current.Y);

            return _mextNode;

        }

        public Ellipse GetConstraint(string message, RoutedEventHandler ohandler)
        {
            Ellipse ellipse = new Ellipse();
            // Moves right 50 and up 25 from the previous placement, so the circle sits beside a
            // rectangle placed just before it.
            Current.X = Current.X + 50;
            Current.Y = Current.Y - 25;
            ellipse.Width = 50;
            ellipse.Height = 50;

            ellipse.Fill = new SolidColorBrush(Color.FromArgb(100, 0, 255, 255));

            _currentCanvas.Children.Add(ellipse);
            Canvas.SetLeft(ellipse, Current.X);
            Canvas.SetTop(ellipse, Current.Y);
            return ellipse;
        }

        public Thumb GetThumb(bool IsDraggable, RoutedEventHandler ohandler)
        {
            Thumb t = new Thumb();

            return t;
        }

        private void GetCurrentUserLinks()
        {
            System.Data.DataTable tblWorkFlow = PAD.DataAccessors.PADDataManager.DataUtil.GetWorkFlowSteps();

            _workflowSteps = tblWorkFlow.AsEnumerable();
        }


        public Canvas GetDiagram()
        {
            this.GetCurrentUserLinks();
            // Groups rows by PRIORITY; GroupBy keeps the order in which each priority first
            // appears, and that order drives the outer loop.
            var grs = _workflowSteps.GroupBy(elem => elem["PRIORITY"]).Select(gr => new { key = gr.Key, items = gr });
            foreach (var elem in grs)
            {
                // Equals compares the boxed column values, so a row joins a group only if its
                // PRIORITY is equal by Equals to the group key.
                var filtered = _workflowSteps.Where(row => row["PRIORITY"].Equals(elem.key));



                foreach (var itm in filtered)
                {
                    // The as cast yields null for DBNull or non-string column values instead of
                    // throwing.
                    string action = itm["ACTION_LABEL"] as string;
                    string SourceDesc = itm["SOURCEDESC"] as string;
                    string DestinationDesc = itm["DESTDESC"] as string;
                    string sourceState = itm["TARGET_STATE_ID"] as string;


                    // Example: five rows in total move Next.X right by 750, summed across all
                    // priority groups.
                    Next.X = Next.X + 150;
                }
            }
            Canvas _retCanvas;
            _retCanvas = _currentCanvas;
            return _retCanvas;
        }


        private void GetWorkFlowNode(string nodename, int itemLoc, int totalItem)
        {
        }

        /// <summary>
        /// Returns a geometry group whose one child is a 100 by 100 circle anchored at the origin.
        /// </summary>
        private GeometryGroup WorkFlowNode(string nodename)
        {
            GeometryGroup flowchartNode = new GeometryGroup();

            Ellipse ellipse = new Ellipse();

            ellipse.Width = 100;
            ellipse.Height = 100;

            ellipse.Fill = new SolidColorBrush(Colors.Black);

            Canvas.SetLeft(ellipse, Current.X);
            Canvas.SetTop(ellipse, Current.Y);

            EllipseGeometry shadow = new EllipseGeometry(new Rect(new Size(100, 100)));

            flowchartNode.Children.Add(shadow);

            FormattedText ft = new FormattedText(nodename, new CultureInfo("en-US"), FlowDirection.LeftToRight, new Typeface("Verdana"), 12, new SolidColorBrush(Colors.Red));

            Geometry g = ft.BuildGeometry(new Point(100, 100));

            return flowchartNode;

        }

        /// <summary>
        /// Adds a text block at absolute canvas coordinates, independent of the shared cursor.
        /// </summary>
        private void GetTextText(double x, double y, string text, Color color)
        {
            TextBlock textBlock = new TextBlock();
            textBlock.Text = text;
            textBlock.Foreground = new SolidColorBrush(color);

            Canvas.SetLeft(textBlock, x);
            Canvas.SetTop(textBlock, y);

            _currentCanvas.Children.Add(textBlock);
        }


        /// <summary>
        /// Places a button at explicit coordinates; the style parameter shadows the style field set
        /// in the constructor.
        /// </summary>
        private void GetButton(string node, double xcord, double ycord, Style style)
        {

            Button btn = new Button();
            btn.Content = node;
            btn.Style = style;

            Canvas.SetLeft(btn, xcord);
            Canvas.SetTop(btn, ycord);

            _currentCanvas.Children.Add(btn);
        }
    }
    /// <summary>
    /// Carries a selected loss and its mitigation module to event handlers; constructors differ in
    /// whether the loss is passed in or loaded by id.
    /// </summary>
    internal class SelectedLossEventArgs : EventArgs
    {
        public MitigationModule Module { get; set; }
        /// <summary>
        /// LoadedModule stays at its default here, unlike the other two constructors.
        /// </summary>
        public SelectedLossEventArgs(PredictADry.BizLogic.Loss ls,MitigationModule module)
        {
            this.Module = module;
            this.SelectedLoss = ls;
        }

        public SelectedLossEventArgs(string lossId,int loadedModule, MitigationModule module,GenericDataFactory dbFactory)
        {
            this.Module = module;
            this.LoadedModule = (PAD.Loss.Module)loadedModule;
            // Loads the loss by id through the data factory rather than reusing an existing
            // object.
            this.SelectedLoss = new PredictADry.BizLogic.Loss(lossId, dbFactory);
        }

        public SelectedLossEventArgs(PredictADry.BizLogic.Loss loss, int loadedModule, MitigationModule module, GenericDataFactory dbFactory)
        {
            this.Module = module;
            this.LoadedModule = (PAD.Loss.Module)loadedModule;
            this.SelectedLoss = loss;
        }

        public PAD.Loss.Module LoadedModule { get; set; }
        public PredictADry.BizLogic.Loss SelectedLoss { get; set; }

        /// <summary>
        /// No constructor sets List or Item, so they start null.
        /// </summary>
        public ListBox List { get; set; }
        public ListBoxItem Item { get; set; }

    }
}
