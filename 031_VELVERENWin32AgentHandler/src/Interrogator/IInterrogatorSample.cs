/*
 * Common contract for interrogator samples: an untyped sample object and an async method that
 * produces the sample message.
 */
using VELVEREN.Win32.Agent.Entity.Sample;
using System.Threading.Tasks;

namespace VELVEREN.Win32.AgentHandler.Interrogator
{
    public interface IInterrogatorSample
    {
        object SampleObject { get; set; }
        Task<SampleMessageEntity> PrepareSamplesAsync();
    }
}
