namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Interface for device id service which contains the required methods and properties
    /// </summary>
    public interface IDeviceUidService
    {
        /// <summary>
        /// This method is used to generate the device UUID based on the awDeviceFamily sent by sfd bootstrap api.
        /// </summary>
        /// <param name="awDeviceFamily"></param>
        /// <returns></returns>
        string GenerateDeviceUId(string awDeviceFamily);
    }
}
