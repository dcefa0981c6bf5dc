namespace VelraTro.Model
{
    /// <summary>
    /// A request sent to or received from another system.
    /// </summary>
    public interface IRequest
    {
    }
}
