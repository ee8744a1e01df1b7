/*
 * Extends the interrogator sample contract with a BIOS data object that can be read and replaced.
 */
namespace VELVEREN.Win32.AgentHandler.Interrogator.Bios
{
    public interface IBiosSample : IInterrogatorSample
    {
        IBiosData BiosData
        {
            get;
            set;
        }
    }
}
