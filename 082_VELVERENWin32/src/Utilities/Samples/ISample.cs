using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.Samples
{
    public interface ISample
    {
        /// <summary>
        /// This would send the sample
        /// </summary>
        Task<bool> SendSampleAsync();
    }
}
