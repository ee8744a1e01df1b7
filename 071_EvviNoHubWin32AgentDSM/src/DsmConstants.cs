/*
 * Holds one shared double constant, a default reprocessing interval, for agent code.
 */
namespace EvviNo.Hub.Win32Agent.DSM
{
    public static class DsmConstants
    {
        public const double DefaultReprocessActionTimeInterval = 14400;
    }
}
