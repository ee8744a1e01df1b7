/*
 * Supplies placeholder values to the base holder so modules can be listed outside an execution.
 */
namespace Intel.Ccs.Client
{
    using Intel.Ccs.Client.Clients;
    using Intel.Ccs.Client.Settings;

    internal class NullDependencyHolder : DependencyHolder
    {
        public NullDependencyHolder()
            : base(new NullModuleControlClient(), new ClientSettingsDto(), new ProvisioningParameters())
        {
        }
    }
}
