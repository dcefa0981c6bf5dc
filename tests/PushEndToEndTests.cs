/*
 * Runs passages end to end against the platform app on a loopback port, with photo files written
 * to a temporary content root. The tests expect a photo that does not exist to be left out without
 * failing the push. A photo the platform refuses is expected to surface as a FailException
 * carrying the platform's message.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using VelraTro.Security.Model;
using VelraTro.Security.Upstream;
using Xunit;

namespace VelraTro.Tests
{
    /// <summary>
    /// Pushes passages through the registered services to the stand-in platform, started here on a
    /// free loopback port, with photos in a temporary content root.
    /// </summary>
    public class PushEndToEndTests : IAsyncLifetime
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own directory and
        /// platform.
        /// </summary>
        private readonly string _contentRoot = Directory.CreateTempSubdirectory().FullName;
        private WebApplication _platform;
        private IUpstreamParkService _service;
        private AuthInfo _auth;

        public async Task InitializeAsync()
        {
            // Port 0 lets the system choose a free port. Urls reports the bound address only after
            // StartAsync, which is why the auth is built after it.
            _platform = SzwbPlatform.Platform.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await _platform.StartAsync();
            _auth = new AuthInfo { AppKey = "key", EndPoint = _platform.Urls.First(), OrgOutId = "2,A-01:E100@P200" };
            // No handler is passed, so the service talks to the started platform over real HTTP.
            _service = ParkServiceTests.CreateService(_contentRoot);
            // head.jpg and body.png begin with the bytes the platform's upload check accepts.
            // text.jpg holds text, so it is refused despite its name.
            File.WriteAllBytes(Path.Combine(_contentRoot, "head.jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2 });
            File.WriteAllBytes(Path.Combine(_contentRoot, "body.png"), new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 3 });
            File.WriteAllText(Path.Combine(_contentRoot, "text.jpg"), "not an image");
        }

        public async Task DisposeAsync()
        {
            // The platform is stopped before its photo directory is deleted.
            await _platform.DisposeAsync();
            Directory.Delete(_contentRoot, true);
        }

        private static PushVehicleItemRequest Passage(string head, string body)
        {
            return new PushVehicleItemRequest { License = "粤B12345", InOrOut = 1, Color = 2, Channel = "111", LiftType = 3, LiftTime = DateTime.Now, VehicleHeadName = head, VehicleBodyName = body };
        }

        [Theory]
        [InlineData("head.jpg", "body.png")]
        [InlineData("head.jpg", "missing.png")]
        public async Task Push_IsAccepted_WithThePhotosThatExist(string head, string body)
        {
            UpstreamResult result = await _service.PushVehicleAsync(Passage(head, body), _auth);

            Assert.True(result.IsSuccessful, result.Message);
            Assert.Equal("0", result.Code);
        }

        [Fact]
        public async Task Push_Throws_WhenThePlatformRefusesAPhoto()
        {
            // A refused upload throws, unlike an unsuccessful HTTP status, which gives a "00001"
            // result.
            FailException error = await Assert.ThrowsAsync<FailException>(() => _service.PushVehicleAsync(Passage("text.jpg", "body.png"), _auth));

            Assert.Contains("JPEG or PNG", error.Message);
        }
    }
}
