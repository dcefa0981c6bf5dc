// Stand-in for the city works bureau's open platform. It serves the two calls that ParkService
// makes: it keeps uploaded photos in memory and checks the signed vehicle records against them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SzwbPlatform
{
    /// <summary>
    /// The stand-in platform's web application.
    /// </summary>
    public static class Platform
    {
        private static readonly byte[] _jpeg = { 0xFF, 0xD8, 0xFF };
        private static readonly byte[] _png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        /// <summary>
        /// Builds the platform with its two calls; the caller starts it.
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            WebApplication app = WebApplication.CreateBuilder(args).Build();
            ConcurrentDictionary<string, byte[]> images = new ConcurrentDictionary<string, byte[]>();

            app.MapPost("/uploadfile-openpai/uploadImage", async (HttpRequest request) =>
            {
                IFormFile file = (await request.ReadFormAsync()).Files["file"];
                if (file == null || file.Length == 0)
                {
                    return Reply(false, "1001", "the file is empty");
                }

                using MemoryStream stream = new MemoryStream();
                await file.CopyToAsync(stream);
                byte[] data = stream.ToArray();
                if (!data.AsSpan().StartsWith(_jpeg) && !data.AsSpan().StartsWith(_png))
                {
                    return Reply(false, "1002", "the file is not a JPEG or PNG image");
                }

                string reference = Guid.NewGuid().ToString("N");
                images[reference] = data;
                return Reply(true, "0", "uploaded", reference);
            });

            app.MapPost("/openapi/vehicle/uploadData", async (HttpRequest request) =>
            {
                JObject envelope;
                using (JsonTextReader reader = new JsonTextReader(new StreamReader(request.Body)) { DateParseHandling = DateParseHandling.None })
                {
                    envelope = await JObject.LoadAsync(reader);
                }

                if (Sign(envelope) != (string)envelope["signature"])
                {
                    return Reply(false, "2001", "the signature does not match");
                }

                JArray records = envelope["body"] as JArray;
                if (records == null || records.Count == 0)
                {
                    return Reply(false, "2002", "the body holds no vehicle record");
                }
                if (records.Any(record => string.IsNullOrWhiteSpace((string)record["plate_number"])))
                {
                    return Reply(false, "2003", "a record has no plate number");
                }
                if (records.SelectMany(record => record["images"]?.Children() ?? Enumerable.Empty<JToken>())
                    .Any(image => !images.ContainsKey((string)image["img_data"] ?? string.Empty)))
                {
                    return Reply(false, "2004", "a record names an image that was not uploaded");
                }

                foreach (JToken record in records)
                {
                    Console.WriteLine($"accepted: {record.ToString(Formatting.None)}");
                }
                return Reply(true, "0", "accepted");
            });

            return app;
        }

        /// <summary>
        /// Uppercase hex MD5 of the keys sorted ignoring case, each joined to its value; the body
        /// is its compact JSON, or "{}" when there is none.
        /// </summary>
        private static string Sign(JObject envelope)
        {
            JToken body = envelope["body"];
            SortedDictionary<string, string> param = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                ["body"] = body == null || body.Type == JTokenType.Null ? "{}" : body.ToString(Formatting.None)
            };
            foreach (string key in new[] { "api_key", "api_version", "eng_code", "project_code", "timestamp" })
            {
                param[key] = (string)envelope[key];
            }
            string text = string.Join("", param.Select(item => $"{item.Key}{item.Value}"));
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }

        private static IResult Reply(bool result, string code, string message, string resultData = null)
        {
            JObject reply = new JObject
            {
                ["result"] = result ? "true" : "false",
                ["code"] = code,
                ["message"] = message,
                ["resultData"] = resultData
            };
            return Results.Content(reply.ToString(Formatting.None), "application/json");
        }
    }
}
