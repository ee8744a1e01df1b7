namespace Intel.Ccs.Client
{
    /// <summary>
    /// The type of an execution result.
    /// </summary>
    public enum ExecutionResultType
    {
        Success = 0,
        PartialSuccess = 1,
        InvalidCredentials = 2,
        NotProvisioned = 3,
        UnknownError = 4,
        Failure = 5,
    }
}
