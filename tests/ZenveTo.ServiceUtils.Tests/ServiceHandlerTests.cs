/*
 * Runs ServiceHandler against an HTTP server held by the class fixture, which xUnit creates once
 * and shares across these tests. NewHandler sets the endpoint, the device id and the header's
 * service name, franchise and account. ProcessService sends header, body and footer, and the
 * fixture's LastReceived row shows what arrived. The tests check the parsed reply, the header's
 * round trip, a refused sign-in and an unreachable server.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MasterService;
using Xunit;
using ZenveTo.ServiceUtils;
using ZenveTo.Tests.Shared;

namespace ZenveTo.ServiceUtils.Tests
{
    public class ServiceHandlerTests : IClassFixture<MasterServiceStandIn>
    {
        private readonly MasterServiceStandIn _standIn;

        public ServiceHandlerTests(MasterServiceStandIn standIn)
        {
            _standIn = standIn;
        }

        private ServiceHandler NewHandler(string serviceName)
        {
            // The endpoint is the fixture's base URL plus service.asmx; DEVICE-1 comes back out of
            // the header as DeviceId.
            ServiceHandler handler = new ServiceHandler(_standIn.Host.Url + "service.asmx", "DEVICE-1");
            handler.Header.ServiceName = serviceName;
            handler.Header.FranId = "1001";
            handler.Header.PrimaryAccount = "PA01";
            return handler;
        }

        [Fact]
        public void RequestReachesServerAndItsDataStatusAndMessageComeBack()
        {
            ServiceHandler handler = NewHandler("GETWOTYPES");
            handler.Body = "body-1";
            handler.Footer = "footer-1";

            Assert.True(handler.ProcessService());
            Assert.Equal(string.Empty, handler.Message);
            // The reply carries a wotypes table whose first three ids are 1, 2 and 3.
            Assert.Equal(new[] { "1", "2", "3" }, new[] { 0, 1, 2 }.Select(i => handler.ReturnDataset.Tables["wotypes"].Rows[i]["id"].ToString()));
            DataRow received = _standIn.LastReceived();
            Assert.Equal("body-1", received["Body"]);
            Assert.Equal("footer-1", received["Footer"]);
        }

        [Fact]
        public void HeaderCarriesUserFranchiseLicenceAndVersionAndParsesBack()
        {
            ServiceHandler handler = NewHandler("GETWOTYPES");
            handler.Header.UserName = "jdoe";
            handler.Header.LicenceNumber = "LIC-42";
            handler.Header.Version = "5.1.0.3";
            handler.ProcessService();

            // The header travels as one string, which TopInfo's string constructor parses back
            // into fields.
            TopInfo sent = new TopInfo(_standIn.LastReceived()["Header"].ToString());
            Assert.Equal(new[] { "GETWOTYPES", "jdoe", "1001", "LIC-42", "5.1.0.3", "DEVICE-1" },
                new[] { sent.ServiceName, sent.UserName, sent.FranId, sent.LicenceNumber, sent.Version, sent.DeviceId });
        }

        [Fact]
        public void RefusedSignInReportsTheServersMessage()
        {
            ServiceHandler handler = NewHandler("ISVALWOUSR");
            handler.Header.LicenceNumber = "LIC-42";

            Assert.False(handler.ProcessService());
            // A refused ISVALWOUSR returns false, and the server's message names the licence.
            Assert.Contains("LIC-42", handler.Message);
        }

        [Fact]
        public void UnreachableServerReportsFailureWithItsMessage()
        {
            // FreePort supplies a port with no server behind it, so the request fails and
            // ProcessService reports the failure through its result and Message.
            ServiceHandler handler = new ServiceHandler("http://127.0.0.1:" + MasterServiceStandIn.FreePort() + "/service.asmx", "DEVICE-1");

            Assert.False(handler.ProcessService());
            Assert.NotEqual(string.Empty, handler.Message);
        }
    }
}
