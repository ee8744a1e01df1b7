/*
 * Registers handler factories, each under one or more identifiers through the params array, and
 * resolves a handler by a single identifier.
 */
using System;

namespace EvviNo.Hub.DeviceCommands.Interfaces
{
    public interface ICommandRegistry
    {
        void Register(Func<IServiceProvider, ICommandHandler> factory, params string[] cmdIdentifiers);

        ICommandHandler Resolve(string cmdIdentifier);
    }
}
