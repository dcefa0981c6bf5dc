namespace VelraTro.Security.Upstream
{
    /// <summary>
    /// Marks a service that pushes data to an upstream platform.
    /// </summary>
    public interface IUpstreamService
    {
    }
}
