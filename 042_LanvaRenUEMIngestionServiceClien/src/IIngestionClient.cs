using LanvaRen.UEM.IngestionService.Client.Request;
using LanvaRen.UEM.IngestionService.Client.Response;
using System.Threading;
using System.Threading.Tasks;

namespace LanvaRen.UEM.IngestionService.Client
{
    /// <summary>
    /// An interface for the IngestionClient class
    /// </summary>
    public interface IIngestionClient
    {
        /// <summary>
        /// The API calls for batching requests to service: POST({version}, SubGroup EndPoint) 
        /// </summary>
        /// <param name="bulkRequest"></param>
        /// <param name="cancellationToken"></param>
        /// <returns> IngestionBulkResponse</returns>
        Task<IngestionBulkResponse> PostBulkAsync<TMessage>(IngestionBulkRequest<TMessage> bulkRequest, CancellationToken cancellationToken);
    }
}
