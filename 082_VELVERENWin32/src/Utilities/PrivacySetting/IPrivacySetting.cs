namespace VELVEREN.Win32.Utilities.PrivacySetting
{
    using System.Threading.Tasks;
    using VELVEREN.Win32.Agent.Entity;

    public interface IPrivacySetting
    {
        /// <summary>
        /// To Get the status of privacy setting and based in it sample would be sent
        /// </summary>
        /// <param name="key">Key of privacy setting</param>
        /// <returns>A bool value indicating whether the setting is enabled or not</returns>
        Task<bool> IsSettingEnabledAsync(string key);
        
        /// <summary>
        /// To Get the status of privacy setting and based in it sample would be sent
        /// </summary>
        /// <param name="sampleType">Key of privacy setting</param>
        /// <returns>A bool value indicating whether the setting is enabled or not</returns>
        Task<bool> IsSettingEnabledAsync(SampleType sampleType);
    }
}
