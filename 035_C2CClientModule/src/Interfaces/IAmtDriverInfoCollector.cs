using System.Collections.Generic;

namespace C2CClientModule.Interfaces
{
    /// <summary>
    /// A wrapper interface for amt drivers information
    /// </summary>
    internal interface IAmtDriverInfoCollector
    {
        /// <summary>
        /// Method that gathers all AMT related drivers information on the device
        /// </summary>
        /// <returns>A list of AmtDriverInfo objects</returns>
        List<AmtDriverInfo> GetAmtDrivers();

        /// <summary>
        /// Method for displaying AMT related driver information to the user and writing it in the module logs
        /// </summary>
        /// <param name="components">List of AmtDriverInfo objects</param>
        void DisplayComponentVersions(List<AmtDriverInfo> components);

        /// <summary>
        /// Method for displaying AMT related components information as a string
        /// </summary>
        /// <param name="components">Generic list of AmtDriverInfo objects</param>
        string GetAmtDriversStr(List<AmtDriverInfo> components);
    }
}
