/*
 * Tries to build a certificate from bytes and signals failure by returning false.
 */
namespace Intel.Ccs.ClientCollector.Interfaces
{
    internal interface ICertificateWrapperProvider
    {
        bool TryCreate(byte[] bytes, out ICertificateWrapper certificate);
    }
}
