/*
 * Defines two string constants named HttpClient and NoRedirect.
 */
namespace EvviNo.Hub.Sdk.Http
{
    public static class BaseDelegatingHandlerFlag
    {
        public const string HttpClient = "HttpClient";

        public const string NoRedirect = "NoRedirect";
    }
}
