/*
 * Exposes an assembly's name, types and GuidAttribute, and creates instances of its types from
 * constructor arguments.
 */
using System;
using System.Runtime.InteropServices;

namespace Intel.Ccs.Client.Wrappers
{
    internal interface IAssemblyWrapper
    {
        string Name { get; }

        Type[] Types { get; }

        GuidAttribute Guid { get; }

        object CreateInstance(Type type, object[] args);
    }
}
