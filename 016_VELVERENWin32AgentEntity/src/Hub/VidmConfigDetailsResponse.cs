/*
 * Hub configuration flags and server URLs; UseHubServicesFeaturesInHub is nullable, so an absent
 * value stays distinguishable from false.
 */
using Newtonsoft.Json;

namespace VELVEREN.Win32.Agent.Entity.Hub
{
    public class VidmConfigDetailsResponse
    {
        public bool IsVidmConfigured { get; set; }

        public bool IsGreenBoxCatalogEnabled { get; set; }

        public string VIdmServerUrl { get; set; }

        public string GreenBoxServerUrl { get; set; }

        public bool IsLbusEnabled { get; set; }

        public bool? UseHubServicesFeaturesInHub { get; set; }
    }
}
