namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Defines a query interface for client service availability.
    /// </summary>
    public interface IServiceProvider
    {
        /// <summary>
        /// Retrieves a client service for a given interface name.
        /// </summary>
        /// <typeparam name="T">Interface type of the requested service.</typeparam>
        /// <param name="service">Returns the service if the function returns <c>true</c>; otherwise <c>null</c>.</param>
        /// <returns>Returns <c>true</c> if the service is available; otherwise <c>false</c>.</returns>
        bool GetService<T>(out T service) where T : class;
    }
}
