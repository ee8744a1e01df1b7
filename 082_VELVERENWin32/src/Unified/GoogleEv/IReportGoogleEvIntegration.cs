using System.Collections.Generic;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Unified.GoogleEv
{
    public interface IReportGoogleEvIntegration
    {
        Task<bool> ReportGoogleResourceIdsAsync(List<string> deviceResourceIds);

        Task<string> GetGoogleEvIntegrationUrlAsync();

        Task<bool> IsGoogleConditionalAccessEnabledAsync();
    }
}
