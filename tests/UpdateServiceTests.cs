/*
 * Runs the client's SOAP proxies end to end against an HTTP listener on a loopback port, serving
 * the sample-data directory. xUnit builds a new instance for each test, so each test starts its
 * own server in the constructor and stops it in Dispose. The tests check update availability by
 * version, the list of manifests still needed, byte equality of a file sent as an attachment, and
 * the exception BaseFunctions throws without settings.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CymeTor.EverUpdate.Client;
using CymeTor.EverUpdate.Client.WebService;
using Xunit;

namespace Tests
{
    /// <summary>The client's proxies against the update server stand-in on a free loopback port.</summary>
    [Collection("Soap clients")]
    public class UpdateServiceTests : IDisposable
    {
        private readonly HttpListener server;
        private readonly string url;

        public UpdateServiceTests()
        {
            // Binding to port 0 lets the OS choose an unused port; the probe is stopped at once so
            // the server can bind that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = UpdateServer.Program.Start(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-data"), UpdateServer.Program.DefaultPath);
            // The path must match the one passed to Start, or requests would miss the server's
            // listener prefix.
            url = "http://127.0.0.1:" + port + UpdateServer.Program.DefaultPath;
        }

        public void Dispose()
        {
            server.Stop();
        }

        [Fact]
        public void IsUpdateAvailableOnlyForAClientThatNeedsOne()
        {
            UpdateService service = new UpdateService();
            service.Url = url;
            // 1.0 gets an update and 1.2 gets none, because 1.2 is the final version in the sample
            // manifests.
            Assert.True(service.IsUpdateAvailable("Example Company", "Test App", "1.0"));
            Assert.False(service.IsUpdateAvailable("Example Company", "Test App", "1.2"));
        }

        [Fact]
        public void GetUpdateListGivesTheManifestsStillNeeded()
        {
            UpdateService service = new UpdateService();
            service.Url = url;
            object[] manifests = service.GetUpdateList("Example Company", "Test App", "1.1");
            Manifest manifest = Assert.IsType<Manifest>(Assert.Single(manifests));
            Assert.Equal("1.2", manifest.FinalVersion);
            Assert.Equal("notes.txt", manifest.ManifestItems[0].FileName);
            Assert.Equal(ItemType.File, manifest.ManifestItems[0].Type);
            // The `?? new object[0]` lets the assertion pass whether the proxy returns null or an
            // empty array.
            Assert.Empty(service.GetUpdateList("Example Company", "Test App", "1.2") ?? new object[0]);
        }

        [Fact]
        public void GetManifestItemFileBringsTheFileAsAnAttachment()
        {
            UpdateServiceWse service = new UpdateServiceWse();
            service.Url = url;
            // The return value is ignored; the file arrives as the one attachment on
            // ResponseSoapContext.
            service.GetManifestItemFile(1, "Example Company", "Test App", "1.0");
            Assert.Equal(1, service.ResponseSoapContext.Attachments.Count);
            byte[] expected = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-data/files/readme.txt"));
            MemoryStream actual = new MemoryStream();
            service.ResponseSoapContext.Attachments[0].Stream.CopyTo(actual);
            Assert.Equal(expected, actual.ToArray());
        }

        [Fact]
        public void BaseFunctionsWithoutSettingsThrowsItsUpdateException()
        {
            UpdateException e = Assert.Throws<UpdateException>(() => BaseFunctions.GetmanifestItemFile(null, 1, "Example Company", "Test App", "1.0"));
            Assert.Equal("EUService.Update key not defined in config space", e.Message);
        }
    }
}
