using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace ZenveTo.CommonUtils
{
    /// <summary>
    /// A place as a geo-location service gives it: latitude, longitude and the network's owner (org).
    /// </summary>
    [DataContract]
    public class GeoLoc2
    {
        [DataMember(Name = "latitude")]
        public double Latitude { get; set; }

        [DataMember(Name = "longitude")]
        public double Longitude { get; set; }

        [DataMember(Name = "org")]
        public string org { get; set; }
    }

    /// <summary>
    /// The device's place found from its internet address, when it has no location sensor: the JSON reply of the
    /// geo-location service that the setting GeoLocationUrl names.
    /// </summary>
    public class GeoLocation
    {
        public GeoLoc2 GetAlternativeGeoLocation()
        {
            string url = ConfigurationManager.AppSettings["GeoLocationUrl"];
            if (string.IsNullOrEmpty(url))
                throw new InvalidOperationException("No geo-location service is set (GeoLocationUrl).");
            WebRequest request = WebRequest.Create(url);
            using (WebResponse response = request.GetResponse())
            using (Stream stream = response.GetResponseStream())
                return (GeoLoc2)new DataContractJsonSerializer(typeof(GeoLoc2)).ReadObject(stream);
        }
    }
}
