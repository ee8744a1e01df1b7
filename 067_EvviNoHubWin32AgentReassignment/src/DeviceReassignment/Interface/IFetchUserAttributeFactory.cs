using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface
{
    public interface IFetchUserAttributeFactory
    {
        /// <summary>
        /// Gets an instance of the fetch user attribute instance
        /// </summary>
        /// <param name="userAttribute">The user attribute key used to fetch.</param>
        /// <returns>An instance implementing IFetchUserAttribute</returns>
        IFetchUserAttribute GetInstance(UserAttribute userAttribute);
    }
}
