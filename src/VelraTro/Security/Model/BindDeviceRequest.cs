namespace VelraTro.Security.Model
{
    /// <summary>
    /// Binds a device to an upstream platform.
    /// </summary>
    public class BindDeviceRequest
    {
    }
}
