/*
 * Declares a single Subscribe call for observing sync message requests.
 */
namespace EvviNo.Hub.Win32Agent.DSM
{
    public interface ISyncMessageRequestObserver
    {
        void Subscribe();
    }
}
