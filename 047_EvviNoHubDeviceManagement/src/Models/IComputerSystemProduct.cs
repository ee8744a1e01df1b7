/*
 * Describes the machine's product identity (vendor, name, version, identifying number, SKU and
 * UUID) as settable strings with no operations, reportable through IReportToConsole.
 */
namespace EvviNo.Hub.Device.Management.Models
{
    public interface IComputerSystemProduct : IReportToConsole
    {
        string Caption { get; set; }

        string Description { get; set; }

        string IdentifyingNumber { get; set; }

        string Name { get; set; }

        string SKUNumber { get; set; }

        string UUID { get; set; }

        string Vendor { get; set; }

        string Version { get; set; }
    }
}
