namespace Intel.Ccs.Client.Wrappers
{
    /// <summary>
    /// Hashes a string to its SHA-256 value in hexadecimal.
    /// </summary>
    internal interface ISha256Wrapper
    {
        string HashString(string value);
    }
}
