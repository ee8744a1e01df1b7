using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Http.Extension;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Http.DelegatingHandlers
{
    /// <summary>
    /// Represents a helper that includes helper methods which consumes the <see cref="HttpResponseMessage"/>.
    /// </summary>
    public interface IGreenBoxDelegatingHandlerHelper
    {
        /// <summary>
        /// Add or Update the cookie container from a dictionary of cookies. If a cookie already exists with the same name
        /// The values will be replaced by the ones in the new dictionary.
        /// NOTE: The cookies not in the new dictionary are not touched.
        /// </summary>
        /// <param name="baseHandler">The base HTTP message handler</param>
        /// <param name="requestUri">The request URI</param>
        /// <param name="cookies">A dictionary of name-value cookies</param>
        void AddOrUpdateCookieContainer(HttpClientHandler baseHandler, Uri requestUri, Dictionary<string, string> cookies);

        /// <summary>
        /// Add or Updates the RAW cookie header for a request.
        /// NOTE: This method finds if a cookie header exists in the request and appends the cookie value.
        /// It doesn't destroy/replace any cookie values other than the relevant cookie name. It also ignores casing.
        /// For e.g. It ignores values chocolate chip and CHOCOLATE CHIP.
        /// If a cookie with the same name already exists, then the new value is appended into the cookie header
        /// using a semi-colon and delimited further which means that cookie value pairs can never be duplicated.
        /// </summary>
        /// <param name="request">An instance of <see cref="HttpRequestMessage"/> to amend the cookies.</param>
        /// <param name="cookies">A dictionary of cookie name value pairs.</param>
        void AddOrUpdateRawCookieHeader(HttpRequestMessage request, Dictionary<string, string> cookies);

        /// <summary>
        /// Given a response, it reads the Set Cookie header value and amends the baseHandler's internal cookie header.
        /// This works exactly like the HttpBrowser's AddSetCookieHeaders method but cannot be used always.
        /// </summary>
        /// <param name="baseHandler">The HttpClientHandler that is used to make http calls</param>
        /// <param name="response">The reponse to to read from</param>
        Task HandleResponseAsync(HttpClientHandler baseHandler, HttpResponseMessage response);
    }
}
