namespace Intel.Ccs.Client.Wrappers
{
    /// <summary>
    /// Hashes bytes to their SHA-384 value in Base64.
    /// </summary>
    internal interface ISha384Wrapper
    {
        string ComputeHash(byte[] bytes);
    }
}
