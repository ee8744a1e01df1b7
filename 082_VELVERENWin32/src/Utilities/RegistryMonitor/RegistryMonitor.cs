using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace VELVEREN.Win32.Utilities.RegistryMonitor
{
    /// <summary>
    /// Watches one registry key and raises <see cref="RegistryChanged"/> when the key's values or
    /// subkeys change. The key is read again every <see cref="PollInterval"/>, which works wherever
    /// the registry can be read (also under Mono's own registry).
    /// </summary>
    public class RegistryMonitor : IRegistryMonitor
    {
        private readonly RegistryHive registryHive;
        private Timer timer;
        private string lastSnapshot;

        public RegistryMonitor(RegistryHive registryHive, string subKey)
        {
            this.registryHive = registryHive;
            this.RegistrySubName = subKey;
        }

        /// <inheritdoc />
        public event EventHandler RegistryChanged;

        /// <inheritdoc />
        public event ErrorEventHandler Error;

        /// <inheritdoc />
        public string RegistrySubName { get; set; }

        /// <summary>
        /// Gets or sets how often the key is read.
        /// </summary>
        public TimeSpan PollInterval { get; set; } = TimeSpan.FromSeconds(1);

        /// <inheritdoc />
        public void Start()
        {
            lock (this)
            {
                if (this.timer != null)
                {
                    return;
                }

                this.lastSnapshot = this.ReadSnapshot();
                this.timer = new Timer(_ => this.Poll(), null, this.PollInterval, this.PollInterval);
            }
        }

        /// <inheritdoc />
        public void Stop()
        {
            lock (this)
            {
                this.timer?.Dispose();
                this.timer = null;
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            this.Stop();
        }

        private void Poll()
        {
            string snapshot;
            try
            {
                snapshot = this.ReadSnapshot();
            }
            catch (Exception ex)
            {
                this.Error?.Invoke(this, new ErrorEventArgs(ex));
                return;
            }

            if (snapshot != this.lastSnapshot)
            {
                this.lastSnapshot = snapshot;
                this.RegistryChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private string ReadSnapshot()
        {
            using (var baseKey = RegistryKey.OpenBaseKey(this.registryHive, RegistryView.Default))
            using (var key = baseKey.OpenSubKey(this.RegistrySubName))
            {
                if (key == null)
                {
                    return string.Empty;
                }

                var values = key.GetValueNames().OrderBy(n => n).Select(n => n + "=" + Convert.ToString(key.GetValue(n)));
                var subKeys = key.GetSubKeyNames().OrderBy(n => n);
                return string.Join("\n", values) + "\n--\n" + string.Join("\n", subKeys);
            }
        }
    }
}
