/*
 * Holds the device section of each request derived from BaseRequest. Its constructor fills every
 * property except Model, which some PrepareRequest factories set separately.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels
{
    public class Device
    {
        public string Identifier { get; set; }

        public int Type { get; set; }

        public string IsCompromised { get; set; }

        public string OsVersion { get; set; }

        public string Serial { get; set; }

        public string IMEI { get; set; }

        public string Sid { get; set; }

        public string Model { get; set; }
    }
}
