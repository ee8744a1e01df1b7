namespace C2CClientModule.Interfaces
{
    internal interface ICertificateWrapperProvider
    {
        /// <summary>
        /// Returns false when no certificate can be read from the bytes.
        /// </summary>
        bool TryCreate(byte[] bytes, out ICertificateWrapper certificate);
    }
}
