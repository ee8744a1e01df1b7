/*
 * Shows a push message from a command payload as a message in a Windows session, through the Win32
 * WTSSendMessage call. ProcessCommandAsync reads the text of the cmd/parms element from the XML
 * payload and passes it to SendPushMessage, which throws when the call fails. Parse errors, a
 * missing element and send failures all give a result without SUCCESS; only a completed send gives
 * SUCCESS.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.ProjectResources;
using Microsoft.Extensions.Logging;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public class PushMessageHandler : ICommandHandler
    {
        private readonly ILogger<PushMessageHandler> logger;

        [DllImport("wtsapi32.dll", SetLastError = true)]
        static private extern bool WTSSendMessage(IntPtr hServer, [MarshalAs(UnmanagedType.I4)] int sessionId, String pTitle, [MarshalAs(UnmanagedType.U4)] int titleLength, String pMessage, [MarshalAs(UnmanagedType.U4)] int messageLength, [MarshalAs(UnmanagedType.U4)] int style, [MarshalAs(UnmanagedType.U4)] int timeout, [MarshalAs(UnmanagedType.U4)] out int pResponse, bool bWait);

        public PushMessageHandler(ILogger<PushMessageHandler> logger)
        {
            this.logger = logger;
        }

        public Task<ExecutionResult> ProcessCommandAsync(ProcessCommandEntity commandDetails)
        {
            try
            {
                // A missing cmd or parms element yields null, which throws in SendPushMessage when
                // its Length is read.
                SendPushMessage(XDocument.Parse(commandDetails.CommandPayload).Element("cmd")?.Element("parms")?.Value);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to process send push message command");
                return Task.FromResult(new ExecutionResult());
            }

            return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.SUCCESS });
        }

        private void SendPushMessage(string pushMessage)
        {
            logger.LogDebug("Sending Push Message.");

            // Session 1 is used by default; when the OS version reads 5.1, -1 is passed instead.
            var sessionId = 1;

            if (Environment.OSVersion.Version.Major + "." + Environment.OSVersion.Version.Minor == "5.1")
            {
                sessionId = -1;
            }

            GlobalizationResource globalizationResource = new GlobalizationResource();
            // IntPtr.Zero targets the local server. With bWait true and timeout 0, the call blocks
            // until the user responds, and the response value is not used. On failure, the last
            // Win32 error code goes into the exception message.
            if (!WTSSendMessage(IntPtr.Zero, sessionId, globalizationResource.GetString("LanvarenNotification"), globalizationResource.GetString("LanvarenNotification").Length, pushMessage, pushMessage.Length, 0x00000001, 0, out int response, true))
            {
                throw new InvalidOperationException("WTSSendMessage failed with error " + Marshal.GetLastWin32Error());
            }

            logger.LogDebug("SendPushMessage has been triggered successfully.");
        }
    }
}
