/*
 * Writes the override file, then resolves three URLs. The overridden service path returns its
 * redirect even though it is requested without a leading slash. Another path under the same key is
 * built from that key's root setting. An unknown key throws. The file is left in place after the
 * test.
 */
using System;
using System.Configuration;
using System.IO;
using VelviTro.WebApi.Client;
using Xunit;

namespace VelviTro.WebApi.Client.Tests
{
    public class WelviVelTests
    {
        [Fact]
        public void UrlsComeFromTheRootSettingUnlessTheOverrideFileRedirectsThem()
        {
            File.WriteAllText(WelviVel.UrlOverridesFilePath,
                "<WelviVelSettings><SvcUrlOverrides>"
                + "<ServiceUrlOverride UrlRootKey=\"Dash\" ServicePath=\"/purchase/process.ashx\" RedirectToUrl=\"http://127.0.0.1:2/p\" />"
                + "</SvcUrlOverrides></WelviVelSettings>");

            Assert.Equal("http://127.0.0.1:2/p", new WebServicePath("Dash", "purchase/process.ashx").ResolveViaConfig());
            Assert.Equal("http://127.0.0.1:1/dash/token/exchange", WelviVel.ResolveServiceUrl("Dash", "/token/exchange"));
            Assert.Throws<InvalidOperationException>(() => WelviVel.ResolveServiceUrl("Missing", "x"));
        }
    }
}
