/*
 * Enumerates three numeric API response codes, each with an explicit value.
 */
namespace EvviNo.Hub.DeviceManagementResources.ResourceValidation.Entities
{
    public enum ApiCodeConstants
    {
        MultiStatusResponseCode = 207,
        ArpDisabledForDsmFlowCode = 5138,
        ApplicationNotFoundErrorCode = 5232
    }
}
