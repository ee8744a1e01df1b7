using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DeviceNs = LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;
using EntityNs = LanvaRen.UEM.SchemaRegistry.V1.EntityNs;

#nullable enable

namespace LanvaRen.UEM.SchemaRegistry;

[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
public static class ComputedValue
{
    internal static byte[] Sha256Bytes(params object[] values)
    {
        return GetHashBytes(HashAlgorithmName.SHA256, values);
    }

    internal static Guid Md5Guid(params object[] values)
    {
        return new Guid(GetHashBytes(HashAlgorithmName.MD5, values));
    }

    internal static DateTimeOffset UtcNow()
    {
        return DateTimeOffset.UtcNow;
    }

    internal static string JoinWithSpace(params object[] values)
    {
        var nonEmptyValues = values
            .Select(Convert.ToString)
            .Where(s => !string.IsNullOrWhiteSpace(s));

        return string.Join(" ", nonEmptyValues);
    }

    internal static DeviceNs.ApplicationInferredType GetInferredApplicationType(params object[] values)
    {
        if (!TryValidateAndExtractApplicationTypeParameters(values, out EntityNs.SupportedApplicationType appType,
            out bool isSystemApp, out bool isInstalledViaProvisioningProduct))
        {
            // If validation fails, return UNKNOWN as a safe fallback
            return DeviceNs.ApplicationInferredType.UNKNOWN;
        }

        return ComputeInferredApplicationType(appType, isSystemApp, isInstalledViaProvisioningProduct);
    }

    /// <summary>
    /// Validates parameters and extracts typed values for application type computation.
    /// </summary>
    /// <param name="values">Parameter array to validate.</param>
    /// <param name="appType">Output parameter for the application type.</param>
    /// <param name="isSystemApp">Output parameter for the system app flag.</param>
    /// <param name="isInstalledViaProvisioningProduct">Output parameter for the provisioning product flag.</param>
    /// <returns>True if validation succeeds; false otherwise.</returns>
    private static bool TryValidateAndExtractApplicationTypeParameters(
        object[] values,
        out EntityNs.SupportedApplicationType appType,
        out bool isSystemApp,
        out bool isInstalledViaProvisioningProduct)
    {
        appType = EntityNs.SupportedApplicationType.UNKNOWN;
        isSystemApp = false;
        isInstalledViaProvisioningProduct = false;

        if (values.Length != 3)
        {
            return false;
        }

        // Extract and validate application type
        if (values[0] is EntityNs.SupportedApplicationType validAppType)
        {
            appType = validAppType;
        }
        else
        {
            return false;
        }

        // Extract and validate system app flag
        if (values[1] != null && values[1] is not bool)
        {
            return false;
        }

        // Extract and validate provisioning product flag
        if (values[2] != null && values[2] is not bool)
        {
            return false;
        }

        isSystemApp = (bool?)values[1] ?? false;
        isInstalledViaProvisioningProduct = (bool?)values[2] ?? false;
        return true;
    }

    /// <summary>
    /// Computes the inferred application type based on validated parameters.
    /// </summary>
    /// <param name="appType">The supported application type.</param>
    /// <param name="isSystemApp">Whether this is a system application.</param>
    /// <param name="isInstalledViaProvisioningProduct">Whether this was installed via a provisioning product.</param>
    /// <returns>The computed application inferred type.</returns>
    private static DeviceNs.ApplicationInferredType ComputeInferredApplicationType(
        EntityNs.SupportedApplicationType appType,
        bool isSystemApp,
        bool isInstalledViaProvisioningProduct)
    {
        if (isSystemApp)
        {
            return DeviceNs.ApplicationInferredType.SYSTEM;
        }

        if (isInstalledViaProvisioningProduct)
        {
            return DeviceNs.ApplicationInferredType.PRODUCT;
        }

        if (appType == EntityNs.SupportedApplicationType.UNKNOWN)
        {
            return DeviceNs.ApplicationInferredType.PERSONAL;
        }

        return Enum.TryParse<DeviceNs.ApplicationInferredType>(
            value: appType.ToString(),
            result: out var parsedAppType)
                ? parsedAppType
                : DeviceNs.ApplicationInferredType.UNKNOWN;
    }

    private static byte[] GetHashBytes(HashAlgorithmName algorithm, object[] values)
    {
        using var hash = IncrementalHash.CreateHash(algorithm);

        for (int i = 0; i < values.Length; i++)
        {
            string s = Convert.ToString(values[i]) ?? string.Empty;

            // convert into lowercase
            s = s.ToLowerInvariant();

            var bytes = Encoding.UTF8.GetBytes(s);
            hash.AppendData(bytes);
        }

        return hash.GetHashAndReset();
    }
}
