/*
 * Reads and writes typed keyed values for a package family name, and initializes UI settings.
 */
namespace VELVEREN.Win32.Utilities.Hub
{
    public interface IUwpUtils
    {
        T GetContainerValue<T>(string packageFamilyName, string key);

        bool SetContainerValue<T>(string packageFamilyName, string key, T value);

        void InitializeUiSettings();
    }
}
