using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Polly;
using VelraTro.Security.Upstream;
using VelraTro.Security.Upstream.SZWB;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Statuses treated as worth retrying, including 404 as well as timeouts and 5xx gateway
        /// errors.
        /// </summary>
        private static readonly HttpStatusCode[] httpStatusCodesWorthRetrying = {
            HttpStatusCode.NotFound,
            HttpStatusCode.RequestTimeout,
            HttpStatusCode.InternalServerError,
            HttpStatusCode.BadGateway,
            HttpStatusCode.ServiceUnavailable,
            HttpStatusCode.GatewayTimeout
        };

        /// <summary>
        /// Registers the upstream park services and the named HttpClient that they post with. A
        /// reply whose status is worth retrying is tried again up to three times, after 100, 200
        /// and 300 ms.
        /// </summary>
        public static IServiceCollection AddUpstreamServices(this IServiceCollection services)
        {
            services.AddHttpClient(ParkService.ProviderName)
                .AddPolicyHandler(Policy.HandleResult<HttpResponseMessage>(response => httpStatusCodesWorthRetrying.Contains(response.StatusCode))
                    .WaitAndRetryAsync(3, attempt => TimeSpan.FromMilliseconds(100 * attempt)));
            services.AddTransient<IUpstreamParkService, ParkService>();
            return services;
        }
    }
}
