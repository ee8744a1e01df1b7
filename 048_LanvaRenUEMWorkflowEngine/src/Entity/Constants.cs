/*
 * Groups string constants in nested static classes: keys for choice rules and state lookups, a
 * feature flag name, and override action names; as consts, their values are compiled into every
 * caller.
 */
namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public static class Constants
    {
        /// <summary>
        /// Eight of these values equal ChoiceRule property names exactly, the Comparision spelling
        /// included, while device_state and execution_context use a snake_case style.
        /// </summary>
        public static class ChoiceConstants
        {
            public const string ComparisionValue = "ComparisionValue";
            public const string ComparisionOperatorType = "ComparisionOperatorType";
            public const string And = "And";
            public const string Next = "Next";
            public const string Not = "Not";
            public const string Or = "Or";
            public const string Variable = "Variable";
            public const string DeviceStateKey = "device_state";
            public const string ExecutionContextKey = "execution_context";
            public const string EvaluateConditionEvenWithoutUserContext = "EvaluateConditionEvenWithoutUserContext";
        }

        public static class FeatureFlagConstants
        {
            public const string DesktopWorkflowRefactor = "DesktopWorkflowRefactorFeatueFlag";
        }

        public static class OverrideConstants
        {
            /// <summary>
            /// Install and Remove are upper case while Workflow is mixed case.
            /// </summary>
            public const string Install = "INSTALL";
            public const string Workflow = "Workflow";
            public const string Remove = "REMOVE";
        }
    }
}
