/*
 * Reads a reboot count from a BitLocker suspend/resume command payload, taken from the value
 * attribute of cmd/parms/rebootCount.
 */
using System.Xml.Linq;
namespace VELVEREN.Win32.NortaRia.CommandHandlers.Parsers
{
    public class BitLockerSuspendResumeXmlParser
    {
        private const string CMD = "cmd";
        private const string PARMS = "parms";
        private const string REBOOT_COUNT = "rebootCount";

        public bool GetSettingRebootCount(string payloadXml, out uint rebootCount)
        {
            // XDocument.Parse throws on null or malformed XML, while a missing cmd root, parms or
            // rebootCount element makes this chain yield null.
            XElement rebootElement = XDocument.Parse(payloadXml)
                                                      ?.Element(CMD)
                                                      ?.Element(PARMS)
                                                      ?.Element(REBOOT_COUNT);

            rebootCount = 0;
            if (rebootElement != null)
            {
                // value="2" gives true and 2, while a missing attribute or a negative, non-numeric
                // or too large value gives false and leaves 0.
                if (uint.TryParse(rebootElement.Attribute("value")?.Value, out rebootCount))
                {
                    return true;
                }
            }
            return false;
        }

    }
}
