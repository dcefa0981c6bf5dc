/*
 * Builds the common signed envelope for upstream API calls: key, version, project and engineering
 * codes, a timestamp and an MD5 signature. Timestamp and Signature are computed lazily on first
 * read and then cached, so the first read fixes both. That read can come from code, from UrlQuery
 * or from JSON serialization. The generic subclass adds a JSON body and signs its serialized form
 * instead of the fixed "{}" that the base class signs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using VelraTro.Model;
using Newtonsoft.Json;

namespace VelraTro.Security.Upstream.SZWB.Model
{
    public abstract class ApiRequest : IRequest, IEntity
    {
        [JsonProperty("api_key")]
        public virtual string ApiKey { get; set; }
        [JsonProperty("api_version")]
        public virtual string ApiVersion { get; set; } = "1.0";
        [JsonProperty("project_code")]
        public virtual string ProjectCode { get; set; }
        [JsonProperty("eng_code")]
        public virtual string EngineeringCode { get; set; }

        private string _timestamp = string.Empty;
        [JsonProperty("timestamp")]
        public virtual string Timestamp
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_timestamp))
                {
                    // Local time to the second; once set, every later read and the signature use
                    // this same value.
                    _timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                }
                return _timestamp;
            }
        }

        private string _signature = string.Empty;
        [JsonProperty("signature")]
        public virtual string Signature
        {
            get
            {
                // Computed once, so changing ApiKey, the codes or the version afterwards no longer
                // alters the returned signature.
                if (string.IsNullOrWhiteSpace(_signature))
                {
                    // Keys sort case-insensitively, giving the order api_key, api_version, body,
                    // eng_code, project_code, timestamp, and each key is followed directly by its
                    // value with no separators. With key "k", version "1.0", codes "e" and "p" and
                    // timestamp "T", the text is
                    // "api_keykapi_version1.0body{}eng_codeeproject_codeptimestampT"; a null value
                    // adds only its key.
                    IDictionary<string, string> param = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    param.Add("api_key", ApiKey);
                    param.Add("project_code", ProjectCode);
                    param.Add("eng_code", EngineeringCode);
                    param.Add("api_version", ApiVersion);
                    param.Add("timestamp", Timestamp);
                    param.Add("body", "{}");
                    string text = string.Join("", param.Select(item => $"{item.Key}{item.Value}"));
                    _signature = GetMD5Code(text);
                }
                return _signature;
            }
        }

        /// <summary>
        /// Emits the same fields in a fixed order, each URL-encoded, with signature last; reading
        /// Signature here also fixes the timestamp if it has not been read yet.
        /// </summary>
        public virtual string UrlQuery()
        {
            IList<string> list = new List<string>();
            list.Add($"api_key={HttpUtility.UrlEncode(ApiKey)}");
            list.Add($"project_code={HttpUtility.UrlEncode(ProjectCode)}");
            list.Add($"eng_code={HttpUtility.UrlEncode(EngineeringCode)}");
            list.Add($"api_version={HttpUtility.UrlEncode(ApiVersion)}");
            list.Add($"timestamp={HttpUtility.UrlEncode(Timestamp)}");
            list.Add($"signature={HttpUtility.UrlEncode(Signature)}");
            string query = string.Join("&", list);
            return query.HasVal() ? $"?{query}" : string.Empty;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of text and returns the digest as uppercase hex, 32 characters
        /// for MD5's 16 bytes.
        /// </summary>
        protected string GetMD5Code(string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            byte[] hash = null;
            using (MD5 md5Hash = MD5.Create())
            {
                hash = md5Hash.ComputeHash(data);
            }

            if (hash == null || hash.Length == 0)
            {
                throw new Exception("MD5 加密时异常");
            }

            return BytesToHex(hash);
        }

        private string BytesToHex(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                sb.Append(ByteToHex(bytes[i]));
            }

            return sb.ToString();
        }

        private static readonly string[] _hexDigits = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "A", "B", "C", "D", "E", "F" };
        /// <summary>
        /// Splits a byte into its two nibbles, so 171 gives 10 and 11 and hence "AB"; both values
        /// are always within 0..15, so the table lookup stays in range.
        /// </summary>
        private string ByteToHex(byte value)
        {
            int high = value / 16;
            int low = value % 16;
            return _hexDigits[high] + _hexDigits[low];
        }

    }

    /// <summary>
    /// Adds a typed body, and its own _signature field replaces the base cache; because the
    /// override never calls the base getter, the base signature is not used for these requests.
    /// </summary>
    public class ApiRequest<TBody> : ApiRequest
    {

        [JsonProperty("body")]
        public TBody Body { get; set; }

        private string _signature = string.Empty;
        [JsonProperty("signature")]
        public override string Signature
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_signature))
                {
                    // The body enters the signed text as its JSON serialization, or as "{}" when
                    // HasVal reports no body, so Body must be set before Signature is first read.
                    string body = Body.HasVal() ? JsonConvert.SerializeObject(Body) : "{}";
                    IDictionary<string, string> param = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    param.Add("api_key", ApiKey);
                    param.Add("project_code", ProjectCode);
                    param.Add("eng_code", EngineeringCode);
                    param.Add("api_version", ApiVersion);
                    param.Add("timestamp", Timestamp);
                    param.Add("body", body);
                    string text = string.Join("", param.Select(item => $"{item.Key}{item.Value}"));
                    _signature = GetMD5Code(text).ToUpper();
                }
                return _signature;
            }
        }
    }
}
