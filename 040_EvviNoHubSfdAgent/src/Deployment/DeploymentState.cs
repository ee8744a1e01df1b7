namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Stages of one deployment, in the order the stage names suggest; each matches a block of
    /// OperationStatus values.
    /// </summary>
    public enum DeploymentState
    {
        FirstDetection,
        CheckReferenceCount,
        RequirementsEvaluation,
        Dependencies,
        SanitizeCache,
        CacheConsistency,
        DownloadContent,
        TransformCache,
        ExecDeployment,
        FinalDetection,
        InvalidDependencyState,
        DependencyEvalDetection,
        DependencyEvalDeployment,
        Rollback, // 13: deployment's rollback stage (DeployExecItem, AppPlan)
        OtherGroupInstallation, // 14: dependency installed by another group (AppPlan)
    }

    /// <summary>
    /// Stored as a byte; the notes give each value's boolean reading, where only Started maps to
    /// false.
    /// </summary>
    public enum DeploymentStateValue : byte
    {
        Started, // false
        Failed, // true
        Succeeded, // true
    }
}
