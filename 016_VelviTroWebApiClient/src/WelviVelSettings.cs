/*
 * Root object of the XML overrides file; the list starts out empty rather than null.
 */
using System.Collections.Generic;

namespace VelviTro.WebApi.Client
{
	public class WelviVelSettings
	{
		public List<ServiceUrlOverride> SvcUrlOverrides { get; set; } = new List<ServiceUrlOverride>();
	}
}
