/*
 * Loads a user's registry hive from a SID and unloads a hive by name.
 */
namespace VELVEREN.Win32.Utilities.RegistryManager
{
    public interface IUserRegistryLoader
    {
        string LoadUserReg(string userSid);
        void Unload(string regName);
    }
}
