using System;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Client
{
    /// <summary>
    /// Turns the response of the named operation into the exception to throw, or null to return the response.
    /// </summary>
    public delegate Exception ExceptionFactory(string methodName, IApiResponse response);
}
