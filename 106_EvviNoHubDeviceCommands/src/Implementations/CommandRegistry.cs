/*
 * Maps command identifier strings to handler factories; Resolve looks up the identifier and calls
 * its factory with the stored service provider each time.
 */
using EvviNo.Hub.DeviceCommands.Interfaces;

namespace EvviNo.Hub.DeviceCommands.Implementations
{
    /// <summary>
    /// Registry for command handlers.
    /// </summary>
    public class CommandRegistry : ICommandRegistry
    {
        private readonly IServiceProvider provider;
        private readonly Dictionary<string, Func<IServiceProvider, ICommandHandler>> map = new();

        public CommandRegistry(IServiceProvider provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// Throws for an identifier already mapped, including one repeated in the same call;
        /// identifiers handled before the duplicate stay registered. Lookups compare strings
        /// case-sensitively.
        /// </summary>
        public void Register(Func<IServiceProvider, ICommandHandler> factory, params string[] cmdIdentifiers)
        {
            foreach (var cmd in cmdIdentifiers)
            {
                if (map.ContainsKey(cmd))
                {
                    throw new InvalidOperationException($"Command Identifier already mapped: {cmd}");
                }

                map[cmd] = factory;
            }
        }

        public ICommandHandler Resolve(string cmdIdentifier)
        {
            if (!map.TryGetValue(cmdIdentifier, out var f))
            {
                throw new InvalidOperationException($"Command not registered: {cmdIdentifier}");
            }

            return f(provider);
        }
    }
}
