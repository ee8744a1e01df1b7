using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using EvviNo.Hub.Logging;

namespace EvviNo.Hub.UpdateManager
{
    public static class UpdateContextExtensions
    {
        public static void SetStateFailed(this UpdateContext o, UpdateError errorType = UpdateError.Unknown, string reason = null)
        {
            o.StateStatus = UpdateStatus.Failed;
            o.ErrorType = errorType;
            o.ErrorDescription = reason;
        }

        /// <summary>
        /// Starts the given state, or continues it when it is already the current state.
        /// </summary>
        /// <returns>True, if the update state needs to be initialized with all the right values, otherwise false</returns>
        public static bool StartOrContinue(this IUpdateContextProvider o, UpdateContext updateContext, UpdateState state)
        {
            if (updateContext.State != state)
            {
                o.Logger.LogInformation("Starting update state: {state}", state);
                updateContext.State = state;
                updateContext.StateStatus = UpdateStatus.Started;
                updateContext.UpdateAttempts = 1;
                o.Save(updateContext);

                return true;
            }

            o.Logger.LogInformation("Continuing update state: {state}, status: {status}, attempts: {attempts}",
                state,
                updateContext.StateStatus,
                updateContext.UpdateAttempts);
            return false;
        }

        /// <summary>
        /// Indicates if a given state can "start" or "continue" given the dependency state.
        /// The target state can continue when it is the current state and its status has not yet completed,
        /// and it can start when the dependency state is the current state and has completed.
        /// </summary>
        public static bool CanStartOrContinue(this UpdateContext updateContext, UpdateState targetState, UpdateState dependsOnState)
        {
            bool returnValue = (updateContext.State == dependsOnState && updateContext.StateStatus == UpdateStatus.Completed) ||
                    (updateContext.State == targetState && updateContext.StateStatus < UpdateStatus.Completed);

            if (returnValue)
            {
                Log.Logger.LogInformation("Allowing start or continue for state: {targetState}. curent state: {currentState}, curentStateStatus: {curentStateStatus}, dependsOnState: {dependsOnState}",
                    targetState,
                    updateContext.State,
                    updateContext.StateStatus,
                    dependsOnState);
            }

            return returnValue;
        }

        public static bool CanStartOrContinue(this UpdateContext updateContext, UpdateState targetState, IEnumerable<UpdateState> dependsOnStates)
        {
            if (updateContext.State == targetState)
            {
                return updateContext.StateStatus < UpdateStatus.Completed;
            }
            if (updateContext.StateStatus != UpdateStatus.Completed)
            {
                return false;
            }
            return dependsOnStates.Any(x => x == updateContext.State);
        }
    }
}
