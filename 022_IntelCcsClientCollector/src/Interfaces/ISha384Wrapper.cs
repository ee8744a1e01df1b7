/*
 * Hashes bytes and returns the digest as a string.
 */
namespace Intel.Ccs.ClientCollector.Interfaces
{
    internal interface ISha384Wrapper
    {
        string ComputeHash(byte[] bytes);
    }
}
