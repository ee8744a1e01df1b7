/*
 * Builds the plist-style XML body for the final enrollment step by hand-assembling a string. The
 * two public entry points differ only in what they pass to the shared builder. The challenge
 * variant puts the session ID into the CHALLENGE entry and sends no capabilities or architecture.
 * The non-challenge variant leaves CHALLENGE empty and may add CAPABILITIES and
 * PROCESSORARCHITECTURE entries. Device name, UDID and product text go through
 * SecurityElement.Escape, so XML special characters become entities.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels
{
    using EvviNo.Hub.Win32Agent.Common.Const;
    using System;
    using System.Security;
    using System.Text;

    /// <summary>
    /// Enrollment final request
    /// </summary>
    public static class FinalRequest
    {
        /// <summary>
        /// Get XML for final request step
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        /// <param name="product">Organization</param>
        /// <returns>XML</returns>
        public static string GetXmlForChallengePhase(string deviceUid, string sessionId, string product)
        {
            return GetXml(true, deviceUid, sessionId, null, null, product);
        }

        /// <summary>
        /// Get XML for final request step
        /// </summary>
        /// <param name="deviceUid">Device UID</param>
        /// <param name="sessionId">Session ID</param>
        /// <param name="deviceCapabilities">Device capabilities Byte array</param>
        /// <param name="processorArchitecture">Processor Architecture</param>
        /// <param name="product">Organization</param>
        /// <returns>XML</returns>
        public static string GetXmlForNonChallengePhase(string deviceUid, string sessionId, byte[] deviceCapabilities, string processorArchitecture, string product)
        {
            return GetXml(false, deviceUid, sessionId, deviceCapabilities, processorArchitecture, product);
        }

        /// <summary>
        /// Appends keys in a fixed order. OSVERSION, VERSION, PLATFORM, DEVICENAME, UDID, PRODUCT,
        /// ACCESSRIGHTS and CHALLENGE are always present, and the optional keys follow them. Some
        /// fragments start with spaces, which become whitespace between elements inside the dict.
        /// </summary>
        private static string GetXml(bool isChallenge, string deviceUid, string sessionId, byte[] deviceCapabilities, string processorArchitecture, string product)
        {
            var xmlData = new StringBuilder();
            xmlData.Append("<plist version=\"1.0\">");
           
            xmlData.Append("<dict>");
            xmlData.Append(" <key>OSVERSION</key>");
            xmlData.Append("<string>" + WinAgentConstants.OsVersion + "</string>");
            xmlData.Append("<key>VERSION</key>");
            xmlData.Append("<string>7.0.0</string>");
            xmlData.Append(" <key>PLATFORM</key>");
            xmlData.Append("<string>12</string>");
            xmlData.Append(" <key>DEVICENAME</key>");
            xmlData.Append("<string>" + SecurityElement.Escape(WinAgentConstants.DeviceName) + "</string>");
            xmlData.Append(" <key>UDID</key>");
            xmlData.Append("<string>" + SecurityElement.Escape(deviceUid) + "</string>");
            xmlData.Append(" <key>PRODUCT</key>");
            xmlData.Append("<string>" + SecurityElement.Escape(product) + "</string>");
            xmlData.Append("<key>ACCESSRIGHTS</key>");
            xmlData.Append("<string>4096</string>");
            xmlData.Append(" <key>CHALLENGE</key>");
            // CHALLENGE is always written so the key is never missing. In the non-challenge case
            // it becomes an empty string element.
            if (isChallenge)
            {
                xmlData.Append("<string>" + sessionId + "</string>");
            }
            else
            {
                xmlData.Append("<string>" + string.Empty + "</string>");
            }

            // A null or empty capability array leaves the key out entirely. Otherwise the bytes
            // are Base64 encoded; for example, the three bytes 1, 2, 3 become AQID.
            if (deviceCapabilities != null && deviceCapabilities.Length > 0)
            {
                xmlData.Append("  <key>CAPABILITIES</key>");
                xmlData.Append("<string>" + Convert.ToBase64String(deviceCapabilities) + "</string>");
            }

            // The architecture entry is skipped for null, empty or whitespace-only values.
            if (!string.IsNullOrWhiteSpace(processorArchitecture))
            {
                xmlData.Append(" <key>PROCESSORARCHITECTURE</key>");
                xmlData.Append("<string>" + processorArchitecture + "</string>");
            }

            xmlData.Append("</dict>");
            xmlData.Append("</plist>");

            return xmlData.ToString();
        }
    }
}
