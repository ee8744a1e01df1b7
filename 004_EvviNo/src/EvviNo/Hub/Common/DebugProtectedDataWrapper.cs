/*
 * Implements IProtectedDataWrapper by copying: Protect and Unprotect each return a new copy of the
 * given bytes, ignoring entropy and scope, and a null input yields null.
 */
namespace EvviNo.Hub.Common
{
    public class DebugProtectedDataWrapper : IProtectedDataWrapper
    {
        public bool ProtectedDataDisabled => true;

        public byte[] Protect(byte[] userData, byte[] optionalEntropy = null, bool isCurrentUserScope = true)
        {
            // for debugging only
            return (byte[])userData?.Clone();
        }

        public byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy = null, bool isCurrentUserScope = true)
        {
            // for debugging only
            return (byte[])encryptedData?.Clone();
        }
    }
}
