
namespace VELVEREN.Win32.Unified.Hmac
{
    public interface ICommandDecrypter
    {
        string GetDecryptedCommand(string encryptedCommand, string hmacKey);
    }
}
