// Stand-in for the application deployment agent's COM interop types (Interop.LanvaRenMDM): the agent
// creates the COM class and casts it to this interface, calling no member; where the COM class is
// absent the creation fails and the agent sets the settings in the registry itself.
namespace Interop.LanvaRenMDM
{
    public interface ILanvaRenMDMApi
    {
    }
}
