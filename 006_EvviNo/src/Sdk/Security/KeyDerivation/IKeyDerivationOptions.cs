namespace EvviNo.Sdk.Security.KeyDerivation
{
    /// <summary>
    ///     This interface represents a marker-style interface for the key derivation algorithm options.
    /// </summary>
    public interface IKeyDerivationOptions
    {
    }
}
