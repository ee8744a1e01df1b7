namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// The argument of an evaluation's execution record: zero makes the condition evaluation run the requirement
    /// rules; otherwise the detection rules run (and a detection counts as one for an install).
    /// </summary>
    public enum EvaluationArgument : uint
    {
        EvaluateNative = 1,
    }
}
