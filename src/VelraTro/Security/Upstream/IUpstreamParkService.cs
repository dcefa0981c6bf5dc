using System.Threading.Tasks;
using VelraTro.Security.Model;

namespace VelraTro.Security.Upstream
{
    /// <summary>
    /// Pushes parking-lot devices, vehicle passages and status to an upstream platform. Each
    /// implementation names its platform with <see cref="ProviderAttribute"/>.
    /// </summary>
    public interface IUpstreamParkService
    {
        Task<bool> BindDeviceAsync(BindDeviceRequest request, AuthInfo auth);

        Task<UpstreamResult> PushVehicleAsync(PushVehicleItemRequest request, AuthInfo auth);

        Task<bool> UpdateStatusAsync(PushParkStatusRequest request, AuthInfo auth);
    }
}
