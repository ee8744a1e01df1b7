/*
 * Declares one asynchronous call that sends baseline samples for a named source, with a hash check
 * that is off unless requested.
 */
namespace VELVEREN.Win32.BaselineGPO.Interface
{
    public interface IBaselineSampleV2Reporter
    {
        Task SendBaselineSamples(string source, bool checkForHash = false);
    }
}
