/*
 * Extends the interrogator sample contract with a settable sample type and two boolean status
 * checks.
 */
using VELVEREN.Win32.Agent.Entity;

namespace VELVEREN.Win32.AgentHandler.Interrogator
{
    public interface IDiskEncryptionSample : IInterrogatorSample
    {
        SampleType SampleType { get; set; }
        bool CheckFoBitLockerEncryption();
        bool SystemSecurityStatus();
    }
}
