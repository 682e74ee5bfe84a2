/*
 * Hosts the capture preview in a WPF window: a WinForms PictureBox sits in winHostPicPanel, and a
 * lazily created WebCam draws its capture window into it. The device and resolution lists both
 * call ResetCamera, which reconnects the camera at the chosen size. The save button grabs a frame
 * into Tag and hands the window to SaveAction, and closing releases the camera. Camera and
 * PictureStore are built on first use and shared by all handlers.
 */
using PAD.DataAccessors;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PAD.Mitigation
{
    /// <summary>
    /// Interaction logic for wndPicrurePanel.xaml
    /// </summary>
    public partial class wndPicrurePanel : Window
    {
        private WebCam oweb;
        private System.Windows.Forms.PictureBox picPicture;
        public bool IsDisposed { get; set; }
        /// <summary>
        /// Called after each capture with this window, whose Tag holds the image, and the current
        /// resolution; returning true counts the capture.
        /// </summary>
        public Func<wndPicrurePanel, Resolution, bool> SaveAction { get; set; }
        int counter = 0;
        string capture = "";

        public wndPicrurePanel()
        {
            InitializeComponent();

            // Setup Styles
            ResourceDictionary styleRD = Utils.GetStyleResource();
            if (styleRD != null) this.Resources.MergedDictionaries.Add(styleRD);

            this.Tag = "";

            Camera.Container = PictureStore;
            Camera.Container.Dock = System.Windows.Forms.DockStyle.Fill;
            winHostPicPanel.Child = Camera.Container;

            // GetResolutions must run before DefaultResolution is read, since it creates that
            // instance.
            var resolutions = Camera.GetResolutions();
            Resolution defaultResolution = Camera.DefaultResolution;

            PictureStore.Width = defaultResolution.Width;
            PictureStore.Height = defaultResolution.Height;
            lstDevices.ItemsSource = Camera.Devices;
            // ResetCamera does nothing while lstResolutions has no selection, so the connection
            // opens only after both lists have a selection.
            lstDevices.SelectedIndex = 0;
            lstResolutions.ItemsSource = resolutions;
            // This matches because DefaultResolution is the same instance that is in resolutions.
            lstResolutions.SelectedItem = defaultResolution;
        }

        void btnCamClose_Click(object sender, RoutedEventArgs e)
        {
            closePicPopup();
        }

        void closePicPopup()
        {
            try
            {
                // Camera errors are logged but do not stop the window from closing; this runs from
                // the close button and again on Unloaded.
                try
                {
                    oweb.CloseConnection();
                    oweb.Dispose();
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                    //invokes if Webcam object is disposed already
                }
                Close();
                IsDisposed = true;
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        WebCam Camera
        {
            get
            {
                try
                {
                    // Created on first access, and Load fills the device list before anything
                    // binds to it.
                    if (oweb == null)
                    {
                        oweb = new WebCam();
                        oweb.Load();
                        oweb.Container = PictureStore;
                        oweb.Container.Dock = System.Windows.Forms.DockStyle.Fill;
                    }

                    return oweb;
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                    // Rethrows after logging and keeps the original stack.
                    throw;
                }
            }
            set
            {
                oweb = value;
            }
        }

        public System.Windows.Forms.PictureBox PictureStore
        {
            get
            {
                if (picPicture == null)
                {
                    picPicture = new System.Windows.Forms.PictureBox();
                    // Starts at the host's WPF size rounded to whole pixels; Dock Fill then sizes
                    // it to the host.
                    picPicture.Width = Convert.ToInt32(winHostPicPanel.Width);
                    picPicture.Height = Convert.ToInt32(winHostPicPanel.Height);
                    picPicture.Dock = System.Windows.Forms.DockStyle.Fill;
                }
                return picPicture;
            }
            set
            {
                picPicture = value;
            }
        }

        private void btncCamSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
              
                // Tag carries the grabbed frame to SaveAction.
                this.Tag = Camera.SaveImage();
                if (SaveAction != null)
                {
                    if (SaveAction(this, Camera.CurrentResolution))
                    {
                        counter++;
                        this.txtMsg.Visibility = Visibility.Visible;
                        // The first success shows "1 picture captured." and later ones show, e.g.,
                        // "2 picture(s) captured.", because capture gains its suffix only after
                        // the first message.
                        txtMsg.Text = String.Format("{0} picture{1} captured.", counter, capture);
                        capture = "(s)";
                    }
                }
            }
            catch (Exception ex)
            {
                ex.LogThis();
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            closePicPopup();
        }

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            Camera.Config();

        }

        private void btnAdvanced_Click(object sender, RoutedEventArgs e)
        {
            Camera.Config2();
        }

        public void ResetCamera()
        {
            // A resolution must be selected; the cast below unboxes lstDevices.SelectedItem, which
            // throws when no device is selected.
            var resolution = lstResolutions.SelectedItem as Resolution;
            if (resolution != null)
            {
                winHostPicPanel.Width = resolution.Width;
                winHostPicPanel.Height = resolution.Height;

                // Detaches the driver before OpenConnection creates a new capture window at the
                // new size; that call can block for about 10 s while it retries.
                Camera.Disconnect();
                var item = (KeyValuePair<string,int>)lstDevices.SelectedItem;
                Camera.OpenConnection(resolution, item.Value);
            }
        }
        
        private void lstResolutions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ResetCamera();
        }

        private void lstDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ResetCamera();
        }

    }
}
