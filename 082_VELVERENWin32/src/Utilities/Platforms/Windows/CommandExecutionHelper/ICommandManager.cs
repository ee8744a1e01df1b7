/*
 * Turns an encrypted string plus its key into command XML text.
 */
namespace VELVEREN.Win32.Utilities.Platforms.Windows.CommandExecutionHelper
{
    public interface ICommandManager
    {
        string GetCommandXml(string encryptedString, string encryptionKey);
    }
}
