/*
 * Describes a piece of state by name, namespace and fully qualified name.
 */
namespace EvviNo.Hub.DeviceState
{
    public interface IStateInfo
    {
        string Name { get; }

        string Namespace { get; }

        string FullyQualifiedName { get; }
    }
}
