using Intel.Ccs.Client.Wrappers;

namespace Intel.Ccs.Client.Core
{
    /// <summary>
    /// Provides certificates read from raw assembly bytes.
    /// </summary>
    internal interface ICertificateWrapperProvider
    {
        bool TryCreate(byte[] bytes, out ICertificateWrapper certificate);
    }
}
