/*
 * Holds base URLs for the outbound services, plus a tenant code and a user name and password for
 * the UEM API. All of these are plain strings that stay null unless configured.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Entity.Configuration
{
    public class UrlConfiguration
    {
        public string UemApiBaseUrl { get; set; }
        public string UemApiBaseUrlIncrementalHosting { get; set; }
        public string UemApiTenantCode { get; set; }
        public string UemUserName { get; set; }
        public string UemPassword { get; set; }
        public string ConfigApiBaseUrl { get; set; }
        public string EntitlementServiceBaseUrl { get; set; }
        public string IngestionServiceBaseUrl { get; set; }
        public string DeviceStateBaseUrl { get; set; }
        public string DsmInCpBaseUrl { get; set; }
        public string DeviceSamplingBaseUrl { get; set; }
        public string UserManagementServiceApiBaseUrl { get; set; }


    }
}
