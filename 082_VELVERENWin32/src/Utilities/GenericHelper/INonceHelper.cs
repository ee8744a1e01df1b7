/*
 * Issues nonces with a timeout that defaults to 60000, verifies them, and resets.
 */
namespace VELVEREN.Win32.Utilities.GenericHelper
{
    public interface INonceHelper
    {
        void Reset();
        string GenerateNonce(int timeout = 60000);
        bool VerifyNonce(string nonce);
    }
}
