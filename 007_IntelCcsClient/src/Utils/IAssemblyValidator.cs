namespace Intel.Ccs.Client.Utils
{
    /// <summary>
    /// Provides interface for assembly validation.
    /// </summary>
    internal interface IAssemblyValidator
    {
        bool IsValid(AssemblyInfo assemblyInfo);
    }
}
