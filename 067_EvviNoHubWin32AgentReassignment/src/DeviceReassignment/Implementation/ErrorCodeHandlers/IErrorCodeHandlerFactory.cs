using EvviNo.Hub.Win32Agent.Common.Error;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.ErrorCodeHandlers
{
    /// <summary>
    /// Factory interface to get instance of respective Error Code handler.
    /// </summary>
    public interface IErrorCodeHandlerFactory
    {
        /// <summary>
        /// Gets the required Error Code handler.
        /// </summary>
        /// <param name="errorCode">The error code.</param>
        /// <returns>The handler for the error code.</returns>
        IDeviceReassignmentErrorCodeHandler GetHandler(UemApiErrorCodes? errorCode);
    }
}
