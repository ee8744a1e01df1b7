namespace EvviNo.Hub.HubApi.Common
{
    /// <summary>
    /// Encrypts and decrypts data with the Windows data protection API.
    /// </summary>
    public interface IProtectedDataWrapper
    {
        byte[] Protect(byte[] userData, byte[] optionalEntropy = null, bool isCurrentUserScope = true);

        byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy = null, bool isCurrentUserScope = true);
    }
}
