/*
 * Process-wide cache front end that passes every table lookup and drop to an ICacheProvider made
 * by the configured factory. When the factory's settings ask to keep the connection open, one
 * shared Provider is reused for every call. It is created on first use, recreated whenever it has
 * been disposed, and called with a null connection. Otherwise each call makes a fresh provider and
 * passes that provider's own Connection. SetProviderFactory must come before any other call,
 * because every cache method dereferences ProviderFactory.
 */
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api.DataCache;

namespace EvviNo.Hub.Sdk.ClientPlatform.Host.DataCache
{
    public class CacheManager
            : ICacheManager
    {
        /// <summary>
        /// Null until a factory is set, because it reads through ProviderFactory.
        /// </summary>
        public ICacheFileDbSettings Settings
        {
            get
            {
                return ProviderFactory?.Settings;
            }
        }

        /// <summary>
        /// Chooses between the shared-provider path and the per-call path; it is false when no
        /// factory or no settings exist, so the per-call path is then taken.
        /// </summary>
        private bool keepOpen
        {
            get
            {
                return Settings?.KeepOpen ?? false;
            }
        }

        /// <summary>
        /// Lazy builds the single instance on the first read of Instance, and the private
        /// constructor keeps it the only one.
        /// </summary>
        private static readonly System.Lazy<CacheManager> _instance = new System.Lazy<CacheManager>(() => new CacheManager());

        public static ICacheManager Instance
        {
            get { return _instance.Value; }
        }

        private CacheManager()
        {
        }

        public ICacheProvider Provider { get; private set; }

        public ICacheProviderFactory ProviderFactory { get; private set; }

        /// <summary>
        /// Returns the singleton, which is this same object, so calls can be chained, e.g.
        /// Instance.SetProviderFactory(f).GetCache("x"). Replacing the factory leaves an already
        /// open Provider as it is.
        /// </summary>
        public ICacheManager SetProviderFactory(ICacheProviderFactory providerFactory)
        {
            this.ProviderFactory = providerFactory;
            return CacheManager.Instance;
        }

        public void CloseProvider()
        {
            if (!this.Provider.IsDisposed())
            {
                this.Provider?.Dispose();
            }
            // Clearing the field makes the next keep-open call build a new provider from the
            // factory.
            this.Provider = null;
        }

        public int DropCache(string name)
        {
            // Keep-open path: reuse the shared provider, creating it only when it reports
            // disposed, and pass null instead of a connection.
            if (keepOpen)
            {
                if (this.Provider.IsDisposed())
                {
                    this.Provider = this.ProviderFactory.CreateProvider(false);
                }
                return this.Provider.DropCache(name, null);
            }

            // Per-call path: this provider lives only for this one drop and is disposed when the
            // method returns.
            using (var provider = this.ProviderFactory.CreateProvider(false))
            {
                return provider.DropCache(name, provider.Connection);
            }
        }

        public async Task<int> DropCacheAsync(string name)
        {
            if (keepOpen)
            {
                if (this.Provider.IsDisposed())
                {
                    this.Provider = this.ProviderFactory.CreateProvider(false);
                }
                return await this.Provider.DropCacheAsync(name, null).ConfigureAwait(false);
            }

            // The provider is disposed once the task has finished.
            using (var provider = this.ProviderFactory.CreateProvider(false))
            {
                return await provider.DropCacheAsync(name, provider.Connection).ConfigureAwait(false);
            }
        }

        public ICacheTable GetCache(string name, bool create = true)
        {
            if (keepOpen)
            {
                if (this.Provider.IsDisposed())
                {
                    this.Provider = this.ProviderFactory.CreateProvider(false);
                }
                return this.Provider.GetCache(name, create, null);
            }

            // This per-call provider is not placed in a using block; only the table it builds with
            // its own Connection is returned.
            var provider = this.ProviderFactory.CreateProvider(false);
            return provider.GetCache(name, create, provider.Connection);
        }

        public Task<ICacheTable> GetCacheAsync(string name, bool create = true)
        {
            if (keepOpen)
            {
                if (this.Provider.IsDisposed())
                {
                    this.Provider = this.ProviderFactory.CreateProvider(false);
                }
                // The provider's task is returned as it is, without being awaited here.
                return this.Provider.GetCacheAsync(name, create, null);
            }

            var provider = this.ProviderFactory.CreateProvider(false);
            return provider.GetCacheAsync(name, create, provider.Connection);
        }

        public void DropAll(bool dropHostOnlyTables = false)
        {
            if (keepOpen)
            {
                if (this.Provider.IsDisposed())
                {
                    this.Provider = this.ProviderFactory.CreateProvider(false);
                }
                this.Provider.DropAll(dropHostOnlyTables, null);
            }
            else
            {
                using (var provider = this.ProviderFactory.CreateProvider(false))
                {
                    provider.DropAll(dropHostOnlyTables, provider.Connection);
                }
            }

            // Runs after the tables are dropped in either mode, so CertUtils.Instance is reset
            // only once the host-only tables have been removed.
            if (dropHostOnlyTables)
            {
                CertUtils.Instance.Reset();
            }
        }

        public async Task DropAllAsync(bool dropHostOnlyTables = false)
        {
            if (keepOpen)
            {
                if (this.Provider.IsDisposed())
                {
                    this.Provider = this.ProviderFactory.CreateProvider(false);
                }
                await this.Provider.DropAllAsync(dropHostOnlyTables, null).ConfigureAwait(false);
            }
            else
            {
                using (var provider = this.ProviderFactory.CreateProvider(false))
                {
                    await provider.DropAllAsync(dropHostOnlyTables, provider.Connection).ConfigureAwait(false);
                }
            }

            // Runs only after the awaited drop completes; if the drop throws, the reset is
            // skipped.
            if (dropHostOnlyTables)
            {
                CertUtils.Instance.Reset();
            }
        }
    }
}
