using System.Net;

namespace LanvaRen.UEM.DesiredStateManagement.APIClient.Client
{
    /// <summary>
    /// The part of an API response that does not depend on the data type; the exception factory reads it.
    /// </summary>
    public interface IApiResponse
    {
        /// <summary>The HTTP status code of the response.</summary>
        HttpStatusCode StatusCode { get; }

        /// <summary>The response body as received.</summary>
        string RawContent { get; }
    }

    /// <summary>
    /// An API response with its status, raw body and the body deserialized to <typeparamref name="T"/>.
    /// </summary>
    public class ApiResponse<T> : IApiResponse
    {
        public ApiResponse(HttpStatusCode statusCode, T data, string rawContent)
        {
            StatusCode = statusCode;
            Data = data;
            RawContent = rawContent;
        }

        public HttpStatusCode StatusCode { get; }

        /// <summary>The deserialized body of a successful response, else the default of T.</summary>
        public T Data { get; }

        public string RawContent { get; }
    }
}
