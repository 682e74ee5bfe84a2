using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;

namespace PAD.DataAccessors
{
    /// <summary>
    /// Helpers shared by the screens: the data manager, the style and language dictionaries, the licensed parts,
    /// the connection to the Internet, and lookups in the visual tree.
    /// </summary>
    public static partial class Utils
    {
        #region Constants
        private const string CON_STYLE_RESOURCE = "pack://application:,,,/PAD;component/Resources/Style.xaml";
        private const string CON_LANGUAGE_RESOURCE = "pack://application:,,,/PAD;component/Resources/Language.xaml";
        private const int CON_PING_TIMEOUT = 3000;
        #endregion

        #region Data
        public static DataManager DataUtil
        {
            get { return PADDataManager.DataUtil; }
        }

        /// <summary>
        /// A loss file to open at start (a downloaded mitigation file the program was started with).
        /// </summary>
        public static string OpenFilePath { get; set; }

        public static string AssemblyVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public static string ExecutingAssemblyPath
        {
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        }
        #endregion

        #region Resources
        /// <summary>
        /// The program's styles, brushes and templates.
        /// </summary>
        public static ResourceDictionary GetStyleResource()
        {
            return new ResourceDictionary { Source = new Uri(CON_STYLE_RESOURCE, UriKind.Absolute) };
        }

        /// <summary>
        /// The program's texts (the rKey... strings).
        /// </summary>
        public static ResourceDictionary GetLanguageResource()
        {
            return new ResourceDictionary { Source = new Uri(CON_LANGUAGE_RESOURCE, UriKind.Absolute) };
        }

        /// <summary>
        /// Puts the texts into the application's resources again, in place of those loaded before.
        /// </summary>
        public static void ReloadResource()
        {
            var dictionaries = Application.Current.Resources.MergedDictionaries;
            foreach (ResourceDictionary loaded in dictionaries.Where(d => d.Source != null && d.Source.OriginalString == CON_LANGUAGE_RESOURCE).ToList())
                dictionaries.Remove(loaded);
            dictionaries.Add(GetLanguageResource());
        }

        /// <summary>
        /// Sets the frames per second of all animations.
        /// </summary>
        public static void ChangeFrameRates(int rate)
        {
            Timeline.DesiredFrameRateProperty.OverrideMetadata(typeof(Timeline), new FrameworkPropertyMetadata { DefaultValue = rate });
        }
        #endregion

        #region Licence
        /// <summary>
        /// The licence the server gave at the last sign-in (CommonDataUtils.GetLicenceStatus); the parts it holds are
        /// its bits, as the home window's licence overlay tests them.
        /// </summary>
        private static LicenceOptions LicenceStatus
        {
            get
            {
                LicenceOptions status;
                return Enum.TryParse(DataUtil.CommonDataUtils.GetLicenceStatus(), out status) ? status : LicenceOptions.NONE;
            }
        }

        public static bool IsMitigationInstalled
        {
            get { return LicenceStatus.HasFlag(LicenceOptions.MITIGATION); }
        }

        public static bool IsAssetInstalled
        {
            get { return LicenceStatus.HasFlag(LicenceOptions.ASSET); }
        }

        public static bool IsTimecardInstalled
        {
            get { return LicenceStatus.HasFlag(LicenceOptions.TIMECARD); }
        }
        #endregion

        #region Connection
        /// <summary>
        /// True when a network is up and, unless pinging is switched off, the master service's host answers a ping.
        /// </summary>
        public static bool IsConnectedToInternet
        {
            get
            {
                if (!IsConnectedToInternetNoPING)
                    return false;
                if (DataUtil.CommonDataUtils.IsPingDisabled)
                    return true;
                try
                {
                    using (Ping ping = new Ping())
                        return ping.Send(GetHost(DataUtil.ServiceHandler.Url), CON_PING_TIMEOUT).Status == IPStatus.Success;
                }
                catch (Exception ex)
                {
                    ex.LogThis();
                    return false;
                }
            }
        }

        /// <summary>
        /// True when a network connection is up.
        /// </summary>
        public static bool IsConnectedToInternetNoPING
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }

        /// <summary>
        /// The host of the address ("service.example" of "https://service.example/site/micaservice.asmx").
        /// </summary>
        public static string GetHost(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.Host : string.Empty;
        }

        /// <summary>
        /// The site code of a service address: its first path segment ("site" of
        /// "https://service.example/site/micaservice.asmx").
        /// </summary>
        public static string GetUriToken(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.Segments.Length < 3)
                return string.Empty;
            return uri.Segments[1].TrimEnd('/');
        }
        #endregion

        #region Visual tree
        /// <summary>
        /// The nearest parent of type T of the element, or null.
        /// </summary>
        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child is Visual ? VisualTreeHelper.GetParent(child) : LogicalTreeHelper.GetParent(child);
            if (parent == null && child is FrameworkElement)
                parent = ((FrameworkElement)child).Parent;
            if (parent == null)
                return null;
            return parent as T ?? TryFindParent<T>(parent);
        }

        /// <summary>
        /// The first element of type T below the element, or null.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? FindVisualChild<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The data of the list item at the point, or null.
        /// </summary>
        public static object GetDataFromListBox(ListBox source, Point point)
        {
            UIElement element = source.InputHitTest(point) as UIElement;
            while (element != null && element != source)
            {
                object data = source.ItemContainerGenerator.ItemFromContainer(element);
                if (data != DependencyProperty.UnsetValue)
                    return data;
                element = VisualTreeHelper.GetParent(element) as UIElement;
            }
            return null;
        }

        /// <summary>
        /// A picture of the element as it is drawn now.
        /// </summary>
        public static UIElement GetObject(FrameworkElement element)
        {
            if (element == null || element.ActualWidth <= 0 || element.ActualHeight <= 0)
                return null;
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)element.ActualWidth, (int)element.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
            return new Image { Source = bitmap, Width = element.ActualWidth, Height = element.ActualHeight };
        }
        #endregion
    }
}
