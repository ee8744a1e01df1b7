/*
 * Builds the application list sample from installed apps that are not in the managed app catalog.
 * PrepareSamplesAsync gathers the managed IDs, the active user's SID and the installed app list,
 * then splits installed apps into managed and unmanaged by product key. It picks an encoder by
 * server version: GetV6SampleBytes for 22.06 and later, GetSampleBytesAsync below that. Either
 * encoder returns length-prefixed binary entries, which are then wrapped with a sample header; no
 * message hash is set. Any exception yields an empty sample instead of propagating.
 */
namespace VELVEREN.Win32.AgentHandler.Interrogator.UnmanagedAppList
{
    using Agent.Entity;
    using Agent.Entity.Sample;
    using AgentHandler.Common;
    using Agent.Entity.ApplicationDetails;
    using VELVEREN.Win32.Unified.Helper;
    using VELVEREN.Win32.Utilities.ApplicationDetailsProvider;
    using VELVEREN.Win32.Utilities.Extensions;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using Core.Business;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using EvviNo.Hub.Win32Agent.Common.Util;

    public class ApplicationListSample : IApplicationListSample
    {
        private readonly IUnifiedHelper unifiedHelper;
        private readonly IHelper helper;
        private readonly IApplicationDetailsProvider applicationDetailsProvider;
        private readonly ILogger<ApplicationListSample> logger;
        private readonly IUserMapBusiness userMapBusiness;

        public ApplicationListSample(IUnifiedHelper unifiedHelper,
            IHelper helper,
            IApplicationDetailsProvider applicationDetailsProvider,
            IUserMapBusiness userMapBusiness,
            ILogger<ApplicationListSample> logger)
        {
            Enforce.NotNull(unifiedHelper, nameof(unifiedHelper));
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(applicationDetailsProvider, nameof(applicationDetailsProvider));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(userMapBusiness, nameof(userMapBusiness));

            this.unifiedHelper = unifiedHelper;
            this.helper = helper;
            this.applicationDetailsProvider = applicationDetailsProvider;
            this.logger = logger;
            this.userMapBusiness = userMapBusiness;
        }

        public object SampleObject { get; set; }

        public async Task<SampleMessageEntity> PrepareSamplesAsync()
        {
            var sampleMessage = new SampleMessageEntity();

            try
            {
                // List of apps from managed  AppCatalog
                var managedAppIds = await unifiedHelper.GetManagedAppIdsAsync().ConfigureAwait(false);

                logger.LogDebug("Managed Apps count report by UEM: {Count}", managedAppIds.Count);

                // Get user Details
                var userMapModel = await userMapBusiness.GetActiveUserModelAsync().ConfigureAwait(false);

                // List of apps installed on device from Registry
                var applicationEntry = await applicationDetailsProvider.GetApplicationListDetailsAsync(userMapModel?.UserSid).ConfigureAwait(false);

                var unmanagedApps = new List<Application>();
                var serverVersion = await helper.GetServerVersionAsync().ConfigureAwait(false);
                // Two thresholds drive the output: below 19.3 the installer identifier is
                // rewritten, and from 22.06 the newer layout and type code are used.
                var server1903OrHigher = serverVersion.IsVersionGreaterOrEqual("19.3.0.0");
                var server2206OrHigher = serverVersion.IsVersionGreaterOrEqual("22.06.0.0");

                // The scope is decided before the placeholder user entry is filtered out below, so
                // an entry with that name that carries a UserUuid still counts as a user app. If
                // the list is null or no entry has a UserUuid, the sample holds device apps only
                // and omits UUIDs.
                var isSampleLimitedToDeviceScope = applicationEntry is null || !applicationEntry.Any(x => x.UserUuid.IsNotNullOrEmpty());
                if (isSampleLimitedToDeviceScope)
                {
                    logger.LogInformation("No User apps found, attempting to send only device apps in sample");
                }
                else
                {
                    logger.LogInformation("User apps found, attempting to send device and user apps in sample");
                }

                // Drops the placeholder user entry by exact name and replaces a null list with an
                // empty one, so later steps need no null checks.
                applicationEntry = applicationEntry?.Where(x => x.Name != "HUBW_Dummy_User_App") ?? Enumerable.Empty<Application>();

                logger.LogDebug("Apps count detected on device: {Count}", applicationEntry.Count());

                var managedAppIdsDetected = new List<string>();
                applicationEntry.ForEach(x =>
                {
                    // For servers older than 19.3, an installer entry whose name contains the
                    // fixed substring gets a fixed identifier before it is classified or encoded.
                    if (x.Name.Contains("EvviNo Intelligent Hub Installer") && !server1903OrHigher)
                    {
                        x.Identifier = "{E23590F8-6B72-4E0A-BD89-89CAFAFB259E}";
                    }

                    // Classification matches ProductKey against the managed ID list. Matches are
                    // recorded and left out of the sample; all others become unmanaged entries.
                    if (managedAppIds.Contains(x.ProductKey))
                    {
                        managedAppIdsDetected.Add(x.ProductKey);
                        logger.LogDebug("Managed App : {appName}", x.Name.Trim('\0'));
                    }
                    else
                    {
                        unmanagedApps.Add(x);
                    }
                });

                logger.LogDebug("Managed Apps count detected on device: {Count}", managedAppIdsDetected.Count);

                // Managed IDs that the server reported but no installed entry matched are handed,
                // with the unmanaged list, to the provider's FilterParentKeyName.
                var missingManagedAppIds = managedAppIds.Where(x => !managedAppIdsDetected.Contains(x));
                if (missingManagedAppIds.Any())
                {
                    applicationDetailsProvider.FilterParentKeyName(missingManagedAppIds.ToList(), unmanagedApps);
                }

                logger.LogDebug("Unmanaged Apps count: {Count}", unmanagedApps.Count);

                List<byte> applicationListSample;
                // One flag chooses both the type code and the encoder: 22.06 and later gets
                // ApplicationListSampleV7 with the GetV6SampleBytes layout, and older servers get
                // ApplicationListV6 with the GetSampleBytesAsync layout.
                var appSampleType = server2206OrHigher ? InterrogatorEnumerations.ApplicationListSampleV7 : InterrogatorEnumerations.ApplicationListV6;

                if (server2206OrHigher)
                {
                    // sample v7 and above
                    applicationListSample = GetV6SampleBytes(unmanagedApps, isSampleLimitedToDeviceScope);
                }
                else
                {
                    applicationListSample = await GetSampleBytesAsync(unmanagedApps).ConfigureAwait(false);
                }

                sampleMessage.SampleMessage = Utility.AddHeaderToSample(applicationListSample, appSampleType);
            }
            catch (Exception ex)
            {
                // Any failure in lookup or encoding leaves an empty message with no header, and
                // the error is logged rather than rethrown.
                sampleMessage.SampleMessage = Array.Empty<byte>();
                logger.LogError(ex, "Error while preparing the application list Sample.");
            }

            return sampleMessage;
        }

        /// <summary>
        /// Gets the Bytes for the App Sample.
        /// </summary>
        /// <param name="isSampleLimitedToDeviceScope">If Sample is limited to Device Scope, <see cref="UserUuid"/> will not be appended to the sample.</param>
        /// <param name="applications">App List.</param>
        /// <returns>Byte appList sample data.</returns>
        private List<byte> GetV6SampleBytes(IReadOnlyCollection<Application> applications, bool isSampleLimitedToDeviceScope)
        {
            // Output starts with a 5-byte preamble: the int format version 2 (4 bytes) and the
            // device-scope flag (1 byte), both in the machine's byte order as BitConverter writes
            // them.
            var applicationListSample = new List<byte>();

            // 24/10/23: Hub v22.5 Update - Moving version to start of data.
            applicationListSample.AddRange(BitConverter.GetBytes(2)); // Version 
            // 24/10/23: Hub v22.5 Update - Adding isSampleLimitedToDeviceScope to the sample, to identify the Non User scope apps
            applicationListSample.AddRange(BitConverter.GetBytes(isSampleLimitedToDeviceScope));

            // The preamble length is remembered so the size cap below counts only entry bytes, not
            // these 5 bytes.
            var currentAppListCount = applicationListSample.Count;

            // Each segment represents a byte array for app attribute
            // For better readability of code, adding into a collection 
            // in the order - entryLength, appsize, dynamicSize, versionLength, nameLength, identifierLength, version, name, identifier, resourceIdLen
            // resourceIdentifier value should always  be read ahead of userSID,  hence we are adding 2 bytes in start for length of resourceId. 
            var appAttributesByteList = new List<byte[]>(12);

            foreach (var app in applications)
            {
                var appName = app.Name.Trim('\0');
                logger.LogDebug("Unmanaged application {entryName} found. Updating Information.", appName);

                appAttributesByteList.Clear();
                // Each app's fields go in this order: AppSize and DynamicSize as 4-byte ints, a
                // constant int -1 and a 1-byte false flag. Then come the version, name and
                // identifier, each as a 2-byte length followed by its UTF-8 bytes, and finally a
                // 2-byte -1 resource ID.
                appAttributesByteList.Add(BitConverter.GetBytes((int)app.AppSize));
                appAttributesByteList.Add(BitConverter.GetBytes((int)app.DynamicSize));
                appAttributesByteList.Add(BitConverter.GetBytes(-1));
                appAttributesByteList.Add(BitConverter.GetBytes(false)); // IsKnownApp

                var version = Encoding.UTF8.GetBytes(app.Version);
                appAttributesByteList.Add(BitConverter.GetBytes((short)version.Length));
                appAttributesByteList.Add(version);

                var name = Encoding.UTF8.GetBytes(appName);
                appAttributesByteList.Add(BitConverter.GetBytes((short)name.Length));
                appAttributesByteList.Add(name);

                var identifier = Encoding.UTF8.GetBytes(app.Identifier);
                appAttributesByteList.Add(BitConverter.GetBytes((short)identifier.Length));
                appAttributesByteList.Add(identifier);

                // 23/03/23: Hub v22.1 Enhancement - Resource Id no longer uses SID concatenation
                appAttributesByteList.Add(BitConverter.GetBytes((short)-1)); // Resource Id will always be -1 for sample v6

                if (!isSampleLimitedToDeviceScope) // If isSampleLimitedToDeviceScope is false, add UserUUID to the sample
                {
                    // 28/08/23: Hub v22.5 Feature - User Uuid from WDM to Hub Sample changes - START
                    // Sending User Uuid instead of User SID in the sample. The behavior of SID remains the same
                    // Adding userUuid in V6 apps sending.
                    var userUuid = app.UserUuid.IsNotNullOrEmpty() ? app.UserUuid.Value : Guid.Empty;
                    // The "N" format writes 32 hex digits with no hyphens, so every entry in a
                    // user-scope sample carries 32 more bytes; apps without a UUID send
                    // Guid.Empty.
                    appAttributesByteList.Add(Encoding.UTF8.GetBytes(userUuid.ToString("N")));
                    // 28/08/23: Hub v22.5 Feature - User Uuid from WDM to Hub Sample changes - END
                }

                // The extra 2 counts the length field itself. Example: version "1.0", name "Foo"
                // and identifier "abc" give 4+4+4+1 + (2+3)*3 + 2 = 30 attribute bytes, so
                // entryLength is 32 in device scope, or 64 with the 32-byte UUID.
                var entryLength = (short)(2 + appAttributesByteList.Sum(x => x.Length));

                // The actual core size is ~1.2MB (max limit for frontend Ingestion).
                // Sample serialization adds ~20% bytes overhead, Restricting to 620000 bytes
                if (applicationListSample.Count + entryLength - currentAppListCount < 620000)
                {
                    // Each entry is its 2-byte length followed by the attributes in list order.
                    applicationListSample.AddRange(BitConverter.GetBytes(entryLength)); // App entry length

                    appAttributesByteList.ForEach(x => applicationListSample.AddRange(x)); // Each attribute of the app
                }
                else
                {
                    logger.LogDebug("sample reached 64KB limit, truncating rest of the data");
                    break;
                }
            }

            return applicationListSample;
        }

        /// <summary>
        /// Encodes the older layout used for servers before 22.06. Each app gets a 2-byte entry
        /// length, AppSize and DynamicSize as 4-byte ints, and the 2-byte version, name and
        /// identifier lengths, followed by the version, name and identifier UTF-8 bytes. There is
        /// no preamble, user UUID or resource ID.
        /// </summary>
        private async Task<List<byte>> GetSampleBytesAsync(IReadOnlyCollection<Application> applications)
        {
            var applicationListSample = new List<byte>();

            // appListStream only accumulates written bytes to measure the total against the cap;
            // the returned bytes are built in the list.
            using (var appListStream = new MemoryStream())
            {
                foreach (var app in applications)
                {
                    var appName = app.Name.Trim('\0');
                    logger.LogDebug("Unmanaged application {entryName} found. Updating Information.", appName);
                    var appsize = BitConverter.GetBytes((int)app.AppSize);
                    var dynamicSize = BitConverter.GetBytes((int)app.DynamicSize);
                    var version = Encoding.UTF8.GetBytes(app.Version);
                    var name = Encoding.UTF8.GetBytes(appName);
                    var identifier = Encoding.UTF8.GetBytes(app.Identifier);

                    var versionLength = BitConverter.GetBytes((short)version.Length);
                    var nameLength = BitConverter.GetBytes((short)name.Length);
                    var identifierLength = BitConverter.GetBytes((short)identifier.Length);

                    // 16 is the fixed part: 2 for the length field, 4+4 for the sizes and 2+2+2
                    // for the three lengths. For example, "1.0", "Foo" and "abc" give 16+9 = 25.
                    var entryLength = BitConverter.GetBytes((short)(16 + identifier.Length 
                        + name.Length + version.Length));

                    using (MemoryStream currentApp = new MemoryStream()) // Active stream for each app
                    {
                        await currentApp.WriteAsync(entryLength, 0, entryLength.Length).ConfigureAwait(false);
                        await currentApp.WriteAsync(appsize, 0, appsize.Length).ConfigureAwait(false);
                        await currentApp.WriteAsync(dynamicSize, 0, dynamicSize.Length).ConfigureAwait(false);
                        await currentApp.WriteAsync(versionLength, 0, versionLength.Length).ConfigureAwait(false);
                        await currentApp.WriteAsync(nameLength, 0, nameLength.Length).ConfigureAwait(false);
                        await currentApp.WriteAsync(version, 0, version.Length).ConfigureAwait(false);
                        await currentApp.WriteAsync(name, 0, name.Length).ConfigureAwait(false);
                        await currentApp.WriteAsync(identifier, 0, identifier.Length).ConfigureAwait(false);
                        await currentApp.WriteAsync(identifierLength, 0, identifierLength.Length).ConfigureAwait(false);

                        // The actual core size is ~1.2MB. Sample serialization adds ~20% bytes overhead
                        // Restricting to 62000 bytes
                        if (appListStream.Length + currentApp.Length < 62000)
                        {
                            appListStream.Position = appListStream.Length;
                            currentApp.Position = 0;
                            await currentApp.CopyToAsync(appListStream).ConfigureAwait(false); // Append the active stream to overall app sample
                            // The returned bytes take the three lengths together, then the three
                            // strings.
                            applicationListSample.AddRange(entryLength);
                            applicationListSample.AddRange(appsize);
                            applicationListSample.AddRange(dynamicSize);
                            applicationListSample.AddRange(versionLength);
                            applicationListSample.AddRange(nameLength);
                            applicationListSample.AddRange(identifierLength);
                            applicationListSample.AddRange(version);
                            applicationListSample.AddRange(name);
                            applicationListSample.AddRange(identifier);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            return applicationListSample;
        }
    }
}
