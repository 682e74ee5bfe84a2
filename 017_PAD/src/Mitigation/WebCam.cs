/*
 * Wraps the Video for Windows capture API (avicap32) to list capture drivers, show a live preview
 * inside a WinForms PictureBox and grab frames. Load fills the name-to-index dictionary,
 * GetResolutions supplies a fixed set of sizes and sets DefaultResolution, and OpenConnection then
 * creates a child capture window over Container's handle and connects the chosen driver. hHwnd
 * holds that window and is shared by the later calls: Disconnect, CloseConnection, SaveImage and
 * the two dialog methods all send messages to it, so they need OpenConnection to have run first.
 * Frames reach the caller through the clipboard.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PAD.DataAccessors;
using System.ComponentModel;
using PredictADry.BizLogic;

namespace PAD.Mitigation
{
    /// <summary>
    /// Capture size in pixels; there is no Equals override, so lists match Resolution instances by
    /// reference.
    /// </summary>
    public class Resolution
    {
        public int Width { get; set; }
        public int Height { get; set; }

        public override string ToString()
        {
            // Formats as width then height, e.g. "640, 360".
            return string.Format("{0}, {1}", Width, Height);
        }
    }

    #region WebCam
    class WebCam : IDisposable
    {
        #region Variables

        /// <summary>
        /// SetWindowPos flags; SWP_NOMOVE | SWP_NOZORDER gives 6, so the window is only resized.
        /// </summary>
        short SWP_NOZORDER = 4;
        short HWND_TOP = 0;

        /// <summary>
        /// Driver index probed by IsExistCamera; nothing in this class assigns it, so the probe
        /// always uses driver 0.
        /// </summary>
        int DeviceID = 0;
        /// <summary>
        /// Handle of the current capture window; each create call overwrites it.
        /// </summary>
        int hHwnd = 0;
        const short WM_CAP = 1024;
        const int WM_CAP_DRIVER_CONNECT = 1034;
        const int WM_CAP_DRIVER_DISCONNECT = 1035;
        const int WM_CAP_EDIT_COPY = 1054;
        const int WM_CAP_SET_PREVIEW = 1074;
        const int WM_CAP_SET_OVERLAY = 1075;
        const int WM_CAP_SET_PREVIEWRATE = 1076;
        const int WM_CAP_SET_SCALE = 1077;
        const int WS_CHILD = 1073741824;
        const int WS_VISIBLE = 268435456;
        const short SWP_NOMOVE = 2;
        /// <summary>
        /// Maps each driver description to the driver index that capGetDriverDescriptionA reported
        /// for it; filled by Load.
        /// </summary>
        private Dictionary<string, int> ListOfDevices = new Dictionary<string, int>();

        private PictureBox _poicbox;
        string _filename;
        string _filepaath;

        const int WM_CAP_DLG_VIDEOFORMAT = 0x0400 + 65;
        const int WM_CAP_DLG_VIDEOSOURCE = 0x0400 + 66;
        public const int WM_CAP_DLG_VIDEOCOMPRESSION = 0x400 + 70;
        public const int WM_CAP_DLG_VIDEODISPLAY = 0x0400 + 67;

        #endregion

        #region DLLs

        /// <summary>
        /// VBByRefStr lets the driver write into the padded managed strings passed by reference.
        /// </summary>
        [DllImport("avicap32.dll", EntryPoint = "capGetDriverDescriptionA")]
        protected static extern bool capGetDriverDescriptionA(short wDriverIndex, [MarshalAs(UnmanagedType.VBByRefStr)] ref String lpszName, int cbName, [MarshalAs(UnmanagedType.VBByRefStr)] ref String lpszVer, int cbVer);

        [DllImport("avicap32.dll", EntryPoint = "capCreateCaptureWindowA")]
        protected static extern int capCreateCaptureWindowA([MarshalAs(UnmanagedType.VBByRefStr)] ref String lpszWindowName, int dwStyle,
           int x, int y, int nWidth, int nHeight, int hWndParent, int nID);

        [DllImport("user32", EntryPoint = "SetWindowPos")]
        protected static extern int SetWindowPos(int hwnd, int hWndInsertAfter, int x, int y, int cx, int cy, int wFlags);

        /// <summary>
        /// lParam is marshaled AsAny; every call here passes 0.
        /// </summary>
        [DllImport("user32", EntryPoint = "SendMessageA")]
        protected static extern int SendMessage(int hwnd, int wMsg, int wParam, [MarshalAs(UnmanagedType.AsAny), In] object lParam);

        [DllImport("user32", EntryPoint = "DestroyWindow")]
        protected static extern bool DestroyWindow(int hwnd);

        [DllImport("kernel32.dll")]
        public static extern uint GetTickCount();

        #endregion

        /// <summary>
        /// Set by OpenConnection; the picture window passes it on to its save callback.
        /// </summary>
        public Resolution CurrentResolution { get; set; }
        /// <summary>
        /// Returns the live dictionary, not a copy, so anything bound to it sees what Load added.
        /// </summary>
        public Dictionary<string, int> Devices
        {
            get
            {
                return ListOfDevices;
            }
        }
        private int CurrentDeviceId { get; set; }

        public PictureBox Container
        {
            get
            {
                return _poicbox;
            }
            set
            {
                _poicbox = value;
            }
        }
        //----------------------------------------
        // Find The Connected Devices
        //----------------------------------------

        public void Load()
        {
            // Each buffer is 100 spaces so the driver can write up to 100 characters; the same
            // buffers are reused for every index.
            string szDeviceName = string.Empty.PadRight(100);
            string szDeviceVersion = string.Empty.PadRight(100);

            bool bRet = false;

            short nIndex = 0;

            // Probes indices 0, 1, 2 and so on, and stops at the first index the API rejects, so a
            // gap in driver numbering ends the scan.
            do
            {
                // Trim drops the padding and Replace strips nul characters before the name becomes
                // a key; Add throws on a repeated key, so a second Load on the same instance fails
                // once any driver was found.
                bRet = capGetDriverDescriptionA(nIndex, ref szDeviceName, 100, ref szDeviceVersion, 100);

                //*If There is a valid device*//

                if (bRet)
                    ListOfDevices.Add(szDeviceName.Trim().Replace("\0", string.Empty), nIndex);

                nIndex++;

            } while (bRet);
        }

        public Resolution DefaultResolution { get; set; }

        /// <summary>
        /// Builds a fresh list on each call and makes DefaultResolution the 640×360 entry itself,
        /// so selecting DefaultResolution in a bound list matches by reference; DefaultResolution
        /// stays null until this runs.
        /// </summary>
        public List<Resolution> GetResolutions()
        {
            var list = new List<Resolution>();
            list.Add(new Resolution { Width = 160, Height = 120 });
            list.Add(new Resolution { Width = 320, Height = 240 });
            list.Add(new Resolution { Width = 424, Height = 240 });
            DefaultResolution = new Resolution { Width = 640, Height = 360 };
            list.Add(DefaultResolution);
            list.Add(new Resolution { Width = 800, Height = 448 });
            list.Add(new Resolution { Width = 960, Height = 544 });
            list.Add(new Resolution { Width = 1280, Height = 720 });
            return list;
        }
        //----------------------------------------
        // This is where the Connection is Created
        //----------------------------------------
        public bool OpenConnection(Resolution resolution, int deviceId)
        {
            // The capture window's name is the device index as text, e.g. "0".
            string vendorIndex = Convert.ToString(deviceId);
            IntPtr winHandle = Container.Handle;

            // The container takes the requested resolution, and the capture window below is
            // created at the same size.
            Container.SizeMode = PictureBoxSizeMode.StretchImage;

            CurrentDeviceId = deviceId;
            CurrentResolution = resolution;

            Container.Width = resolution.Width;
            Container.Height = resolution.Height;

            // Creates a visible child window of the PictureBox at its top-left corner.
            hHwnd = capCreateCaptureWindowA(ref vendorIndex, WS_VISIBLE | WS_CHILD, 0, 0, resolution.Width, resolution.Height, winHandle.ToInt32(), 0);

            // Connect retries: each failure raises attempts and sleeps 1 s; the 11th failure sees
            // attempts = 11 > 10, destroys the window and returns false, so a missing device
            // blocks the calling thread for about 10 s.
            int attempts = 0;
            while (SendMessage(hHwnd, WM_CAP_DRIVER_CONNECT, CurrentDeviceId, 0) == 0)
            {
                attempts++;
                if (attempts > 10)
                {
                    DestroyWindow(hHwnd);
                    return false;
                }
                System.Threading.Thread.Sleep(1000);
            }

            // Turns on scaling to the window, sets a 66 ms preview interval (about 15 frames per
            // second) and starts preview, then resizes the window to the resolution without moving
            // it.
            SendMessage(hHwnd, WM_CAP_SET_SCALE, -1, 0);
            SendMessage(hHwnd, WM_CAP_SET_PREVIEWRATE, 66, 0);
            SendMessage(hHwnd, WM_CAP_SET_PREVIEW, -1, 0);
            SetWindowPos(hHwnd, HWND_TOP, 0, 0, resolution.Width, resolution.Height, SWP_NOMOVE | SWP_NOZORDER);

            return true;
        }

        /// <summary>
        /// The program's log, which the camera check writes to.
        /// </summary>
        private static LoggerUtils LoggerUtils { get { return DataManager.Bridge.LoggerUtils; } }

        /// <summary>
        /// Probes driver DeviceID with a temporary 640×480 window: pumps messages for 2 s, tries a
        /// single connect, destroys the window either way and returns whether the connect
        /// succeeded.
        /// </summary>
        public bool IsExistCamera()
        {
            string vendorIndex = Convert.ToString(DeviceID);
            IntPtr winHandle = Container.Handle;
            LoggerUtils.SaveNewLoggerValue("4. device index: " + vendorIndex, "Info", "PAD.Wizards.ucPictureWiz", LogTypes.Debug);
            hHwnd = capCreateCaptureWindowA(ref vendorIndex, WS_VISIBLE | WS_CHILD, 0, 0, 640, 480, winHandle.ToInt32(), 0);
            LoggerUtils.SaveNewLoggerValue("5. hHwnd: " + hHwnd.ToString() + " WS_VISIBLE: " + WS_VISIBLE.ToString() + " WS_CHILD: " + WS_CHILD.ToString() + " oHandle.ToInt32(): " + winHandle.ToInt32().ToString() + " WM_CAP_DRIVER_CONNECT " + WM_CAP_DRIVER_CONNECT.ToString(), "Info", "PAD.Wizards.ucPictureWiz", LogTypes.Debug);
            // Busy-waits 2000 ms while processing UI messages; the unchecked difference stays
            // correct across the TickCount wrap, e.g. start = int.MaxValue − 500 and now =
            // int.MinValue + 1499 gives 2000.
            int waitStart = Environment.TickCount;
            while (unchecked(Environment.TickCount - waitStart) < 2000)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            if (SendMessage(hHwnd, WM_CAP_DRIVER_CONNECT, DeviceID, 0) != 0)
            {
                LoggerUtils.SaveNewLoggerValue("6. send message yes. before destroy window", "Info", "PAD.Wizards.ucPictureWiz", LogTypes.Debug);
                DestroyWindow(hHwnd);
                LoggerUtils.SaveNewLoggerValue("7. send message yes. after destroy window", "Info", "PAD.Wizards.ucPictureWiz", LogTypes.Debug);
                return true;
            }
            else
            {
                LoggerUtils.SaveNewLoggerValue("6. send message no. before destroy window", "Info", "PAD.Wizards.ucPictureWiz", LogTypes.Debug);
                DestroyWindow(hHwnd);
                LoggerUtils.SaveNewLoggerValue("7. send message no. after destroy window", "Info", "PAD.Wizards.ucPictureWiz", LogTypes.Debug);
                return false;
            }
        }
        //----------------------------------------
        // This is where the Connection is Closed
        //-----------------------------------------
        public void Disconnect()
        {
            // Detaches the driver but keeps the capture window; CloseConnection also destroys it.
            SendMessage(hHwnd, WM_CAP_DRIVER_DISCONNECT, CurrentDeviceId, 0);
        }
        public void CloseConnection()
        {
            // Uses CurrentDeviceId from the last OpenConnection.
            SendMessage(hHwnd, WM_CAP_DRIVER_DISCONNECT, CurrentDeviceId, 0);
            DestroyWindow(hHwnd);
        }

        //----------------------------------------
        // This is to retrieve the Image from Cam
        //-----------------------------------------

        public Image SaveImage()
        {
            // The driver copies the current frame to the system clipboard, replacing whatever it
            // held; Clipboard access needs an STA thread.
            SendMessage(hHwnd, WM_CAP_EDIT_COPY, 0, 0);
            IDataObject data = Clipboard.GetDataObject();
            // Without a bitmap on the clipboard the container keeps its previous image, so the
            // return value is the last frame shown, or null if there was none.
            if (data.GetDataPresent(typeof(Bitmap)))
            {
                Image image = (Image)data.GetData(typeof(System.Drawing.Bitmap));
                Container.Image = image;
            }
            return Container.Image; 
        }
        public string fileName
        {
            get
            {
                return _filename;
            }
            set
            {
                _filename = value;
            }
        }

        public string filePath
        {
            get
            {
                return _filepaath;
            }
            set
            {
                _filepaath = value;
            }
        }

        // Clean up any resources used.
        public void Dispose()
        {
            // Disconnects the driver and destroys the capture window.
            CloseConnection();
        }

        /// <summary>
        /// Opens the driver's video format dialog for the capture window.
        /// </summary>
        internal void Config()
        {
            SendMessage(hHwnd, WM_CAP_DLG_VIDEOFORMAT, 0, 0);
        }

        /// <summary>
        /// Opens the driver's video source dialog.
        /// </summary>
        internal void Config2()
        {
            SendMessage(hHwnd, WM_CAP_DLG_VIDEOSOURCE, 0, 0);
        }


    }
    #endregion
}
