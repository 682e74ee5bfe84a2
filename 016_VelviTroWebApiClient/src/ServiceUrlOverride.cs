/*
 * One XML-attribute redirect: requests matching both key and path, ignoring case, resolve straight
 * to RedirectToUrl instead.
 */
using System.Xml.Serialization;

namespace VelviTro.WebApi.Client
{
	public class ServiceUrlOverride
	{
		[XmlAttribute]
		public string UrlRootKey { get; set; }

		[XmlAttribute]
		public string ServicePath { get; set; }

		[XmlAttribute]
		public string RedirectToUrl { get; set; }
	}
}
