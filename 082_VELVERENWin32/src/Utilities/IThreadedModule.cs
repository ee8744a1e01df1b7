using System.Threading;

namespace VELVEREN.Win32.Utilities
{
    public interface IThreadedModule
    {
        bool WaitForComplete(int timeout = -1);

        void Start(CancellationToken cancellation);

        void Abort();
    }
}
