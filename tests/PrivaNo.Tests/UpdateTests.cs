/*
 * Checks the update service, which reads its feed address from the PRIVANO_UPDATE_URL environment
 * variable. With the variable unset, the check returns null. With it pointing at a local HTTP
 * server, the check returns null for the running version and an update for a higher one, whose
 * installer download must arrive byte for byte with rising progress. xUnit builds a new instance
 * for each test, so the variable is read at construction and put back in Dispose, and later tests
 * in the "Profile" collection see it unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using PrivaNo.Services;
using Xunit;

namespace PrivaNo.Tests
{
    [Collection("Profile")]
    public class UpdateTests : IDisposable
    {
        /// <summary>
        /// Read before the test body changes it, so Dispose can restore it, null included.
        /// </summary>
        private readonly string _feed = Environment.GetEnvironmentVariable("PRIVANO_UPDATE_URL");

        public void Dispose() => Environment.SetEnvironmentVariable("PRIVANO_UPDATE_URL", _feed);

        /// <summary>
        /// Report takes a lock so that calls coming from another thread cannot corrupt the list
        /// while it is being read.
        /// </summary>
        private class Recorder : IProgress<int>
        {
            public readonly List<int> Values = new List<int>();
            public void Report(int value) { lock (Values) Values.Add(value); }
        }

        [Fact]
        public async Task UpdateCheck_NoFeedSet_StaysSilent()
        {
            Environment.SetEnvironmentVariable("PRIVANO_UPDATE_URL", null);
            Assert.Null(await new UpdateService().CheckForUpdateAsync());
        }

        [Fact]
        public async Task UpdateCheck_NewerVersionFound_DownloadReportsProgress()
        {
            // Port 0 lets the system pick a free loopback port; the listener is stopped at once so
            // HttpListener can use that port.
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            string prefix = $"http://127.0.0.1:{((IPEndPoint)tcp.LocalEndpoint).Port}/";
            tcp.Stop();

            string version = UpdateService.GetCurrentVersion();
            // The cast to byte wraps, so the bytes run 0, 1, …, 255, 0, … for 300,000 bytes.
            var installer = Enumerable.Range(0, 300_000).Select(i => (byte)i).ToArray();
            using var server = new HttpListener();
            server.Prefixes.Add(prefix);
            server.Start();
            _ = Task.Run(async () =>
            {
                while (server.IsListening)
                {
                    var ctx = await server.GetContextAsync();
                    // The feed JSON reads `version` when each request arrives, so the assignment
                    // below changes what later checks receive. Any other path is answered with the
                    // installer.
                    var body = ctx.Request.Url.AbsolutePath == "/feed.json"
                        ? Encoding.UTF8.GetBytes($"{{\"Version\":\"{version}\",\"ReleaseDate\":\"2025-01-10\",\"ReleaseNotes\":\"Mejoras\",\"DownloadUrl\":\"{prefix}PrivaNo_Setup.exe\"}}")
                        : installer;
                    ctx.Response.ContentLength64 = body.Length;
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
            });

            Environment.SetEnvironmentVariable("PRIVANO_UPDATE_URL", prefix + "feed.json");
            // The feed offers exactly the running version, and an equal version is not an update.
            Assert.Null(await new UpdateService().CheckForUpdateAsync());

            version = "99.0.0";
            var service = new UpdateService();
            var update = await service.CheckForUpdateAsync();
            Assert.Equal("99.0.0", update.Version);
            Assert.Equal("Mejoras", update.ReleaseNotes);

            var progress = new Recorder();
            string path = await service.DownloadInstallerAsync(update.DownloadUrl, progress);
            try
            {
                Assert.Equal(installer, File.ReadAllBytes(path));
                // The last report is 100, and sorting the values leaves them unchanged, so
                // progress never went back.
                Assert.Equal(100, progress.Values.Last());
                Assert.Equal(progress.Values.OrderBy(v => v), progress.Values);
            }
            finally { File.Delete(path); }
        }
    }
}
