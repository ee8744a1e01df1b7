/*
 * Sample that lists the OS updates available to a device. Its hash input is the sample type,
 * followed by each update's fields in list order, appended after whatever the caller's builder
 * already holds.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class AvailableOSUpdatesListSample : InterrogatorTypedSample
    {
        public List<AvailableOSUpdates> AvailableOsUpdatesList { get; set; }

        public override SampleTypes SampleType => SampleTypes.AvailableOSUpdate;

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);

            // A null list adds only the sample type, which gives the same text as an empty list.
            if (AvailableOsUpdatesList == null)
            {
                return stringBuilder.ToString();
            }

            foreach (var availableOsUpdate in AvailableOsUpdatesList)
            {
                // Values are appended without separators, and null strings add nothing. The raw
                // float sizes are formatted with the current culture, and the computed kilobyte
                // properties are left out.
                stringBuilder.Append(availableOsUpdate.ProductKey);
                stringBuilder.Append(availableOsUpdate.HumanReadableName);
                stringBuilder.Append(availableOsUpdate.ProductName);
                stringBuilder.Append(availableOsUpdate.Version);
                stringBuilder.Append(availableOsUpdate.Build);
                stringBuilder.Append(availableOsUpdate.IsPreview);
                stringBuilder.Append(availableOsUpdate.InstallSize);
                stringBuilder.Append(availableOsUpdate.DownloadSize);
                // Each identifier to close is appended in list order, so reordering that list
                // changes the hash input; a null list adds nothing.
                if (availableOsUpdate.AppIdentifiersToClose != null)
                    foreach (var appIdentifierToClose in availableOsUpdate.AppIdentifiersToClose)
                    {
                        stringBuilder.Append(appIdentifierToClose);
                    }

                stringBuilder.Append(availableOsUpdate.IsCritical);
                stringBuilder.Append(availableOsUpdate.IsConfigurationDataUpdate);
                stringBuilder.Append(availableOsUpdate.IsFirmwareUpdate);
                stringBuilder.Append(availableOsUpdate.RestartRequired);
                stringBuilder.Append(availableOsUpdate.AllowsInstallLater);
            }

            return stringBuilder.ToString();
        }
    }
}
