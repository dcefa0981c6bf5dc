namespace VelraTro.Security.Model
{
    /// <summary>
    /// Common part of what a device pushes.
    /// </summary>
    public class BasePushDeviceRequest
    {
        /// <summary>
        /// The device's gate or channel.
        /// </summary>
        public string Channel { get; set; }
    }
}
