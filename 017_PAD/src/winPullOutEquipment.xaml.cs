/*
 * Lets the user pick a pull-out date and time for a FloorPlanManager in a draggable, styled
 * window. The caller sets DateTS and Warning before the window loads. On load the pickers are
 * seeded from DateTS, and any warning text is shown. Save joins the two pickers into one DateTime,
 * writes it to CurrentSelectedDateTime on the bound manager and closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PredictADry.BizLogic;
using PAD.DataAccessors;
using BFSignatureControls;
using PADViewModel;

namespace PAD
{
	public partial class winPullOutEquipment : Window
	{
        public double _x = 0;
        public double _y = 0;

		public winPullOutEquipment(FloorPlanManager fpmanager)
		{
			// Required to initialize variables
			InitializeComponent();
            ResourceDictionary styleResource = Utils.GetStyleResource();
            if (styleResource != null)
            {
                Resources.MergedDictionaries.Add(styleResource);
            }
            this.DataContext = fpmanager;
       }

        private void btnClosePullOut_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Records where in the window the cursor was pressed; the move handler shifts the window
        /// so the cursor keeps that offset.
        /// </summary>
        private void brdTitle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _x = Mouse.GetPosition(this).X;
            _y = Mouse.GetPosition(this).Y;
        }

        private void brdTitle_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.Left += Mouse.GetPosition(this).X - _x;
                this.Top += Mouse.GetPosition(this).Y - _y;
            }
        }

        private DateTime dateTS = new DateTime();

        /// <summary>
        /// Any exception is swallowed, including one from a DataContext that is not a
        /// FloorPlanManager, which leaves the window open with nothing written.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FloorPlanManager fpm = this.DataContext as FloorPlanManager;
                fpm.CurrentSelectedDateTime = GetPulloutDateTime();
                this.Close();
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Unless set before loading, this stays at the default DateTime, and both pickers start at
        /// that value.
        /// </summary>
        public DateTime DateTS
        {
            get { return dateTS; }
            set { dateTS = value; }
        }

        /// <summary>
        /// With no date chosen, the result is the current local time. With a date but no time, it
        /// is midnight of that date. Otherwise the time's parts are added, so 14:30:05.250 gives
        /// that date at 14:30:05.250.
        /// </summary>
        private DateTime GetPulloutDateTime()
        {
            DateTime dt = DateTime.Now;
            // Build time
            if (dpTimestampDate.SelectedDate.HasValue)
            {
                dt = dpTimestampDate.SelectedDate.Value;
                dt = dt.Date;
                if (tpTimestampTime.SelectedDateTime.HasValue)
                {
                    DateTime ds = tpTimestampTime.SelectedDateTime.Value;
                    dt = dt.AddHours(ds.Hour);
                    dt = dt.AddMinutes(ds.Minute);
                    dt = dt.AddSeconds(ds.Second);
                    dt = dt.AddMilliseconds(ds.Millisecond);
                }
            }
            return dt;
        }


        public string Warning
        {
            get;
            set;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.dpTimestampDate.SelectedDate = DateTS;
            this.tpTimestampTime.SelectedDateTime = DateTS;
            if (!string.IsNullOrEmpty(Warning))
            {
                txtWarning.Visibility = Visibility.Visible;
                txtWarning.Text = Warning;
            }
        }
    }
}
