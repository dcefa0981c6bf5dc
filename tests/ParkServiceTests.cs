/*
 * Drives the SZWB park service as the host registers it, with the network replaced by a scripted
 * handler. The tests check its retries on HTTP status, the record a passage maps to, and the plain
 * true results of bind and status. CreateService is shared with the end-to-end tests, which pass
 * no handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using VelraTro.Security.Model;
using VelraTro.Security.Upstream;
using Xunit;

namespace VelraTro.Tests
{
    public class ParkServiceTests
    {
        /// <summary>
        /// Answers each request with the next status of its list, repeating the last one, and
        /// keeps the bodies that it was sent.
        /// </summary>
        private class StatusHandler : HttpMessageHandler
        {
            /// <summary>
            /// One status per request in order, with the last repeated. At least one is needed, or
            /// the index below becomes -1.
            /// </summary>
            private readonly HttpStatusCode[] _statuses;

            public StatusHandler(params HttpStatusCode[] statuses)
            {
                _statuses = statuses;
            }

            public List<string> Bodies { get; } = new List<string>();

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // The body is recorded before the status is chosen, so Bodies.Count is this
                // request's 1-based number. With {NotFound, OK}, request 1 uses Min(1,2)-1=0
                // (NotFound), and requests 2 and 3 use Min(2,2)-1=Min(3,2)-1=1 (OK).
                Bodies.Add(await request.Content.ReadAsStringAsync(cancellationToken));
                // The reply body is always the same success JSON, so only the HTTP status varies
                // between tries.
                return new HttpResponseMessage(_statuses[Math.Min(Bodies.Count, _statuses.Length) - 1])
                {
                    Content = new StringContent("{\"result\":\"true\",\"code\":\"0\",\"message\":\"ok\"}")
                };
            }
        }

        /// <summary>
        /// Joins the services as the host does and picks the "SZWB" provider; a handler, when
        /// given, takes the place of the network under the named client.
        /// </summary>
        internal static IUpstreamParkService CreateService(string contentRoot, HttpMessageHandler handler = null)
        {
            // The content root is where photo names in a passage are looked up.
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = contentRoot });
            builder.Services.AddUpstreamServices();
            if (handler != null)
            {
                // Registered after AddUpstreamServices, this sets the primary handler of the same
                // named client. Every client it creates shares this one handler instance.
                builder.Services.AddHttpClient("SZWB").ConfigurePrimaryHttpMessageHandler(() => handler);
            }
            // Single, unlike First in the example host, also fails when two SZWB providers are
            // registered.
            return builder.Build().Services.GetServices<IUpstreamParkService>()
                .Single(service => service.GetType().GetCustomAttribute<ProviderAttribute>()?.Name == "SZWB");
        }

        /// <summary>
        /// RegionConfig reads this OrgOutId as region type 2, region A-01, engineering code E100
        /// and project code P200. These appear as region_type, region_no, eng_code and project_code
        /// in the posted envelope.
        /// </summary>
        private static readonly AuthInfo _auth = new AuthInfo { AppKey = "key", EndPoint = "http://platform.test", OrgOutId = "2,A-01:E100@P200" };

        private static PushVehicleItemRequest Passage()
        {
            // From these values the test expects type 5, direction 1 and color 4 in the record. No
            // photo names are set.
            return new PushVehicleItemRequest { License = "粤B12345", InOrOut = 3, Color = 3, Channel = "111", LiftType = 3, LiftTime = new DateTime(2026, 12, 13, 10, 0, 0) };
        }

        [Fact]
        public async Task PushVehicle_RetriesListedStatus_AndPostsTheMappedRecord()
        {
            // The first post gets 404 and is retried, and the second gets 200. So two bodies are
            // recorded and the second is inspected.
            StatusHandler handler = new StatusHandler(HttpStatusCode.NotFound, HttpStatusCode.OK);

            UpstreamResult result = await CreateService(Path.GetTempPath(), handler).PushVehicleAsync(Passage(), _auth);

            Assert.True(result.IsSuccessful);
            Assert.Equal("0", result.Code);
            Assert.Equal(2, handler.Bodies.Count);
            JObject envelope = JObject.Parse(handler.Bodies[1]);
            Assert.Equal("P200", (string)envelope["project_code"]);
            Assert.Equal("E100", (string)envelope["eng_code"]);
            JToken record = envelope["body"].Single();
            Assert.Equal(5, (int)record["type"]);
            Assert.Equal("粤B12345", (string)record["plate_number"]);
            Assert.Equal(1, (int)record["direction"]);
            Assert.Equal(4, (int)record["color"]);
            Assert.Equal("111", (string)record["gate_no"]);
            Assert.Equal("A-01", (string)record["region_no"]);
            Assert.Equal(2, (int)record["region_type"]);
            // LiftTime is sent as "yyyy-MM-dd HH:mm:ss" text.
            Assert.Equal("2026-12-13 10:00:00", (string)record["lift_time"]);
            // With no photo names, images is JSON null rather than an empty array.
            Assert.Equal(JTokenType.Null, record["images"].Type);
        }

        [Theory]
        [InlineData(HttpStatusCode.BadRequest, 1)]
        [InlineData(HttpStatusCode.ServiceUnavailable, 4)]
        public async Task PushVehicle_FailsWith00001_WhenStatusStaysUnsuccessful(HttpStatusCode status, int tries)
        {
            StatusHandler handler = new StatusHandler(status);

            UpstreamResult result = await CreateService(Path.GetTempPath(), handler).PushVehicleAsync(Passage(), _auth);

            Assert.False(result.IsSuccessful);
            Assert.Equal("00001", result.Code);
            Assert.Equal(tries, handler.Bodies.Count);
        }

        [Fact]
        public async Task PushVehicle_FailsWith00001_WithoutRequest()
        {
            StatusHandler handler = new StatusHandler(HttpStatusCode.OK);

            // A null passage is expected to give code "00001" without any HTTP request being sent.
            UpstreamResult result = await CreateService(Path.GetTempPath(), handler).PushVehicleAsync(null, _auth);

            Assert.Equal("00001", result.Code);
            Assert.Empty(handler.Bodies);
        }

        [Fact]
        public async Task BindDeviceAndUpdateStatus_ReportTrue()
        {
            // No handler is given, and both calls are expected to report true for empty requests.
            IUpstreamParkService service = CreateService(Path.GetTempPath());

            Assert.True(await service.BindDeviceAsync(new BindDeviceRequest(), _auth));
            Assert.True(await service.UpdateStatusAsync(new PushParkStatusRequest(), _auth));
        }
    }
}
