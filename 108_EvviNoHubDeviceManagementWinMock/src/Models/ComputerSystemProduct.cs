using EvviNo.Hub.Device.Management.Models;

namespace EvviNo.Hub.Device.Management.WinMock.Models
{
    public class ComputerSystemProduct : IComputerSystemProduct, IReportToConsole
    {
        public string Caption { get; set; }
        public string Description { get; set; }
        public string IdentifyingNumber { get; set; }
        public string Name { get; set; }
        public string SKUNumber { get; set; }
        public string UUID { get; set; }
        public string Vendor { get; set; }
        public string Version { get; set; }

        public string ReportToConsole() => $"Win32_ComputerSystemProduct.IdentifyingNumber=\"{IdentifyingNumber}\",Name=\"{Name}\",UUID=\"{UUID}\",Vendor=\"{Vendor}\",Version=\"{Version}\"";
    }
}
