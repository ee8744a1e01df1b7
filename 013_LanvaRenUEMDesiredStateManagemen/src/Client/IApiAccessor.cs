namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Client
{
    /// <summary>
    /// Marks the API classes (each holds a Configuration, its clients and an ExceptionFactory).
    /// </summary>
    public interface IApiAccessor
    {
    }
}
