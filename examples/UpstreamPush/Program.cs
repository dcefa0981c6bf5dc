// Does the host's part: joins the services, picks the "SZWB" provider and runs one call.
// Usage: push|bind|status FILE, where FILE holds "auth" and "request" as JSON.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelraTro;
using VelraTro.Security.Model;
using VelraTro.Security.Upstream;

// Exits with 2 before any service is built when fewer than two arguments are given or the mode is
// not one of the three. Arguments past the second are not checked here but still reach
// CreateBuilder.
if (args.Length < 2 || !new[] { "push", "bind", "status" }.Contains(args[0]))
{
    Console.Error.WriteLine("usage: push|bind|status FILE");
    return 2;
}

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.Services.AddUpstreamServices();
using WebApplication app = builder.Build();
// Takes the first registered park service whose Provider attribute names "SZWB". A service without
// the attribute gives null and is skipped, and First throws when none matches.
IUpstreamParkService service = app.Services.GetServices<IUpstreamParkService>()
    .First(item => item.GetType().GetCustomAttribute<ProviderAttribute>()?.Name == "SZWB");

JObject file = JObject.Parse(File.ReadAllText(args[1]));
AuthInfo auth = file["auth"].ToObject<AuthInfo>();
JToken request = file["request"];
try
{
    // The default arm can only be "status" after the check at the top. The UpdateStatusAsync and
    // BindDeviceAsync bools and the UpdateStatusAsync... the push UpstreamResult are boxed into
    // result alike and printed as indented JSON.
    object result = args[0] switch
    {
        "push" => await service.PushVehicleAsync(request.ToObject<PushVehicleItemRequest>(), auth),
        "bind" => await service.BindDeviceAsync(request.ToObject<BindDeviceRequest>(), auth),
        _ => await service.UpdateStatusAsync(request.ToObject<PushParkStatusRequest>(), auth)
    };
    Console.WriteLine(JsonConvert.SerializeObject(result, Formatting.Indented));
    return 0;
}
catch (FailException e)
{
    // Only FailException becomes exit code 1 with its message; any other exception propagates.
    Console.WriteLine(e.Message);
    return 1;
}
