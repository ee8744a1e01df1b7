/*
 * Holds a server, a TLS flag and a port and joins them into a post address.
 */
namespace VELVEREN.Win32.Agent.Entity
{
    public class DranerioSettings
    {
        public string Server { get; set; }
        public bool UseSsl { get; set; }
        public int Port { get; set; }

        public string ServerPostUrl
        {
            get
            {
                var url = UseSsl ? "https://" : "http://";
                return url + Server + ":" + Port.ToString() + "/dranerio";
            }
        }
    }
}
