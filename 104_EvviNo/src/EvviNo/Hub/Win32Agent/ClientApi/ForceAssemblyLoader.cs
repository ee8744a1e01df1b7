/*
 * Declares an empty public class with no members, fields or behaviour.
 */
using Core.Provider;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.Hub.Win32Agent.ClientApi
{
    public class ForceAssemblyLoader
    {
    }
}
