/*
 * Holds the string constant that names the DeviceServices delegating-handler flag.
 */
namespace EvviNo.Hub.Sdk.Console.Http;

public static class ConsoleDelegatingHandlerFlag
{
    public const string DeviceServices = "DeviceServices";
}
