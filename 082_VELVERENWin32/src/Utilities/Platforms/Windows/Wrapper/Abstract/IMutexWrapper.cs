/*
 * Creates named mutexes, optionally reporting whether a new one was made, and releases or waits on
 * them, with or without a millisecond timeout.
 */
using System.Threading;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract
{
    public interface IMutexWrapper
    {
        Mutex Create(bool initiallyOwned, string name, out bool createdNew);

        Mutex Create(bool initiallyOwned, string name);

        void ReleaseMutex(Mutex mutex);

        bool WaitOne(Mutex mutex);

        bool WaitOne(Mutex mutex, int millisecondsTimeout);

    }
}
