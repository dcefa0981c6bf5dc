/*
 * Maps the upstream JSON reply envelope, with its payload typed as TData, and reduces it to one
 * success flag.
 */
using System;
using VelraTro.Model;
using Newtonsoft.Json;

namespace VelraTro.Security.Upstream.SZWB.Model
{
    public class ApiResponse<TData> : IResponse, IEntity
    {
        [JsonProperty("result")]
        public string Result { get; set; }
        [JsonProperty("code")]
        public string Code { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
        [JsonProperty("detailMessage")]
        public string DetailMessage { get; set; }
        [JsonProperty("serverTimestamp")]
        public string ServerTimestamp { get; set; }
        [JsonProperty("resultData")]
        public TData ResultData { get; set; }

        /// <summary>
        /// Success needs both Result equal to "true" ignoring case, so "TRUE" passes, and Code
        /// converting to 0; the flag is left out of serialization.
        /// </summary>
        [JsonIgnore]
        public bool IsSuccessful
        {
            get
            {
                return Result.Equals("true", StringComparison.OrdinalIgnoreCase) && Code.ToInt() == 0;
            }
        }
    }
}
