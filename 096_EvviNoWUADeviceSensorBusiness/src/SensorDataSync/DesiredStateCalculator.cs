/*
 * Works out which sensor IDs must be added and which removed by comparing the server's desired
 * sensor IDs with the ones the agent holds.
 */
namespace EvviNo.WUA.DeviceSensor.Business.SensorDataSync
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using EvviNo.WUA.DeviceSensor.Business.Interfaces;

    public class DesiredStateCalculator : IDesiredStateCalculator
    {
        /// <summary>
        /// Diff logic between the stored agent sensor defitions and the server desired state
        /// </summary>
        public DesiredState CalculateDesiredState(IEnumerable<Guid> serverDesiredState, IEnumerable<Guid> agentCurrentState)
        {
            // Both lists are deferred queries over the inputs, run only when enumerated. For
            // example, server {A,B} and agent {B,C} give NewSensors {A} and Obsoletes {C}. A
            // duplicate ID in one input stays duplicated in the result.
            var desiredState = new DesiredState()
            {
                NewSensors = serverDesiredState.Where(p => !agentCurrentState.Contains(p)),
                Obsoletes = agentCurrentState.Where(p => !serverDesiredState.Contains(p))
            };

            return desiredState;
        }
    }
}
