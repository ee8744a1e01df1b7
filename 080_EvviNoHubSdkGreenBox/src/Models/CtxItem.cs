/*
 * One element of the JSON array held in a token's ctx string, as parsed by JsonWebToken.Load.
 */
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.Models;

public class CtxItem
{
    [JsonProperty(PropertyName = "mtd")]
    public string Mtd { get; set; }

    [JsonProperty(PropertyName = "iat")]
    public int Iat { get; set; }

    [JsonProperty(PropertyName = "id")]
    public int Id { get; set; }
}
