/*
 * Three PascalCase attribute key strings for device details. Each value is identical to its member
 * name.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;

public static class DeviceDetailAttributeKeys
{
    public const string IsDataEncrypted = "IsDataEncrypted";
    public const string IsViewSecurityKeyEnabled = "IsViewSecurityKeyEnabled";
    public const string DataEncryptionLabel = "DataEncryptionLabel";
}
