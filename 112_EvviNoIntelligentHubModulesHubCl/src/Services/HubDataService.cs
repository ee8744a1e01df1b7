/*
 * Reads protobuf messages of type T from the single cache name fixed at construction. Get fetches
 * one entry by id, and GetAll asks for the whole cache as a list. Neither method catches
 * exceptions, so failures from the communication layer reach the caller unchanged.
 */
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.Hub.Sdk.Validation;
using System;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.Services
{
    public class HubDataService<T> : IHubDataService<T>
    where T : IMessage
    {
        private ILogger<HubDataService<T>> Logger { get; }
        private IHubClientPlatformCommunicationOperations HubClientPlatformCommunicationOperations { get; }

        private string CacheName { get; }

        public HubDataService(ILogger<HubDataService<T>> logger, IHubClientPlatformCommunicationOperations hubClientPlatformCommunicationOperations,string cacheName)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(hubClientPlatformCommunicationOperations, nameof(hubClientPlatformCommunicationOperations));
            Validator.ValidateString(cacheName, nameof(cacheName));

            Logger = logger;
            HubClientPlatformCommunicationOperations = hubClientPlatformCommunicationOperations;
            CacheName = cacheName;

        }

        public async Task<T> Get(string id)
        {
            return await HubClientPlatformCommunicationOperations.GetDataAsync<T>(CacheName, id).ConfigureAwait(false);
        }

        public async Task<List<T>> GetAll()
        {
            // Passes "*" as the key and asks for a List<T> rather than a single T, so the entries
            // come back together in one call.
            return await HubClientPlatformCommunicationOperations.GetDataAsync<List<T>>(CacheName, "*").ConfigureAwait(false);
        }
    }
}
