namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Deployment action indicating evaluation of Requirements or Detection conditions, or Dependency.
    /// </summary>
    public static class ConditionEvalArguments
    {
        /// <summary>
        /// Evaluation indicates Requirements.
        /// </summary>
        public const uint Requirements = 0;

        /// <summary>
        /// Evaluation indicates Detection.
        /// </summary>
        public const uint Detection = 1;

        /// <summary>
        /// Evaluation indicates Dependency.
        /// </summary>
        public const uint Dependency = 2;
    }
}
