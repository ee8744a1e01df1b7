/*
 * Extends the interrogator sample contract with a method that returns a status value.
 */
using VELVEREN.Win32.Agent.Entity;

namespace VELVEREN.Win32.AgentHandler.Interrogator
{
    public interface IDellDdpeSample:  IInterrogatorSample
    {
        DellDdpeStatus IsDdpeEnabled();
    }
}
