using Intel.Ccs.Client.Abstractions;

namespace Intel.Ccs.Client.Clients
{
    /// <summary>
    /// A factory for module control clients.
    /// </summary>
    internal interface IModuleControlClientFactory
    {
        IModuleControlClient Create(IService service);
    }
}
