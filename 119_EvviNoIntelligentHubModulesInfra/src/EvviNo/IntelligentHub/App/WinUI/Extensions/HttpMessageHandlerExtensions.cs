/*
 * Walks a chain of DelegatingHandler objects through InnerHandler until it reaches a handler of
 * type HttpClientHandler. It throws InvalidBaseHandlerException on null input or when the chain
 * ends first.
 */
using System.Net.Http;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Exceptions;

namespace EvviNo.IntelligentHub.App.WinUI.Extensions
{
    public static class HttpMessageHandlerExtensions
    {
        public static HttpClientHandler GetBaseHttpClientHandler(this HttpMessageHandler handler)
        {
            if (handler == null)
            {
                throw new InvalidBaseHandlerException("Missing base HttpClientHandler");
            }

            // The check is an exact type match, so a subclass of HttpClientHandler is passed over.
            while (handler.GetType() != typeof(HttpClientHandler))
            {
                handler = (handler as DelegatingHandler)?.InnerHandler ?? throw new InvalidBaseHandlerException("Missing base HttpClientHandler");
            }

            return  handler as  HttpClientHandler;
        }
    }
}
