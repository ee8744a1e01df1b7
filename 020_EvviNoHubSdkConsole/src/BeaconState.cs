/*
 * Lists beacon lifecycle states. FirstTerminal is an alias that carries ConnectionFailed's value,
 * 3.
 */
namespace EvviNo.Hub.Sdk.Console
{
    internal enum BeaconState
    {
        Unknown,
        InProgress,
        Retrying,
        ConnectionFailed,
        Error,
        Success,

        Loading,
        LoadingFailed,
        PeriodicTaskScheduled,

        FirstTerminal = ConnectionFailed
    }
}
