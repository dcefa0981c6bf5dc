namespace VelraTro.Model
{
    /// <summary>
    /// A reply from another system.
    /// </summary>
    public interface IResponse
    {
    }
}
