/*
 * Each of the five model interfaces here extends this to return text.
 */
namespace EvviNo.Hub.Device.Management.Models
{
    public interface IReportToConsole
    {
        string ReportToConsole();
    }
}
