namespace C2CClientModule.Interfaces
{
    /// <summary>
    /// An Interface to Initialize tooling to compute the hash of a given bytestream
    /// </summary>
    internal interface ISha384Wrapper
    {
        /// <summary>
        /// Computes the sha384 hash of a bytestream
        /// </summary>
        /// <param name="bytes">Computes the Hash of the given bytestream parameter</param>
        /// <returns>The Hashed value of the given Bytestream</returns>
        string ComputeHash(byte[] bytes);
    }
}
