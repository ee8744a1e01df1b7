/*
 * Packs one two-bit State per DeploymentState into a uint, with the numeric value of the
 * DeploymentState choosing the bit pair. Readers shift and mask with 3, and writers clear the pair
 * and OR in the new value.
 */
namespace EvviNo.Hub.SfdAgent.Deployment
{
    public static class StateExtensions
    {
        /// <summary>
        /// Any value other than True, not only False, inverts to True.
        /// </summary>
        public static State Invert(this State state) => state == State.True ? State.False : State.True;

        public static State GetState(this DeploymentState state, uint operationStateCode) =>
            GetStateValue(operationStateCode, state);

        public static bool IsState(this DeploymentState deploymentState, uint operationStateCode, State state) =>
            GetStateValue(operationStateCode, deploymentState) == state;

        /// <summary>
        /// Only True and False count as finished; any other two-bit value means the state isn't
        /// done.
        /// </summary>
        public static bool IsDone(this DeploymentState deploymentState, uint operationStateCode)
        {
            var state = deploymentState.GetState(operationStateCode);
            return state == State.True || state == State.False;
        }

        // 2-bits per state
        public static State GetStateValue(uint operationStateCode, DeploymentState state) =>
            (State) (operationStateCode >> (int) state * 2 & 3);

        /// <summary>
        /// Example: for a DeploymentState whose value is 2, bits 4 and 5 are cleared and the new
        /// State's number is shifted into them, while all other pairs stay unchanged.
        /// </summary>
        public static uint GetUpdatedValue(this DeploymentState deploymentState, uint operationStateCode, State value) =>
            (uint) ((operationStateCode & ~(3 << (int) deploymentState * 2)) | ((uint) value << (int) deploymentState * 2));

        public static void SetStateValue(ref uint operationStateCode, DeploymentState state, State value) =>
            operationStateCode = state.GetUpdatedValue(operationStateCode, value);
    }
}
