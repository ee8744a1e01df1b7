/*
 * Models a device's list of provisioning profiles, each with a display name, UUID and expiry date.
 * It builds hash text by appending the sample type and then these three values for each entry, in
 * list order.
 */
namespace LanvaRen.UEM.DeviceSampling.Models.V2;

using System;
using System.Collections.Generic;
using System.Text;

[Serializable]
public class ProvisioningProfileEntry
{
    public String DisplayName { get; set; }
    public String ProfileUUID { get; set; }
    public DateTime ExpiryDate { get; set; }
}

[Serializable]
public class ProvisioningProfileListSample : InterrogatorTypedSample
{
    public List<ProvisioningProfileEntry> ProfileEntries { get; set; }

    public override SampleTypes SampleType => SampleTypes.ProvisioningProfile;

    public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
    {
        _ = stringBuilder.Append(SampleType);

        if (ProfileEntries != null)
        {
            foreach (var item in ProfileEntries)
            {
                _ = stringBuilder.Append(item.DisplayName);

                _ = stringBuilder.Append(item.ProfileUUID);

                // DateTime goes through Append(object), so its text follows the current culture's
                // format.
                _ = stringBuilder.Append(item.ExpiryDate);
            }
        }

        return stringBuilder.ToString();
    }
}
