/*
 * Stand-in for the Windows 7 Sensor and Location interop (no registry serves it): the latitude/longitude provider
 * that the loss explorer asks for the device's place, handing on to System.Device.Location's GeoCoordinateWatcher.
 */
using System;
using System.Device.Location;

namespace Windows7.Location
{
    /// <summary>
    /// The state of a location provider's reports.
    /// </summary>
    public enum ReportStatus
    {
        NotSupported,
        Error,
        AccessDenied,
        Initializing,
        Running
    }

    /// <summary>
    /// A report of a location provider.
    /// </summary>
    public abstract class LocationReport
    {
    }

    /// <summary>
    /// A place as latitude and longitude.
    /// </summary>
    public class LatLongLocationReport : LocationReport
    {
        public LatLongLocationReport(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; private set; }

        public double Longitude { get; private set; }
    }

    /// <summary>
    /// The device's place from its location sensor, waiting at most the report interval for a first report.
    /// </summary>
    public class LatLongLocationProvider : IDisposable
    {
        private readonly GeoCoordinateWatcher _watcher = new GeoCoordinateWatcher(GeoPositionAccuracy.Default);

        public LatLongLocationProvider(uint minReportInterval)
        {
            _watcher.TryStart(false, TimeSpan.FromMilliseconds(minReportInterval));
        }

        public ReportStatus ReportStatus
        {
            get
            {
                switch (_watcher.Status)
                {
                    case GeoPositionStatus.Ready: return ReportStatus.Running;
                    case GeoPositionStatus.Initializing: return ReportStatus.Initializing;
                    case GeoPositionStatus.Disabled: return _watcher.Permission == GeoPositionPermission.Denied ? ReportStatus.AccessDenied : ReportStatus.NotSupported;
                    default: return ReportStatus.Error;
                }
            }
        }

        /// <summary>
        /// The last place reported; null while none is known.
        /// </summary>
        public LocationReport GetReport()
        {
            GeoCoordinate location = _watcher.Position.Location;
            return location.IsUnknown ? null : new LatLongLocationReport(location.Latitude, location.Longitude);
        }

        public void Dispose()
        {
            _watcher.Dispose();
        }
    }
}
