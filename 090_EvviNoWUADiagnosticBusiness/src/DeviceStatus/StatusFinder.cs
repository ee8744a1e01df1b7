using System.Collections.Generic;
using System.Linq;
using EvviNo.WUA.Diagnostic.Business.DeviceStatus.State;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Response;

namespace EvviNo.WUA.Diagnostic.Business.DeviceStatus
{
    /// <summary>
    /// The device status: the status of every registered state, in registration order.
    /// </summary>
    public class StatusFinder : IStatusFinder
    {
        private readonly IEnumerable<IState> states;

        public StatusFinder(IEnumerable<IState> states)
        {
            this.states = states;
        }

        public List<Status> GetDeviceStatus()
        {
            return this.states.Select(state => state.Get()).ToList();
        }
    }
}
