using System;

namespace VelraTro.Security.Upstream
{
    /// <summary>
    /// Names the upstream platform that a service serves, so that a host can pick it by name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ProviderAttribute : Attribute
    {
        public ProviderAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
