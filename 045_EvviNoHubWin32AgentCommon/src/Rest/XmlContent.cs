/*
 * Wraps a string as an HTTP body sent as UTF-8 with content type application/xml.
 */
using System.Net.Http;
using System.Text;

namespace EvviNo.Hub.Win32Agent.Common.Rest
{
    public class XmlContent: StringContent
    {
        public XmlContent(string value) : base(value, Encoding.UTF8, "application/xml") { }
    }
}
