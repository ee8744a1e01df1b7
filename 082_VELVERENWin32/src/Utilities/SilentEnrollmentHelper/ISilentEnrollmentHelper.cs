using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.SilentEnrollmentHelper
{
    public interface ISilentEnrollmentHelper
    {
        /// <summary>
        /// Processes the command line arguments for silent enrollment
        /// </summary>
        /// <param name="commandLineArgument">Service arguments</param>
        /// <returns>List of kv pair with options</returns>
        List<KeyValuePair<string, string>> ProcessCommandLineArguments(string[] commandLineArgument);

        /// <summary>
        /// Method to process and save silent enrollment flags 
        /// </summary>
        Task SaveArgumentToDatabaseAsync(List<KeyValuePair<string, string>> arguments);

        /// <summary>
        /// Method to get the complete ds url 
        /// </summary>
        string GetCompleteDsUrl(string absoluteDsUrl);

        /// <summary>
        /// Method to delete silent enrollment silent enrollment keys
        /// </summary>
        Task<bool> DeleteSilentEnrollmentSettingsAsync();

        List<string> GetSilentEnrollmentSettingKeys();
    }
}
