/*
 * Holds the header section that BaseRequest attaches to each request: protocol and language values
 * plus the session ID.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels
{
    public class Header
    {
        public int ProtocolRevision { get; set; }

        public string Language { get; set; }

        public int Mode { get; set; }

        public string SessionId { get; set; }

        public int App { get; set; }
    }
}
