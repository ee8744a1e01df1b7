using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Management.Infrastructure;

namespace EvviNo.Hub.Device.Management.Models
{
    [ExcludeFromCodeCoverage]
    public class ComputerSystemProduct : IComputerSystemProduct, IReportToConsole
    {
        private readonly CimInstance cimInstance;

        internal ComputerSystemProduct(CimInstance cimInstance) => this.cimInstance = cimInstance;

        #region IComputerSystemProduct

        public string Caption { get; set; }
        public string Description { get; set; }
        public string IdentifyingNumber { get; set; }
        public string Name { get; set; }
        public string SKUNumber { get; set; }
        public string UUID { get; set; }
        public string Vendor { get; set; }
        public string Version { get; set; }

        #endregion IComputerSystemProduct

        #region IReportToConsole

        public string ReportToConsole() => $@"Win32_ComputerSystemProduct.IdentifyingNumber=""{this.IdentifyingNumber}"",Name=""{this.Name}"",UUID=""{this.UUID}"",Vendor=""{this.Vendor}"",Version=""{this.Version}""";

        #endregion IReportToConsole
    }
}
