/*
 * Services command payload: a list of service names, starting empty rather than null, and one
 * ServiceActions value.
 */
using System.Collections.Generic;
using EvviNo.Hub.Common.Enums.DeviceCommands;

namespace EvviNo.Hub.DeviceCommands.Commands
{
    public class ServicesCommand : Command
    {
        public List<string> ServiceNames { get; set; } = new List<string>();
        public ServiceActions Action { get; set; }
    }
}
