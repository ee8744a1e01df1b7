/*
 * Decides whether an assembly's signing certificate is on the allow-list.
 */
using Intel.Ccs.ClientCollector.Utils;

namespace Intel.Ccs.ClientCollector.Interfaces
{
    internal interface ISignatureValidator
    {
        bool IsCertificateValid(AssemblyInfo assemblyInfo);
    }
}
