/*
 * Turns a WebServicePath into a full URL through the app-settings root or a matching file
 * override.
 */
namespace VelviTro.WebApi.Client
{
	public static class WebServicePathExtensions
	{
		public static string ResolveViaConfig(this WebServicePath webServicePath)
		{
			var url = WelviVel.ResolveServiceUrl(webServicePath.UrlRootKey, webServicePath.Path);
			return url;
		}
	}
}
