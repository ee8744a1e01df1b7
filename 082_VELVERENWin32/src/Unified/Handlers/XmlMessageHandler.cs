/*
 * Converts between server command XML and the agent's command objects. The acknowledgement and
 * check-in request bodies are built by filling a CommandRequest and serializing it with
 * ToXmlString. The first cmd element of a server response is read into a ProcessCommandEntity. The
 * methods share no state beyond the injected logger and capability helper.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities.DeviceCapability;
using VELVEREN.Win32.Utilities.Handlers;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace VELVEREN.Win32.Unified.Handlers
{
    /// <summary>
    /// Handler for processing XML messages in server communication.
    /// </summary>
    public class XmlMessageHandler : IMessageHandler
    {
        private readonly ILogger<XmlMessageHandler> logger;
        private readonly IDeviceCapabilityHelper deviceCapabilityHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlMessageHandler"/> class.
        /// </summary>
        /// <param name="logger">Logger instance.</param>
        /// <param name="deviceCapabilityHelper">Helper for getting device capabilities.</param>
        public XmlMessageHandler(ILogger<XmlMessageHandler> logger, IDeviceCapabilityHelper deviceCapabilityHelper)
        {
            this.logger = logger;
            this.deviceCapabilityHelper = deviceCapabilityHelper;
        }

        /// <inheritdoc />
        public string GetCommandProcessorAckData(string deviceUid, string status, string cmid)
        {
            // An acknowledgement sets only the device id, status and command id; the check-in
            // request below fills mode and capabilities instead.
            return new CommandRequest
            {
                DeviceUdid = deviceUid,
                Status = status,
                CommandId = cmid
            }.ToXmlString();
        }

        /// <inheritdoc />
        public ProcessCommandEntity GetCommandEntityFromResponseData(string response)
        {
            var cmdUdid = string.Empty;
            var cmdType = 0;
            var cmdParms = string.Empty;
            try
            {
                // Blank input returns a default entity without parsing.
                if (string.IsNullOrWhiteSpace(response))
                {
                    return new ProcessCommandEntity();
                }

                var xdocument = XDocument.Parse(response);
                // Descendants searches the whole document, so the first cmd element at any depth
                // is used and later ones are ignored. Likewise, only the first id and type under
                // it count.
                var cmdElement = xdocument.Descendants("cmd").FirstOrDefault();
                if (cmdElement != null)
                {
                    var idNode = cmdElement.Descendants("id")?.FirstOrDefault();
                    if (idNode != null)
                    {
                        cmdUdid = idNode.Value;
                    }

                    var typeNode = cmdElement.Descendants("type")?.FirstOrDefault();
                    if (typeNode != null)
                    {
                        // int.Parse throws on a non-numeric type. The catch below then returns a
                        // default entity, discarding an id already read.
                        cmdType = int.Parse(typeNode.Value);
                    }

                    // When any parms element exists, the payload is the XML of the whole cmd
                    // element, not just parms. Example:
                    // <cmd><id>X</id><type>5</type><parms/></cmd> gives CommandUdid "X",
                    // CommandType cast from 5, and that full string as CommandPayload. Without
                    // parms, the payload stays empty.
                    if (cmdElement.Descendants("parms")?.Any() == true)
                    {
                        cmdParms = cmdElement.ToString();
                    }
                }

                // With no cmd element, the entity still carries empty strings and type 0.
                return new ProcessCommandEntity
                {
                    CommandUdid = cmdUdid,
                    CommandPayload = cmdParms,
                    CommandType = (DeviceQueueCommandType)cmdType
                };
            }
            catch (Exception ex)
            {
                logger.LogError("{Exception}", ex);
            }

            return new ProcessCommandEntity();
        }

        /// <inheritdoc />
        public async Task<string> GetWebRequestAsync(string deviceudid, bool deviceModeCheckin = false)
        {
            // The capability bytes are sent Base64-encoded, and deviceModeCheckin picks Device or
            // User as the check-in mode.
            var deviceCapabilityCommand = await deviceCapabilityHelper.GetCapabilitiesAsync().ConfigureAwait(false);
            var data = new CommandRequest
            {
                DeviceUdid = deviceudid,
                Mode = deviceModeCheckin ? HubCheckinMode.Device.ToString() : HubCheckinMode.User.ToString(),
                DeviceCapabilities = Convert.ToBase64String(deviceCapabilityCommand)
            }.ToXmlString();

            return data;
        }
    }
}
