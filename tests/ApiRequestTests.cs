/*
 * Pins down how the upstream envelope signs and encodes itself. The signature is the uppercase hex
 * MD5 of keys sorted by name, each joined to its value, and it stays fixed once read. The query
 * string carries six URL-encoded pairs. PlainRequest fixes the timestamp so that the expected
 * strings can be built in full.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using VelraTro.Security.Upstream.SZWB.Model;
using Xunit;

namespace VelraTro.Tests
{
    public class ApiRequestTests
    {
        /// <summary>
        /// The base envelope with a timestamp that the test sets.
        /// </summary>
        private class PlainRequest : ApiRequest
        {
            public string FixedTimestamp { get; set; }

            /// <summary>
            /// Timestamp is overridable on the base, so the signature input becomes fully known.
            /// </summary>
            public override string Timestamp => FixedTimestamp;
        }

        private static string Md5(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }

        [Fact]
        public void Signature_IsUppercaseMd5OfSortedKeysAndValues_AndStaysFixed()
        {
            ApiRequest<int[]> request = new ApiRequest<int[]> { ApiKey = "key", ProjectCode = "P200", EngineeringCode = "E100", Body = new[] { 1, 2 } };
            string timestamp = request.Timestamp;

            // The keys are in sorted order: api_key, api_version, body, eng_code, project_code,
            // timestamp. Each is followed by its value, and the body is compact JSON, here
            // "[1,2]".
            string expected = Md5($"api_keykeyapi_version1.0body[1,2]eng_codeE100project_codeP200timestamp{timestamp}");
            Assert.Equal(expected, request.Signature);

            // Changing the inputs after Signature and Timestamp were first read leaves both
            // unchanged, so they are fixed at first use.
            request.ApiKey = "other";
            request.Body = new[] { 3 };
            Assert.Equal(expected, request.Signature);
            Assert.Equal(timestamp, request.Timestamp);
        }

        [Fact]
        public void Signature_OfGenericWithoutBody_EqualsBase()
        {
            ApiRequest<object> generic = new ApiRequest<object> { ApiKey = "key", ProjectCode = "P200", EngineeringCode = "E100" };
            PlainRequest plain = new PlainRequest { ApiKey = "key", ProjectCode = "P200", EngineeringCode = "E100", FixedTimestamp = generic.Timestamp };

            Assert.Equal(plain.Signature, generic.Signature);
            // With no body, the text to sign puts "{}" in its place, and a generic request whose
            // Body is null signs the same.
            Assert.Equal(Md5($"api_keykeyapi_version1.0body{{}}eng_codeE100project_codeP200timestamp{generic.Timestamp}"), plain.Signature);
        }

        [Fact]
        public void UrlQuery_HoldsSixEncodedPairs()
        {
            PlainRequest request = new PlainRequest { ApiKey = "a b&c", ProjectCode = "P200", EngineeringCode = "E100", FixedTimestamp = "2026-12-13 10:00:00" };

            string query = request.UrlQuery();

            // A space becomes '+', '&' becomes %26 and ':' becomes lowercase %3a. The pairs follow
            // api_key, project_code, eng_code, api_version, timestamp, signature, which is not the
            // signing order.
            Assert.Equal($"?api_key=a+b%26c&project_code=P200&eng_code=E100&api_version=1.0&timestamp=2026-12-13+10%3a00%3a00&signature={request.Signature}", query);
        }
    }
}
