namespace VELVEREN.Win32.Utilities.Cellular
{
    using MbnApi;

    /// <summary>
    /// Interface for managing Cellular Device.
    /// </summary>
    public interface IManageMbn
    {
        /// <summary>
        /// Gets the International Mobile Equipment Identity (IMEI) Number
        /// </summary>
        string GetImei();

        /// <summary>
        /// Enumerates Interfaces with Mobile Broadband Device .
        /// </summary>        
        /// <returns>IMbnInterface list which has mobile broadband device associated with it. </returns>
        IMbnInterface[] GetMbnInterfaces();
    }
}
