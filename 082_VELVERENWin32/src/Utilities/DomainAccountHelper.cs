using System;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.Utilities
{
    public interface IDomainAccountHelper
    {
        /// <summary>True when the device is joined to an on-premises AD domain.</summary>
        bool IsDeviceDomainJoined();

        /// <summary>Reads the on-premises AD join state; false when it could not be read.</summary>
        bool TryGetOnPremAdJoinedStatus(out bool isOnPremAdJoined);

        /// <summary>Reads the Azure AD join state; false when it could not be read.</summary>
        bool TryGetAADJoinedStatus(out bool isAzureAdJoined);
    }

    /// <summary>
    /// Domain join state of the device, read through netapi32.
    /// </summary>
    public class DomainAccountHelper : IDomainAccountHelper
    {
        private const int NetSetupDomainName = 3;
        private const int DsregDeviceJoin = 1;

        private readonly ILogger<DomainAccountHelper> logger;

        public DomainAccountHelper(ILogger<DomainAccountHelper> logger)
        {
            this.logger = logger;
        }

        public bool IsDeviceDomainJoined()
        {
            return TryGetOnPremAdJoinedStatus(out var isJoined) && isJoined;
        }

        public bool TryGetOnPremAdJoinedStatus(out bool isOnPremAdJoined)
        {
            isOnPremAdJoined = false;
            try
            {
                var status = NetGetJoinInformation(null, out var nameBuffer, out var joinStatus);
                if (nameBuffer != IntPtr.Zero)
                {
                    NetApiBufferFree(nameBuffer);
                }

                if (status != 0)
                {
                    logger.LogError("NetGetJoinInformation failed with {status}", status);
                    return false;
                }

                isOnPremAdJoined = joinStatus == NetSetupDomainName;
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to read the domain join state.");
                return false;
            }
        }

        public bool TryGetAADJoinedStatus(out bool isAzureAdJoined)
        {
            isAzureAdJoined = false;
            try
            {
                var status = NetGetAadJoinInformation(null, out var joinInfo);
                if (status != 0)
                {
                    logger.LogError("NetGetAadJoinInformation failed with {status}", status);
                    return false;
                }

                if (joinInfo != IntPtr.Zero)
                {
                    // joinType is the first field of DSREG_JOIN_INFO.
                    isAzureAdJoined = Marshal.ReadInt32(joinInfo) == DsregDeviceJoin;
                    NetFreeAadJoinInformation(joinInfo);
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to read the Azure AD join state.");
                return false;
            }
        }

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetGetJoinInformation(string server, out IntPtr nameBuffer, out int bufferType);

        [DllImport("netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr buffer);

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetGetAadJoinInformation(string tenantId, out IntPtr joinInfo);

        [DllImport("netapi32.dll")]
        private static extern void NetFreeAadJoinInformation(IntPtr joinInfo);
    }
}
