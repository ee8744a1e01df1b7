/*
 * Holds one antivirus product record read through CIM and keeps the CimInstance it was built from.
 * The constructor only stores that instance and leaves every property at its default value.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Management.Infrastructure;

namespace EvviNo.Hub.Device.Management.Models
{
    [ExcludeFromCodeCoverage]
    public class AntivirusProduct : IAntivirusProduct
    {
        private readonly CimInstance instance;

        internal AntivirusProduct(CimInstance instance)
        {
            this.instance = instance;
        }

        public string DisplayName { get; set; }
        public string InstanceGuid { get; set; }
        public string PathToSignedProductExe { get; set; }
        public string PathToSignedReportingExe { get; set; }
        public uint ProductState { get; set; }
        public string Timestamp { get; set; }
    }
}
