/*
 * Pushes a vehicle entry or exit to the upstream park platform. PushVehicleAsync reads region and
 * codes from auth.OrgOutId and uploads the head and body photos one after the other through
 * UploadAsync. It then posts a signed ApiRequest whose body is a one-element list of
 * UpdateVehicleRequest, and turns the reply into an UpstreamResult. Each post uses a fresh named
 * HttpClient whose BaseAddress is auth.EndPoint, while BindDeviceAsync and UpdateStatusAsync
 * report success without contacting the platform.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json;
using VelraTro.Model;
using VelraTro.Security.Model;
using VelraTro.Security.Upstream.SZWB.Model;
using System.Threading.Tasks;
using System.ComponentModel;

namespace VelraTro.Security.Upstream.SZWB
{
    /// <summary>
    /// 向市建筑工务署推送停车场车辆出入信息
    /// </summary>
    [Description("深圳市建筑工务署")]
    [Provider(ProviderName)]
    public class ParkService : IUpstreamParkService, IUpstreamService, IDependency
    {
        /// <summary>
        /// The provider's name, also that of the HttpClient used for both the photo uploads and
        /// the push, so any client configuration registered under this name applies to both calls.
        /// </summary>
        internal const string ProviderName = "SZWB";

        private readonly IHttpClientFactory _clientFactory;
        private readonly IServiceProvider _service;
        private readonly ILogger _logger;
        private readonly IHostingEnvironment _env;

        public ParkService(IHttpClientFactory clientFactory, IServiceProvider service, IHostingEnvironment env, ILogger<ParkService> logger)
        {
            _env = env;
            _clientFactory = clientFactory;
            _service = service;
            _logger = logger;
        }

        /// <summary>
        /// Completes with true at once; no request is sent.
        /// </summary>
        public Task<bool> BindDeviceAsync(BindDeviceRequest request, AuthInfo auth)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Returns the default failure result (code "00001") unless the request has a value, the
        /// post gets a success status and the reply body is non-empty; an upload that the platform
        /// rejects throws FailException out of this method instead.
        /// </summary>
        public async Task<UpstreamResult> PushVehicleAsync(PushVehicleItemRequest request, AuthInfo auth)
        {
            UpstreamResult result = new UpstreamResult
            {
                Code = "00001",
                IsSuccessful = false,
                Message = "请求失败"
            };

            if (request.HasVal())
            {
                // If OrgOutId does not match RegionConfig's pattern, the project and engineering
                // codes go out null and RegionType as 0.
                RegionConfig region = new RegionConfig(auth.OrgOutId);
                // AppKey serves both as the signed api_key here and as the key sent with each
                // photo upload.
                ApiRequest<IEnumerable<UpdateVehicleRequest>> apiRequest = new ApiRequest<IEnumerable<UpdateVehicleRequest>>
                {
                    ApiKey = auth.AppKey,
                    ProjectCode = region.ProjectCode,
                    EngineeringCode = region.EngineeringCode
                };

                // Direction keeps only the parity of InOrOut, so 3 becomes 1 and 2 becomes 0;
                // LiftTime uses the same format as the envelope timestamp.
                UpdateVehicleRequest vehicle = new UpdateVehicleRequest
                {
                    Type = 5,
                    PlateNumber = request.License,
                    Direction = request.InOrOut % 2,
                    Color = GetColor(request.Color),
                    GatewayNo = request.Channel,
                    RegionNo = region.RegionNo,
                    RegionType = region.RegionType,
                    RegionName = string.Empty,
                    LiftType = request.LiftType,
                    LiftTime = request.LiftTime.ToString("yyyy-MM-dd HH:mm:ss")
                };

                // A missing file, a failed upload status or an empty reply yields an empty string,
                // so the photo is left out and the push continues.
                if (request.VehicleHeadName.HasVal())
                {
                    string head = await UploadAsync(auth, request.VehicleHeadName);
                    if (head.HasVal())
                    {
                        if (vehicle.Images == null)
                        {
                            vehicle.Images = new List<VehicleImage>();
                        }
                        vehicle.Images.Add(new VehicleImage { Type = 1, Data = head });
                    }
                }

                // Awaited after the head upload, so the images list keeps the head shot (type 1)
                // before the body shot (type 2).
                if (request.VehicleBodyName.HasVal())
                {
                    string body = await UploadAsync(auth, request.VehicleBodyName);
                    if (body.HasVal())
                    {
                        if (vehicle.Images == null)
                        {
                            vehicle.Images = new List<VehicleImage>();
                        }
                        vehicle.Images.Add(new VehicleImage { Type = 2, Data = body });
                    }
                }

                // Body must be in place before serialization, since serializing reads Signature,
                // which signs the body and caches the result on first read.
                apiRequest.Body = new List<UpdateVehicleRequest> { vehicle };
                string content = JsonConvert.SerializeObject(apiRequest);
                // Only the body is logged, so the envelope's key and signature are not part of
                // this entry.
                _logger.LogWarning($"工务署请求内容：{JsonConvert.SerializeObject(apiRequest.Body)}");

                using (HttpClient client = _clientFactory.CreateClient(ProviderName))
                {
                    // auth.EndPoint must be an absolute URI or the Uri constructor throws; the
                    // leading slash in the path below replaces any path in EndPoint, keeping only
                    // its scheme, host and port.
                    client.BaseAddress = new Uri(auth.EndPoint);
                    using (HttpResponseMessage response = await client.PostAsync("/openapi/vehicle/uploadData", new StringContent(content, Encoding.UTF8, "application/json")))
                    {
                        // A non-success status, after any retries configured for this client name,
                        // leaves the default failure result.
                        if (response.IsSuccessStatusCode)
                        {
                            string json = await response.Content.ReadAsStringAsync();
                            _logger.LogWarning($"工务署响应内容：{json}");
                            if (json.HasVal())
                            {
                                // Code, flag and message come straight from the platform's
                                // envelope; resultData is not read here.
                                ApiResponse<object> apiResponse = JsonConvert.DeserializeObject<ApiResponse<object>>(json);
                                result = new UpstreamResult
                                {
                                    Code = apiResponse.Code,
                                    IsSuccessful = apiResponse.IsSuccessful,
                                    Message = apiResponse.Message
                                };
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Like BindDeviceAsync, reports success without sending anything.
        /// </summary>
        public Task<bool> UpdateStatusAsync(PushParkStatusRequest request, AuthInfo auth)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Resolves path against the content root; Path.Combine uses a rooted path as given.
        /// Returns the platform's resultData for the upload, or an empty string when the file is
        /// absent, the status is not successful or the reply is empty. A reply the platform marks
        /// as failed throws FailException with its message.
        /// </summary>
        private async Task<string> UploadAsync(AuthInfo auth, string path)
        {
            string result = string.Empty;
            FileInfo file = new FileInfo(Path.Combine(_env.ContentRootPath, path));
            if (file.Exists)
            {
                using (HttpClient client = _clientFactory.CreateClient(ProviderName))
                {
                    client.BaseAddress = new Uri(auth.EndPoint);
                    // The file is opened read-only with shared read access and stays open until
                    // the post completes.
                    using (FileStream stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        HttpContent fileContent = new StreamContent(stream);
                        // The file part itself is labelled multipart/form-data; the form uses a
                        // fixed boundary and names the part "file" with the file's own name.
                        fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse("multipart/form-data");
                        MultipartFormDataContent form = new MultipartFormDataContent("----WebKitFormBoundaryrXRBKlhEeCbfHIY");
                        form.Add(fileContent, "file", file.Name);
                        // api_key is added only when AppKey has a value.
                        if (auth.AppKey.HasVal())
                        {
                            form.Add(new StringContent(auth.AppKey), "api_key");
                        }

                        using (HttpResponseMessage response = await client.PostAsync("/uploadfile-openpai/uploadImage", form))
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                string json = await response.Content.ReadAsStringAsync();
                                if (json.HasVal())
                                {
                                    ApiResponse<string> apiResponse = JsonConvert.DeserializeObject<ApiResponse<string>>(json);
                                    if (apiResponse.IsSuccessful)
                                    {
                                        result = apiResponse.ResultData;
                                    }
                                    else
                                    {
                                        throw new FailException(apiResponse.Message);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Maps the incoming color code to the platform's codes (1 white, 2 yellow, 3 blue, 4
        /// green, 9 other). Codes 1 and 2 pass through and 3 and 4 swap, so GetColor(3) returns 4;
        /// any other value gives 9.
        /// </summary>
        private int GetColor(int color)
        {
            int result = 9;
            switch (color)
            {
                case 1:
                    result = 1;
                    break;
                case 2:
                    result = 2;
                    break;
                case 3:
                    result = 4;
                    break;
                case 4:
                    result = 3;
                    break;
                default:
                    result = 9;
                    break;
            }
            return result;
        }
    }
}
