/*
 * Contract for sending a profile list sample asynchronously, returning a boolean result.
 */
using System.Threading.Tasks;

namespace EvviNo.WUA.DorriVel.Profiles.SampleReporter;

public interface IProfileListSampleReporter
{
    Task<bool> SendProfileListSampleAsync();
}
