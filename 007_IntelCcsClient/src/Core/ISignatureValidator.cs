using Intel.Ccs.Client.Utils;

namespace Intel.Ccs.Client.Core
{
    /// <summary>
    /// Provides interface for assembly signature validation.
    /// </summary>
    internal interface ISignatureValidator
    {
        bool IsCertificateValid(AssemblyInfo assemblyInfo);
    }
}
