using System.Threading;

namespace VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract
{
    public class MutexWrapper : IMutexWrapper
    {
        public Mutex Create(bool initiallyOwned, string name, out bool createdNew) => new Mutex(initiallyOwned, name, out createdNew);

        public Mutex Create(bool initiallyOwned, string name) => new Mutex(initiallyOwned, name);

        public void ReleaseMutex(Mutex mutex) => mutex.ReleaseMutex();

        public bool WaitOne(Mutex mutex) => mutex.WaitOne();

        public bool WaitOne(Mutex mutex, int millisecondsTimeout) => mutex.WaitOne(millisecondsTimeout);
    }
}
