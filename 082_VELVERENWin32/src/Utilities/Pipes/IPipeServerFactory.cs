/*
 * Hands out pipe server instances, with a separate getter for single-message servers.
 */
namespace VELVEREN.Win32.Utilities.Pipes
{
    public interface IPipeServerFactory
    {
        IPipeServer GetPipeServer();

        IPipeServer GetPipeServerForSingleMessage();
    }
}
