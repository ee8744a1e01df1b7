using System;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Defines bit-fields for plugin objects.
    /// </summary>
    [Flags]
    public enum PluginFlags
    {
        None = 0,

        // main architecture of plugin
        ArchitectureWoW64 = 0x00000001,

        // plugin can update or messages can be patch messages
        Patch = 0x00000002
    }
}
