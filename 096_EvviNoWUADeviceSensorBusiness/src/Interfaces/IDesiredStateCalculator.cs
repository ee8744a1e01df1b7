using EvviNo.WUA.DeviceSensor.Business.SensorDataSync;

namespace EvviNo.WUA.DeviceSensor.Business.Interfaces
{
    /// <summary>
    /// Defines a method for calculating the desired state of a system based on the current state provided.
    /// </summary>
    public interface IDesiredStateCalculator
    {
        /// <summary>
        /// Calculates the desired state by comparing the server's sensor ids with the agent's current state.
        /// </summary>
        /// <param name="serverDesiredState">Sensor ids the server expects on the device.</param>
        /// <param name="agentCurrentState">Sensor ids currently known to the agent.</param>
        /// <returns>A <see cref="DesiredState"/> representing the calculated desired state.</returns>
        DesiredState CalculateDesiredState(IEnumerable<Guid> serverDesiredState, IEnumerable<Guid> agentCurrentState);
    }
}
