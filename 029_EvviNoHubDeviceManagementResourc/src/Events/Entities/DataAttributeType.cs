namespace EvviNo.Hub.DeviceManagementResources.Events.Entities
{
    /// <summary>
    /// Key of one piece of an event's data; sent as its name.
    /// </summary>
    public enum DataAttributeType
    {
        MESSAGE_TEXT,
        ERROR_CODE,
        DESCRIPTION,
        APPLICATION_UUID,
        APPLICATION_NAME,
        APPLICATION_BUNDLE,
        APPLICATION_VERSION,
        TARGETED_SYSTEM_UPDATE_UUID,
        TARGETED_SYSTEM_UPDATE_EXTERNAL_UUID,
        TARGETED_SYSTEM_UPDATE_DEPLOYMENT_VERSION_UUID,
        TARGETED_SYSTEM_UPDATE_REVISION_NUMBER
    }
}
