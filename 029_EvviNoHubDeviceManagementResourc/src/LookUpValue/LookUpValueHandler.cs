/*
 * Resolves requested lookup names to values by reading the local cache first and falling back to a
 * server refresh that also rewrites the cache. GetLookUpValueAsync asks GetLookUpFromDb for every
 * name, and only if a name is missing does it call UpdateLookUpValuesAsync. That method pulls the
 * full set through the query provider and saves it through the value provider. Results are all or
 * nothing: a caller gets either a value for every requested name or an empty dictionary.
 */
namespace EvviNo.Hub.DeviceManagementResources.LookUpValue
{
    using System;
    using System.Linq;
    using Core.Model;
    using Core.Provider;
    using Microsoft.Extensions.Logging;
    using System.Threading.Tasks;
    using EvviNo.Hub.Win32Agent.Common.Util;
    using System.Collections.Generic;

    public class LookUpValueHandler : ILookUpValueHandler
    {
        #region private variables

        private readonly ILookUpValueProvider lookUpValueProvider;
        private readonly ILogger<LookUpValueHandler> logger;
        private readonly ILookUpQueryProvider lookUpQueryProvider;

        #endregion

        public LookUpValueHandler(ILookUpValueProvider lookUpValueProvider,
            ILogger<LookUpValueHandler> logger, ILookUpQueryProvider lookUpQueryProvider)
        {
            Enforce.NotNull(lookUpValueProvider, nameof(lookUpValueProvider));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(lookUpQueryProvider, nameof(lookUpQueryProvider));
            this.lookUpValueProvider = lookUpValueProvider;
            this.logger = logger;
            this.lookUpQueryProvider = lookUpQueryProvider;
        }

        /// <summary>
        /// Example: for names A and B, suppose the cache lacks B and the server returns A→x and
        /// B→B. B is rejected because its value equals its name, so the result is empty rather than
        /// holding only A.
        /// </summary>
        public async Task<IReadOnlyDictionary<string, string>> GetLookUpValueAsync(IList<string> lookups)
        {
            bool isLookUpAvailable = true;
            (bool success, var lookUpdictionary) = await GetLookUpFromDb(lookups).ConfigureAwait(false);
            if (!success)
            {
                // update the look up dictionary 
                logger.LogInformation("Refreshing the look up values");
                var response = await UpdateLookUpValuesAsync().ConfigureAwait(false);
                foreach (string item in lookups)
                {
                    // check if look up available in server
                    if (response.TryGetValue(item, out var value) && !string.IsNullOrWhiteSpace(value) && !string.Equals(item, value))
                    {
                        // The indexer is used instead of Add because the dictionary from the cache
                        // read can already hold some of these names.
                        lookUpdictionary[item] = value;
                    }
                    else
                    {
                        isLookUpAvailable = false;
                        logger.LogInformation("LookUpValue for lookup {item}, cannot be found.", item);
                    }
                }

                if (!isLookUpAvailable)
                {
                    // Clearing here keeps the all-or-nothing rule on the server path as well.
                    lookUpdictionary.Clear();
                }
            }

            return lookUpdictionary;
        }

        /// <summary>
        /// Fetches every lookup from the server and writes them to the cache. A failure in either
        /// step is logged, not thrown, so callers get the fetched set if the fetch succeeded and an
        /// empty dictionary otherwise.
        /// </summary>
        public async Task<IReadOnlyDictionary<string, string>> UpdateLookUpValuesAsync()
        {
            logger.LogDebug("Refreshing look up values from Uem");
            IReadOnlyDictionary<string, string> lookUpDictionary = new Dictionary<string, string>();
            try
            {
                lookUpDictionary = await this.lookUpQueryProvider.GetLookUpValuesAsync();
                var lookUpList = new List<LookUpValueModel>();
                // An empty server answer skips the save, so a failed fetch never pushes an empty
                // list into the cache.
                if (lookUpDictionary != null && lookUpDictionary.Any())
                {
                    lookUpList.AddRange(lookUpDictionary.Select(item => new LookUpValueModel() { Name = item.Key, Value = item.Value }));
                    await this.lookUpValueProvider.SaveLookUpValueAsync(lookUpList).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to refresh the lookup value from server, Reason : {ex}", ex);
            }

            return lookUpDictionary;
        }

        /// <summary>
        /// Returns true only when the cache returned a non-empty set containing every requested
        /// name, and then the dictionary holds all of their values. A missing name, an empty cache
        /// or an exception gives false. An empty name list with a non-empty cache gives true and an
        /// empty dictionary.
        /// </summary>
        private async Task<(bool, Dictionary<string, string>)> GetLookUpFromDb(ICollection<string> lookUpList)
        {
            bool isLookUpInCache = true;
            var lookUpDictionary = new Dictionary<string, string>();
            try
            {
                var response = await this.lookUpValueProvider.GetAllLookupsAsync(lookUpList).ConfigureAwait(false);
                if (response != null && response.Any())
                {
                    foreach (var item in lookUpList)
                    {
                        if (!response.TryGetValue(item, out _))
                        {
                            isLookUpInCache = false;
                            lookUpDictionary.Clear();
                            logger.LogInformation("LookUpValue for lookup {item}, cannot be found.", item);
                        }
                        else 
                        {
                            lookUpDictionary.Add(item, response[item]);
                        }
                    }
                }
                else
                {
                    isLookUpInCache = false;
                }
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to get lookup value from the database reason {ex}", ex);
                isLookUpInCache = false;
            }

            return (isLookUpInCache, lookUpDictionary);
        }
    }
}
