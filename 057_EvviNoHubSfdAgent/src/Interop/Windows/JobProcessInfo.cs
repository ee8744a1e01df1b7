/*
 * Immutable description of one process, holding its id, name and image path, with null text
 * replaced.
 */
using EvviNo.Hub.SfdAgent.Logging;

namespace EvviNo.Hub.SfdAgent.Interop.Windows
{
    public sealed class JobProcessInfo
    {
        public JobProcessInfo(uint processId, string processName, string imagePath)
        {
            ProcessId = processId;
            // A null name or path becomes "Unknown", so readers never see null.
            ProcessName = processName ?? "Unknown";
            ImagePath = imagePath ?? "Unknown";
        }

        public uint ProcessId { get; private set; }

        public string ProcessName { get; private set; }

        public string ImagePath { get; private set; }
    }
}
