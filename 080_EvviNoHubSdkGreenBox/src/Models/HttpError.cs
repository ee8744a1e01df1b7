/*
 * Error entry that accepts more than one response shape: Error is an alias of Code, and
 * ErrorDescription and Description are aliases of Message. Whichever of these JSON keys appears
 * last sets the shared value, and serializing writes every alias again.
 */
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.Models;

public class HttpError
{
    [JsonProperty(PropertyName = "code")]
    public string Code { get; set; }

    [JsonProperty(PropertyName = "error")]
    public string Error
    {
        get => Code;
        set => Code = value;
    }

    [JsonProperty(PropertyName = "error_description")]
    public string ErrorDescription
    {
        get => Message;
        set => Message = value;
    }

    [JsonProperty(PropertyName = "description")]
    public string Description
    {
        get => Message;
        set => Message = value;
    }

    [JsonProperty(PropertyName = "message")]
    public string Message { get; set; }

    [JsonProperty(PropertyName = "parameters")]
    public string Parameters { get; set; }
}
