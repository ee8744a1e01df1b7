namespace EvviNo.Hub.Win32Agent.Enrollment.Business.PcRefresh
{
    using System.Threading.Tasks;

    public interface IPcRefreshHelper
    {
        Task<string> FetchAndSaveDmEnrollmentTokenAsync();
    }
}
