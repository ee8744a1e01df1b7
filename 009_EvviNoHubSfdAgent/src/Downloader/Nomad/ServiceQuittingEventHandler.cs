/*
 * Callback signature that receives the reason a service gives when it quits.
 */
using NomadReference;

namespace EvviNo.Hub.SfdAgent.Downloader.Nomad
{
    public delegate void ServiceQuittingEventHandler(SERVICE_QUIT_REASON reason);
}
