/*
 * Shows a window bound to a FloorPlanManager, with the style dictionary from Utils merged in when
 * one is returned; it closes by a button and drags by its title border.
 */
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
	public partial class winMoistureMap : Window
	{
        public double _x = 0;
        public double _y = 0;

		public winMoistureMap(FloorPlanManager fpmanager)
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

        private void btnCloseMM_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void brdTitle_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _x = Mouse.GetPosition(this).X;
            _y = Mouse.GetPosition(this).Y;
        }

        /// <summary>
        /// Mouse-down stored the cursor's offset inside the window. If it was pressed at (40,10)
        /// and is now at (55,12), Left grows by 15 and Top by 2, restoring that offset.
        /// </summary>
        private void brdTitle_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.Left += Mouse.GetPosition(this).X - _x;
                this.Top += Mouse.GetPosition(this).Y - _y;
            }
        }
	}
}
