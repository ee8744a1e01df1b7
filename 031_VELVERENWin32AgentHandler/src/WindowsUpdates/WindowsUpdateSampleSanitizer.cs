/*
 * Merges per-source update samples into one list and gives each entry a deterministic identifier.
 * SanitizeData first copies install dates from DISM or WSUS entries onto installed API entries. It
 * then unions API, DISM and WSUS in that order, and finally hashes each entry's attributes into a
 * Guid. The dictionary must contain the API, DISM and WSUS keys, because the indexer throws on a
 * missing key. Dates are filled before the union so that the API entries, which win duplicates,
 * already carry them.
 */
using System.Security.Cryptography;
using System.Text;
using VELVEREN.Win32.Agent.Entity.WindowsUpdates.Enum;
using LanvaRen.UEM.DeviceSampling.Models.V2;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.AgentHandler.WindowsUpdates.DataSources;

namespace VELVEREN.Win32.AgentHandler.WindowsUpdates;

public class WindowsUpdateSampleSanitizer : IWindowsUpdateSampleSanitizer
{
    private readonly ILogger<WindowsUpdateSampleSanitizer> logger;

    public WindowsUpdateSampleSanitizer(ILogger<WindowsUpdateSampleSanitizer> logger)
    {
        this.logger = logger;
    }

    public IEnumerable<SystemUpdateEntry> SanitizeData(IDictionary<WindowsUpdateSource,
        IList<SystemUpdateEntry>> systemSampleDictionary)
    {
        UpdateWuaEntriesWithMissingInstalledDate(systemSampleDictionary);

        IEnumerable<SystemUpdateEntry>? systemSample = ConsolidateSampleData(systemSampleDictionary);

        // Materializing the lazy union means identifiers are set on the same objects that are
        // returned, rather than on a sequence that would be re-evaluated.
        SystemUpdateEntry[]? formattedSample = systemSample?.ToArray();

        AssignUpdateIdentifier(formattedSample);

        return formattedSample;
    }


    /// <summary>
    /// The same string always yields the same Guid. The first 16 of SHA-1's 20 bytes are used.
    /// </summary>
    public Guid GenerateGuidFromUpdateAttributes(string osUpdateUniqueAttribute)
    {
        using SHA1 sha1 = SHA1.Create();

        byte[] data = Encoding.UTF8.GetBytes(osUpdateUniqueAttribute);
        byte[] hash = sha1.ComputeHash(data);

        byte[] guidBytes = new byte[16];
        Array.Copy(hash, guidBytes, 16);

        // Reverses bytes 0–3 and swaps 4–5 and 6–7, which matches Guid(byte[]) reading its first
        // three fields little-endian.
        var localTemp = guidBytes[0];
        guidBytes[0] = guidBytes[3];
        guidBytes[3] = localTemp;
        localTemp = guidBytes[1];
        guidBytes[1] = guidBytes[2];
        guidBytes[2] = localTemp;
        localTemp = guidBytes[4];
        guidBytes[4] = guidBytes[5];
        guidBytes[5] = localTemp;
        localTemp = guidBytes[6];
        guidBytes[6] = guidBytes[7];
        guidBytes[7] = localTemp;

        // For example, byte 6 = 0xAB becomes (0xAB & 0x0F) | 0x50 = 0x5B, and byte 8 = 0xFF
        // becomes (0xFF & 0x3F) | 0x80 = 0xBF.
        const int versionMask = 0x0F;
        const int versionValue = 0x50;
        guidBytes[6] = (byte)((guidBytes[6] & versionMask) | versionValue);

        const int variantMask = 0x3F;
        const int variantValue = 0x80;
        guidBytes[8] = (byte)((guidBytes[8] & variantMask) | variantValue);

        var guidResult = new Guid(guidBytes);

        return guidResult;
    }

    private void UpdateWuaEntriesWithMissingInstalledDate(
        IDictionary<WindowsUpdateSource, IList<SystemUpdateEntry>> systemSampleDictionary)
    {
        IList<SystemUpdateEntry> dismSample = systemSampleDictionary[WindowsUpdateSource.DISM];
        IList<SystemUpdateEntry> wsusSample = systemSampleDictionary[WindowsUpdateSource.WSUS];

        foreach (SystemUpdateEntry wuaEntry in systemSampleDictionary[WindowsUpdateSource.API])
        {
            if (!UpdateStatus.Installed.ToString().Equals(wuaEntry.Status, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            // Prefers a DISM entry with the same KB that is also Installed and has a date.
            // Otherwise it takes the first WSUS entry with that KB, whatever its status. If
            // neither source matches, InstalledAt stays null, even when a dateless DISM match
            // existed.
            if (!wuaEntry.InstalledAt.HasValue)
            {
                var dismEntry = dismSample.FirstOrDefault(entry =>
                    entry.ArticleId.Equals(wuaEntry.ArticleId, StringComparison.OrdinalIgnoreCase)
                    && UpdateStatus.Installed.ToString().Equals(entry.Status, StringComparison.OrdinalIgnoreCase));

                if (dismEntry == null || !dismEntry.InstalledAt.HasValue)
                {
                    dismEntry =
                        wsusSample.FirstOrDefault(entry =>
                            entry.ArticleId.Equals(wuaEntry.ArticleId, StringComparison.OrdinalIgnoreCase));
                }

                wuaEntry.InstalledAt = dismEntry?.InstalledAt;
            }
        }
    }

    private IEnumerable<SystemUpdateEntry>? ConsolidateSampleData(
        IDictionary<WindowsUpdateSource, IList<SystemUpdateEntry>> systemSampleDictionary)
    {
        // Union keeps the first occurrence, so an API entry beats DISM and WSUS entries that the
        // comparer treats as equal, and DISM beats WSUS.
        IEnumerable<SystemUpdateEntry> consolidatedSample = systemSampleDictionary[WindowsUpdateSource.API]
            .Union(systemSampleDictionary[WindowsUpdateSource.DISM],
                new SystemUpdateEntryComparer())
            .Union(systemSampleDictionary[WindowsUpdateSource.WSUS],
                new SystemUpdateEntryComparer());

        return consolidatedSample;
    }

    /// <summary>
    /// Windows Update entries keep whatever identifier they already have.
    /// </summary>
    private void AssignUpdateIdentifier(SystemUpdateEntry[] systemUpdateEntries)
    {
        foreach (SystemUpdateEntry? systemUpdateEntry in systemUpdateEntries)
        {
            if (systemUpdateEntry.Source == WindowsUpdateSource.WindowsUpdate.ToString())
            {
                continue;
            }

            // For example, a DISM entry with ArticleId "KB123", no title and status "Installed"
            // gives "dism_kb123__installed". A null title leaves an empty segment.
            var uniqueUpdateAttribute =
                $"{systemUpdateEntry.Source.Trim().ToLowerInvariant()}_{systemUpdateEntry.ArticleId.Trim().ToLowerInvariant()}_{systemUpdateEntry?.Title?.Trim()?.ToLowerInvariant()}_{systemUpdateEntry.Status.Trim().ToLowerInvariant()}";

            // A failed hash is logged per entry. That entry keeps its previous identifier and the
            // loop continues.
            try
            {
                systemUpdateEntry.UpdateIdentifier = GenerateGuidFromUpdateAttributes(uniqueUpdateAttribute);
            }
            catch (Exception ex)
            {
                logger.LogError(ex,
                    "Exception during generation of identifiers for {uniqueUpdateAttribute}.",
                    uniqueUpdateAttribute);
            }
        }
    }
}
