/*
 * System.Text.Json converter that stores an IpV4 as a JSON string: reading hands the token's
 * string to IpV4.Parse and writing emits ToString, so Parse must accept that text to round-trip.
 */
using LanvaRen.UEM.Primitives;
using System.Text.Json.Serialization;



namespace LanvaRen.UEM.RulesEngine.JsonConverters
{

    public class Ipv4Converter : JsonConverter<IpV4>
    {

        public override IpV4 Read(ref System.Text.Json.Utf8JsonReader reader, System.Type typeToConvert, System.Text.Json.JsonSerializerOptions options)
        {
            return IpV4.Parse(reader.GetString());
        }

        public override void Write(System.Text.Json.Utf8JsonWriter writer, IpV4 val, System.Text.Json.JsonSerializerOptions options)
        {
            writer.WriteStringValue(val.ToString());
        }
    }
}
