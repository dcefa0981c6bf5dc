namespace VelraTro.Security.Model
{
    /// <summary>
    /// The status of a parking lot.
    /// </summary>
    public class PushParkStatusRequest
    {
    }
}
