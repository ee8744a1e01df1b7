/*
 * Fetches the smart group UUIDs of one device from the UEM API and turns the HTTP outcome into a
 * result. Each response is timed and counted with its status code. Failures outside the
 * client-error category throw. A 404 or other client error becomes a failed result carrying an
 * empty set. A success is parsed into a set of UUIDs.
 */
using LanvaRen.UEM.DesiredStateManagement.Client;
using LanvaRen.UEM.DesiredStateManagement.Exception;
using LanvaRen.UEM.DesiredStateManagement.Result;
using LanvaRen.UEM.DesiredStateManagement.Result.Generic;
using LanvaRen.UEM.Telemetry;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace LanvaRen.UEM.DesiredStateManagement.Services.SmartGroup
{
  public class SmartGroupProvider : ISmartGroupProvider
  {
    private readonly IHttpClientFactory clientFactory;
    private readonly IMetricsPublisher metricsPublisher;
    private const string MdmSmartGroupApiUrl = "api/mdm/devices/{0}/smartgroups";

    public SmartGroupProvider(IHttpClientFactory clientFactory, IMetricsPublisher metricsPublisher)
    {
      this.clientFactory = clientFactory;
      this.metricsPublisher = metricsPublisher;
    }

    public async Task<Result<System.Collections.Generic.ISet<System.Guid>>> GetSmartGroupsAsync(Guid deviceUuid)
    {
      var client = this.clientFactory.CreateClient("UemApi");
      HttpResponseMessage response;
      using (metricsPublisher.StartNewTimer("smart-group-provider.timer", 1.0))
      {
        response = await client.GetAsync(string.Format(MdmSmartGroupApiUrl, deviceUuid)).ConfigureAwait(false);
        // Counted for every response, whatever its status; the failure counter below fires only on
        // errors that throw.
        metricsPublisher.IncrementCounter("smart-group-provider.count", 1, 1.0, $"http-status-code:{(int)response.StatusCode}");
      }
      // Takes ownership of the response so it is disposed on every exit below, including throws
      // and early returns.
      using var smartGroupsResponse = response;
      // Order matters: non-success codes outside the client-error category, e.g. 500 or 503, are
      // handled first, so later checks see only successes or client errors such as 400 or 404.
      if (!response.IsSuccessStatusCode && response.StatusCode.Category() != HttpStatusCodeCategory.ClientErrors)
      {
        metricsPublisher.IncrementCounter("smart-group-provider.failure-count", 1, 1.0, $"http-status-code:{(int)response.StatusCode}");
        var responseBody = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        throw new UemApiErrorException((int)response.StatusCode, responseBody);
      }
      if (response.StatusCode == HttpStatusCode.NotFound)
      {
        // A 404 means the device is unknown; callers still get an empty set, not null, with the
        // error.
        return Result<ISet<Guid>>.Fail(new System.Collections.Generic.HashSet<Guid>(), new ErrorInformation(ResultErrorCode.DeviceNotFound, ""));
      }
      if (!response.IsSuccessStatusCode)
      {
        // Any other client error, e.g. 400 or 403, reports Unknown.
        return Result<ISet<Guid>>.Fail(new System.Collections.Generic.HashSet<Guid>(), new ErrorInformation(ResultErrorCode.Unknown, ""));
      }

      var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
      // Expects a JSON array of objects carrying smart_group_uuid; other properties are ignored,
      // and an object lacking it yields Guid.Empty.
      System.Collections.Generic.IEnumerable<Guid> smartGroupUuids = JsonConvert.DeserializeAnonymousType(json, new[] { new { smart_group_uuid = Guid.Empty } })
                         .Select(x => x.smart_group_uuid);
      // The hash set drops repeats, so two entries with the same UUID yield one member.
      return Result<ISet<Guid>>.Ok(smartGroupUuids.ToImmutableHashSet());
    }
  }
}
