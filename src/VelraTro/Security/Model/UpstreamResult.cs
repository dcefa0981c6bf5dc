namespace VelraTro.Security.Model
{
    /// <summary>
    /// What an upstream platform answered to a push.
    /// </summary>
    public class UpstreamResult
    {
        public string Code { get; set; }

        public bool IsSuccessful { get; set; }

        public string Message { get; set; }
    }
}
