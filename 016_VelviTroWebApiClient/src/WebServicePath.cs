/*
 * Pairs a root-URL key with a relative path; both are fixed once constructed.
 */
namespace VelviTro.WebApi.Client
{
	public sealed class WebServicePath
	{
		public WebServicePath(string urlRootKey, string path)
		{
			UrlRootKey = urlRootKey;
			Path = path;
		}

		public string UrlRootKey { get; private set; }

		public string Path { get; private set; }
	}
}
