/*
 * Helpers that move an UpdateContext between update states: marking the current state failed,
 * entering or resuming a state and persisting it through an IUpdateContextProvider, and checking
 * whether a target state may run given the recorded state and status. Only StartOrContinue saves;
 * the other helpers change or read the context alone.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;

namespace EvviNo.Hub.UpdateManager
{
    public static class UpdateContextExtensions
    {
        /// <summary>
        /// Changes only the in-memory context, so Save must be called for the failure to persist. A
        /// null reason clears any earlier description.
        /// </summary>
        public static void SetStateFailed(this UpdateContext o, UpdateError errorType = UpdateError.Unknown, string reason = null)
        {
            o.StateStatus = UpdateStatus.Failed;
            o.ErrorType = errorType;
            o.ErrorDescription = reason;
        }

        /// <summary>
        /// A new state resets status to Started and attempts to 1, then saves at once and returns
        /// true; repeating the current state changes nothing and returns false.
        /// </summary>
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

            o.Logger.LogInformation("Continuing update state: {state}, status: {status}, attempts: {attempts}", state, updateContext.StateStatus, updateContext.UpdateAttempts);
            return false;
        }

        public static bool CanStartOrContinue(this UpdateContext updateContext, UpdateState targetState, UpdateState dependsOnState)
        {
            // Allowed when the prerequisite state has completed, or when the target state itself
            // is still before Completed by enum order.
            bool result = (updateContext.State == dependsOnState && updateContext.StateStatus == UpdateStatus.Completed) ||
                (updateContext.State == targetState && updateContext.StateStatus < UpdateStatus.Completed);

            if (result)
            {
                Log.Logger.LogInformation("Allowing start or continue for state: {targetState}. curent state: {currentState}, curentStateStatus: {curentStateStatus}, dependsOnState: {dependsOnState}", targetState, updateContext.State, updateContext.StateStatus, dependsOnState);
            }

            return result;
        }

        /// <summary>
        /// Unlike the single-prerequisite overload, any listed state may be the completed one, and
        /// nothing is logged. Example: State A with status Completed lets target B pass if the list
        /// holds A; with State B, it passes only while B's status is before Completed.
        /// </summary>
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
