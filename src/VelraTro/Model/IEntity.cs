namespace VelraTro.Model
{
    /// <summary>
    /// A plain data object.
    /// </summary>
    public interface IEntity
    {
    }
}
