/*
 * Security modes numbered 0 to 3: none, password, Windows, thread token.
 */
namespace EvviNo.Hub.SfdAgent.Downloader.Adaptiva
{
    internal enum Security
    {
        None = 0,

        Password = 1,

        Windows = 2,

        ThreadToken = 3
    }
}
