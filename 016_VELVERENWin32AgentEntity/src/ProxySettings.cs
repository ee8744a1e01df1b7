/*
 * Holds a proxy server, port, user name and password, all as strings.
 */
namespace VELVEREN.Win32.Agent.Entity
{
    public class ProxySettings
    {
        /// <summary>
        /// All four start as empty strings, so a new instance has no null fields until a caller
        /// assigns one.
        /// </summary>
        public ProxySettings()
        {
            this.ServerAddress = string.Empty;
            this.PortNumber = string.Empty;
            this.UserName = string.Empty;
            this.Password = string.Empty;
        }

        public string ServerAddress { get; set; }
        public string PortNumber { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
