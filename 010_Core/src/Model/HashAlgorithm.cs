namespace Core.Model
{
    /// <summary>
    /// None is the default at 0.
    /// </summary>
    public enum HashAlgorithm
    {
        None,
        SHA1,
        SHA256
    }
}
