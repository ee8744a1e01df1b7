/*
 * Contract that yields an IClientSettingsHandler for a given location string.
 */
namespace EvviNo.WUA.DorriVel.HubInitialization.CommunicationSetting;

public interface ISettingsHandlerFactory
{
    IClientSettingsHandler GetSettingsHandler(string location);
}
