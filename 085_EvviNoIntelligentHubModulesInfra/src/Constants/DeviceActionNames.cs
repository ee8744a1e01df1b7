/*
 * Readable device action names in title case with spaces. Exact matching must include the spaces
 * and capitals as written, for example Lock Device.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;

public static class DeviceActionNames
{
    public const string ClearDevicePasscode = "Clear Device Passcode";
    public const string ChangeDevicePasscode = "Change Device Passcode";
    public const string FindDevice = "Find Device";
    public const string LockDevice = "Lock Device";
    public const string DeleteDevice = "Delete Device";
    public const string EnterpriseWipe = "Enterprise Wipe";
}
