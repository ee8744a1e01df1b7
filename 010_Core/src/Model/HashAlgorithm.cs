namespace Core.Model
{
    /// <summary>
    /// None is the default at 0.
    /// </summary>
    public enum HashAlgorithm
    {
        None,
        SHA1,
        SHA256,
        MD5,
        // Names the callers use for the members above.
        Sha1 = SHA1,
        Sha256 = SHA256,
    }
}
