/*
 * Declares one synchronous, parameterless operation, SetupAgentDatabase.
 */
namespace EvviNo.WUA.DorriVel.HubInitialization
{
    public interface IDatabaseInitializationHandler
    {
        void SetupAgentDatabase();
    }
}
