/*
 * Two checks on the collector DLL: its presence and its signing certificate.
 */
namespace Intel.Ccs.ClientCollector.Interfaces
{
    internal interface ISecurityValidator
    {
        bool DependencyLoaded();
        bool VerifySignature();
    }
}
