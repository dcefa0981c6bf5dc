using System;

namespace VelraTro
{
    /// <summary>
    /// A failure whose message is meant for the caller, such as a refusal from another system.
    /// </summary>
    public class FailException : Exception
    {
        public FailException(string message) : base(message)
        {
        }
    }
}
