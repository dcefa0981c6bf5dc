namespace VelraTro.Security.Model
{
    /// <summary>
    /// Credentials and address of an upstream platform for one organisation.
    /// </summary>
    public class AuthInfo
    {
        public string AppKey { get; set; }

        /// <summary>
        /// Base address of the platform, e.g. "http://127.0.0.1:5080".
        /// </summary>
        public string EndPoint { get; set; }

        /// <summary>
        /// The organisation's id on the platform's side.
        /// </summary>
        public string OrgOutId { get; set; }
    }
}
