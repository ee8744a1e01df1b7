/*
 * Builds the context that entitlement rules are evaluated against for one device. It looks up the
 * enrollment user's groups, pairs a trimmed copy of the device with an enrollment-user record, and
 * returns both under the single key "entitlement_context". The trimmed device keeps identity,
 * organization, ownership, model and status fields. It replaces every detail collection except
 * applications with an empty list, and keeps applications only for Windows PCs, only when
 * installed, and only as three fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Services.UserGroup;
using LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using EnsureThat;
using Application = LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.Application;
using Certificate = LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.Certificate;
using CustomAttribute = LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.CustomAttribute;
using OsUpdate = LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.OsUpdate;
using Profile = LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.Profile;
using Sensor = LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.Sensor;
using Workflow = LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.Workflow;
using FileAction = LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.FileAction;
using Asset = LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.Asset;
using Product = LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.Product;
using EventAction = LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.EventAction;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    public class EvaluationContextProvider : IEvaluationContextProvider
    {
        private readonly IUserGroupProvider userGroupProvider;

        public EvaluationContextProvider(IUserGroupProvider userGroupProvider)
        {
            this.userGroupProvider = userGroupProvider;
        }

        public async Task<Dictionary<string, object>> GetEntitlementContextAsync(Device device)
        {
            // A null device fails here with an EnsureThat exception before any group lookup
            // starts.
            Ensure.That(device, "device").IsNotNull();

            // The device must carry an enrollment user UUID; its value is read directly and used
            // both for the group lookup and as the user's Uuid below.
            var groups = await userGroupProvider.GetUserGroupsAsync(device.EnrollmentUserUuid!.Value).ConfigureAwait(false);

            // The user record takes its organization group from the device, not from the user, and
            // its group UUIDs are materialized into a list from the provider's result.
            var entitlementContext = new EntitlementContext
            {
                Device = BuildDeviceEntityWithMinimumAttributes(device),
                User = new EnrollmentUser
                {
                    Uuid = device.EnrollmentUserUuid.Value,
                    OrganizationGroupUuid = device.OrganizationGroupUuid,
                    UserGroupUuids = groups.Value.ToList()
                }
            };

            // Callers receive a dictionary with exactly one entry, keyed by "entitlement_context".
            return new Dictionary<string, object>
            {
                { "entitlement_context", entitlementContext }
            };
        }

        /// <summary>
        /// Copies the scalar and reference fields listed here from the source device. Certificates,
        /// profiles, sensors, workflows and the other detail collections are set to new empty
        /// lists, so in the context they are empty but never null. Labels are rebuilt so that a
        /// device with no labels gets an empty values array instead of null.
        /// </summary>
        private Device BuildDeviceEntityWithMinimumAttributes(Device device)
        {
            return new Device
            {
                Uuid = device.Uuid,
                OrganizationGroupUuid = device.OrganizationGroupUuid,
                EnrollmentUserUuid = device.EnrollmentUserUuid,
                TenantUuid = device.TenantUuid,
                Type = device.Type,
                ChannelContext = device.ChannelContext,
                ChannelUuid = device.ChannelUuid,
                Family = device.Family,
                LastSeenAt = device.LastSeenAt,
                ParentOrganizationGroupUuids = device.ParentOrganizationGroupUuids,
                Ownership = device.Ownership,
                ReportedUdid = device.ReportedUdid,
                TagUuids = device.TagUuids,
                AssetNumber = device.AssetNumber,
                FriendlyName = device.FriendlyName,
                IsLostModeEnabled = device.IsLostModeEnabled,
                ModelName = device.ModelName,
                ModelFamilyName = device.ModelFamilyName,
                ProductName = device.ProductName,
                ReportedName = device.ReportedName,
                DeviceCategoryName = device.DeviceCategoryName,
                IsUserEnrolled = device.IsUserEnrolled,
                CustomerUuid = device.CustomerUuid,
                ComplianceStatus = device.ComplianceStatus,
                IsSharedDevice = device.IsSharedDevice,
                System = device.System,
                TimeZone = device.TimeZone,
                Enrollment = device.Enrollment,
                Certificates = new List<Certificate>(0),
                CustomAttributes = new List<CustomAttribute>(0),
                OsUpdates = new List<OsUpdate>(0),
                Profiles = new List<Profile>(0),
                Sensors = new List<Sensor>(0),
                TrustPolicies = new List<TrustPolicy>(0),
                Workflows = new List<Workflow>(0),
                WorkflowSteps = new List<WorkflowStep>(0),
                FileActions = new List<FileAction>(0),
                ContentStatus = new List<ContentStatus>(0),
                Assets = new List<Asset>(0),
                ServerFeatures = new List<ServerFeature>(0),
                Products = new List<Product>(0),
                EventActions = new List<EventAction>(0),
                Applications = BuildMinimumApplicationsWithAttribute(device.Applications, device.Type),
                ManagementProvider = device.ManagementProvider,
                Labels = new Labels
                {
                    Values = device.Labels?.Values ?? Array.Empty<string>()
                }
            };
        }

        /// <summary>
        /// Reduces the application list to what rule evaluation needs. For example, a Windows PC
        /// with three apps whose IsInstalled is true, null and false yields a one-item list holding
        /// only the first app's bundle identifier, version and application UUID.
        /// </summary>
        private IList<Application> BuildMinimumApplicationsWithAttribute(IList<Application> applications, SupportedDeviceType deviceType)
        {
            // Every device type other than WINDOWS_PC gets an empty array even if it reports
            // applications; a null or empty list gives the same result.
            if (deviceType != SupportedDeviceType.WINDOWS_PC ||
                applications == null ||
                applications.Count == 0)
            {
                return Array.Empty<Application>();
            }

            var installedApps = new List<Application>();
            foreach (var app in applications)
            {
                // A null IsInstalled counts as false, so apps with an unknown install state are
                // left out.
                if (app.IsInstalled.GetValueOrDefault())
                {
                    installedApps.Add(new Application
                    {
                        BundleIdentifier = app.BundleIdentifier,
                        Version = app.Version,
                        ApplicationUuid = app.ApplicationUuid,
                    });
                }
            }
            return installedApps;
        }
    }
}
