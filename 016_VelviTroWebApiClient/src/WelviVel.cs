using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace VelviTro.WebApi.Client
{
	/// <summary>
	/// Helps to reduce web service config in production one step further by
	/// making it easier to dynamically change endpoints used by our applications
	/// </summary>
	/// <remarks>
	/// This is only used by the WCF clients at the moment due to all the
	/// context switching that is needed by our various web applications for
	/// so many different ws endpoints.  Doing this change for the web client
	/// would be a huge refactor to DI each class or inject concrete versions
	/// of the callers' URLs in some fashion throughout the website.
	/// 
	/// This class is how we can deliver a single file that represents all the
	/// things we need changed know for testing until we get a config server
	/// in place.
	/// </remarks>
	public static class WelviVel
	{
		private const string UrlOverridesFilePathKey = "NgsEnv_UrlOverridesFilePath";

		/// <summary>The time between reads to our settings file (for feature overrides that can be modified without restart)</summary>
		private static readonly TimeSpan ConfigurationSettingsUpdateInterval = TimeSpan.FromSeconds(30);
		private static PeriodicUpdateCache<WelviVelSettings> _environmentSettingsCache;

		static WelviVel()
		{
			_environmentSettingsCache = new PeriodicUpdateCache<WelviVelSettings>(ConfigurationSettingsUpdateInterval, LoadEnvironmentSettings);
		}

		/// <summary>Resolves the service URL by combining the environment specific web service root with the path passed in.</summary>
		/// <remarks>The value for path may be either purchase/process.ashx or /purchase/process.ashx.  Both resolve to
		/// the same URL below the configured root.</remarks>
		public static string ResolveServiceUrl(string urlRootKey, string webServicePath)
		{
			webServicePath = FixupPath(webServicePath);

			var svcBaseUrl = GetUrlRoot(urlRootKey);
			if (string.IsNullOrWhiteSpace(svcBaseUrl))
			{
				var rootSetting = GetUrlRootAppSettingKey(urlRootKey);
				var msg = "You cannot use the method ResolveServiceUrl for urlRootKey of " + urlRootKey + " when the application does not have the appsetting '" + rootSetting + "' set";
				throw new InvalidOperationException(msg);
			}

			var envSettings = _environmentSettingsCache.Cache;
			var svcUrlOverrides = envSettings?.SvcUrlOverrides;
			if (svcUrlOverrides != null && svcUrlOverrides.Count > 0)
			{
				// see if we have a matching override to use 
				var urlOverride = svcUrlOverrides.FirstOrDefault(x => string.Equals(x.ServicePath, webServicePath, StringComparison.InvariantCultureIgnoreCase)
					&& string.Equals(x.UrlRootKey, urlRootKey, StringComparison.InvariantCultureIgnoreCase));
				
				if (urlOverride != null)
				{
					return urlOverride.RedirectToUrl;
				}
			}

			return svcBaseUrl + "/" + webServicePath;
		}

		public static string GetUrlRoot(string urlRootKey)
		{
			var appSettingKey = GetUrlRootAppSettingKey(urlRootKey);
			var root = ConfigurationManager.AppSettings[appSettingKey];
			return root;
		}

		public static string GetUrlRootAppSettingKey(string urlRootKey)
		{
			return "NgsEnv_" + urlRootKey + "_RootUrl";
		}

		/// <summary>Gets the file path where the URL Overrides file could be found</summary>
		public static string UrlOverridesFilePath => ConfigurationManager.AppSettings[UrlOverridesFilePathKey];

		private static string FixupPath(string webServicePath)
		{
			return webServicePath.TrimStart('/');
		}

		private static WelviVelSettings LoadEnvironmentSettings()
		{
			if (!String.IsNullOrEmpty(UrlOverridesFilePath))
			{
				// this is irresponsible (no async or timeout handling)
				var configToDeserializeText = LoadConfigurationFile(UrlOverridesFilePath);
				var deserialized = Deserialize(configToDeserializeText);

				FixupPaths(deserialized.SvcUrlOverrides);

				return deserialized;
			}

			return null;
		}

		private static void FixupPaths(System.Collections.Generic.IEnumerable<ServiceUrlOverride> overrides)
		{
			foreach (var svc in overrides)
			{
				svc.ServicePath = FixupPath(svc.ServicePath);
			}
		}

		private static string LoadConfigurationFile(string xmlFilePath)
		{
			return File.ReadAllText(xmlFilePath);
		}

		private static WelviVelSettings Deserialize(string xmlText)
		{
			var deserializer = new XmlSerializer(typeof(WelviVelSettings));

			using (var sr = new StringReader(xmlText))
			{
				var obj = deserializer.Deserialize(sr);

				return (WelviVelSettings)obj;
			}
		}
	}
}
