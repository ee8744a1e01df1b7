/*
 * Holds the service provider that Main stores after building the container.
 */
namespace VELVEREN.WinPC.Updater
{
    using System;

    internal static class ServiceProviderHandle
    {
        public static IServiceProvider ServiceProvider { get; set; }
    }
}
