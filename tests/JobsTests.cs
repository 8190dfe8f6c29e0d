using AlviVan.Helpers;
using AlviVan.Properties;
using AlviVan.Services;
using AlviVan.Services.Models;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace AlviVan.Tests
{
    /// <summary>
    /// Each test gets its own backend stand-in on a free local port. The tests of one class run
    /// one at a time, so they may share the test run's settings file.
    /// </summary>
    public class JobsTests : IDisposable
    {
        private static readonly string Stubs = Path.Combine(AppContext.BaseDirectory, "stubs");
        private readonly string Prefix = $"http://localhost:{FreePort()}/";
        private readonly Backend.Server Server;

        public JobsTests()
        {
            Server = new Backend.Server(Path.Combine(Stubs, "keys.json"), Prefix);
            Server.Start();
        }

        public void Dispose()
        {
            Server.Stop();
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Settings at their defaults, pointed at this test's backend.
        /// </summary>
        private Settings NewSettings()
        {
            var settings = new Settings();
            settings.Reset();
            settings.Backend = Prefix;
            return settings;
        }

        [Fact]
        public async Task InstallToken_StoresServers_AndTheNextStartLoadsThem()
        {
            var settings = NewSettings();
            Assert.True(settings.SetupRequired);
            Assert.True((await settings.Load()).Succeeded);

            var result = await settings.InstallToken("DEMO-KEY-1");
            Assert.Equal(ResponseType.OK, result.Info.ResponseType);
            Assert.False(settings.SetupRequired);
            Assert.Equal(new[] { 3, 7 }, settings.VpnServers.Select(x => x.ID));

            var next = new Settings();
            Assert.Equal(ResponseType.OK, (await next.Load()).Info.ResponseType);
            Assert.Equal(new[] { "Amsterdam", "Frankfurt" }, next.VpnServers.Select(x => x.Name));
        }

        [Fact]
        public async Task InstallToken_UsedOrUnknownKey_IsRefused()
        {
            var settings = NewSettings();
            await settings.InstallToken("DEMO-KEY-2");
            Assert.False(settings.VpnServers.Single().IsActive);

            Assert.Equal(ResponseType.TokenUsed, (await settings.InstallToken("DEMO-KEY-2")).Info.ResponseType);
            Assert.Equal(ResponseType.Unauthorized, (await settings.InstallToken("NO-SUCH-KEY")).Info.ResponseType);
            Assert.Equal(9, settings.VpnServers.Single().ID);
        }

        [Fact]
        public async Task BackendStopped_IsUnreachable_AndStoredServersStay()
        {
            var settings = NewSettings();
            Assert.Equal(ResponseType.OK, (await settings.CheckConnection()).Info.ResponseType);
            await settings.InstallToken("DEMO-KEY-1");

            Server.Stop();
            Assert.Equal(ResponseType.BackendUnreachable, (await settings.CheckConnection()).Info.ResponseType);
            Assert.Equal(ResponseType.BackendUnreachable, (await settings.Load()).Info.ResponseType);
            Assert.Equal(2, settings.VpnServers.Count);
        }

        [Theory]
        [InlineData(503, "", ResponseType.RetryLater)]
        [InlineData(500, "", ResponseType.UnExpectedResponse)]
        [InlineData(200, "<html>", ResponseType.Exception)]
        public async Task Load_MapsOtherAnswers(int status, string body, ResponseType expected)
        {
            var settings = NewSettings();
            await settings.InstallToken("DEMO-KEY-1");

            var listener = new HttpListener();
            listener.Prefixes.Add(settings.Backend = $"http://localhost:{FreePort()}/");
            listener.Start();
            var answer = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
                context.Response.Close();
            });

            Assert.Equal(expected, (await settings.Load()).Info.ResponseType);
            await answer;
            listener.Close();
            Assert.Equal(2, settings.VpnServers.Count);
        }

        [Fact]
        public void WriteMessage_IsReadByTheRunningInstance()
        {
            var running = NewSettings();
            Settings.WriteMessage("DEMO-KEY-1");
            Assert.Equal("DEMO-KEY-1", running.ReadMessage());
        }

        [Fact]
        public async Task Connect_StartsRestartsAndStopsTheTunnel()
        {
            var settings = NewSettings();
            await settings.InstallToken("DEMO-KEY-1");
            var server = settings.VpnServers[1];
            settings.WriteConfig(server);
            Assert.Equal(server.Config, File.ReadAllText(Settings.ConfigFile));

            var tunnel = new ProcessTunnel(Path.Combine(Stubs, "amneziawg.exe"));
            await tunnel.Start(Settings.ConfigFile);
            Assert.True(tunnel.Status());
            await tunnel.Restart();
            Assert.True(tunnel.Status());
            await tunnel.Stop();
            Assert.False(tunnel.Status());
        }

        [Fact]
        public async Task Connect_WithAConfigTheProgramRefuses_Throws()
        {
            NewSettings().WriteConfig(new VpnServer { Config = "[Interface]\nAddress = 10.8.0.2/32\n" });

            var tunnel = new ProcessTunnel(Path.Combine(Stubs, "amneziawg.exe"));
            var ex = await Assert.ThrowsAnyAsync<Exception>(() => tunnel.Start(Settings.ConfigFile));
            Assert.Contains("[Peer]", ex.Message);
            Assert.False(tunnel.Status());
        }

        [Fact]
        public void ParseToken_RemovesWhiteSpace_AndBlankGivesEmpty()
        {
            Assert.Equal("DEMO-KEY-1", StringHelper.ParseToken(" DEMO-\r\nKEY-1\t"));
            Assert.Equal(string.Empty, StringHelper.ParseToken(" \r\n"));
            Assert.Equal(string.Empty, StringHelper.ParseToken(null));
        }
    }
}
