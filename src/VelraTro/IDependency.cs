namespace VelraTro
{
    /// <summary>
    /// Marks a class that the host registers for dependency injection.
    /// </summary>
    public interface IDependency
    {
    }
}
