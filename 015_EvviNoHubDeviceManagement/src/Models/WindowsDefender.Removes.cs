#pragma warning disable 1591

namespace EvviNo.Hub.Device.Management.Models
{
    using Microsoft.Management.Infrastructure;

    public partial class WindowsDefender : IWindowsDefender, IReportToConsole
    {
        public uint RemoveEngineUpdatesChannel(bool engineUpdatesChannel)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "EngineUpdatesChannel",
                        engineUpdatesChannel,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveExclusionExtension(string[] exclusionExtension)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "ExclusionExtension",
                        exclusionExtension,
                        CimType.StringArray,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveExclusionIpAddress(string[] exclusionIpAddress)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "ExclusionIpAddress",
                        exclusionIpAddress,
                        CimType.StringArray,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveExclusionPath(string[] exclusionPath)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "ExclusionPath",
                        exclusionPath,
                        CimType.StringArray,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveExclusionProcess(string[] exclusionProcess)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "ExclusionProcess",
                        exclusionProcess,
                        CimType.StringArray,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveForce(bool force)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "Force",
                        force,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveForceUseProxyOnly(bool forceUseProxyOnly)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "ForceUseProxyOnly",
                        forceUseProxyOnly,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveHighThreatDefaultAction(bool highThreatDefaultAction)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "HighThreatDefaultAction",
                        highThreatDefaultAction,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveLowThreatDefaultAction(bool lowThreatDefaultAction)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "LowThreatDefaultAction",
                        lowThreatDefaultAction,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveMAPSReporting(bool mAPSReporting)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "MAPSReporting",
                        mAPSReporting,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveMeteredConnectionUpdates(bool meteredConnectionUpdates)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "MeteredConnectionUpdates",
                        meteredConnectionUpdates,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveModerateThreatDefaultAction(bool moderateThreatDefaultAction)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "ModerateThreatDefaultAction",
                        moderateThreatDefaultAction,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemovePlatformUpdatesChannel(bool platformUpdatesChannel)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "PlatformUpdatesChannel",
                        platformUpdatesChannel,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveProxyBypass(bool proxyBypass)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "ProxyBypass",
                        proxyBypass,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveProxyPacUrl(bool proxyPacUrl)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "ProxyPacUrl",
                        proxyPacUrl,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveProxyServer(bool proxyServer)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "ProxyServer",
                        proxyServer,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemovePUAProtection(bool pUAProtection)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "PUAProtection",
                        pUAProtection,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveQuarantinePurgeItemsAfterDelay(bool quarantinePurgeItemsAfterDelay)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "QuarantinePurgeItemsAfterDelay",
                        quarantinePurgeItemsAfterDelay,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveRandomizeScheduleTaskTimes(bool randomizeScheduleTaskTimes)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "RandomizeScheduleTaskTimes",
                        randomizeScheduleTaskTimes,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveRealTimeScanDirection(bool realTimeScanDirection)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "RealTimeScanDirection",
                        realTimeScanDirection,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveRemediationScheduleDay(bool remediationScheduleDay)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "RemediationScheduleDay",
                        remediationScheduleDay,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveRemediationScheduleTime(bool remediationScheduleTime)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "RemediationScheduleTime",
                        remediationScheduleTime,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveReportingAdditionalActionTimeOut(bool reportingAdditionalActionTimeOut)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "ReportingAdditionalActionTimeOut",
                        reportingAdditionalActionTimeOut,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveReportingCriticalFailureTimeOut(bool reportingCriticalFailureTimeOut)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "ReportingCriticalFailureTimeOut",
                        reportingCriticalFailureTimeOut,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveReportingNonCriticalTimeOut(bool reportingNonCriticalTimeOut)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "ReportingNonCriticalTimeOut",
                        reportingNonCriticalTimeOut,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveScanAvgCPULoadFactor(bool scanAvgCPULoadFactor)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "ScanAvgCPULoadFactor",
                        scanAvgCPULoadFactor,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveScanOnlyIfIdleEnabled(bool scanOnlyIfIdleEnabled)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "ScanOnlyIfIdleEnabled",
                        scanOnlyIfIdleEnabled,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveScanParameters(bool scanParameters)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "ScanParameters",
                        scanParameters,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveScanPurgeItemsAfterDelay(bool scanPurgeItemsAfterDelay)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "ScanPurgeItemsAfterDelay",
                        scanPurgeItemsAfterDelay,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveScanScheduleDay(bool scanScheduleDay)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "ScanScheduleDay",
                        scanScheduleDay,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveScanScheduleOffset(bool scanScheduleOffset)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "ScanScheduleOffset",
                        scanScheduleOffset,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveScanScheduleQuickScanTime(bool scanScheduleQuickScanTime)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "ScanScheduleQuickScanTime",
                        scanScheduleQuickScanTime,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveScanScheduleTime(bool scanScheduleTime)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "ScanScheduleTime",
                        scanScheduleTime,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveSchedulerRandomizationTime(bool schedulerRandomizationTime)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "SchedulerRandomizationTime",
                        schedulerRandomizationTime,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveServiceHealthReportInterval(bool serviceHealthReportInterval)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "ServiceHealthReportInterval",
                        serviceHealthReportInterval,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
        public uint RemoveSevereThreatDefaultAction(bool severeThreatDefaultAction)
        {
            using (var session = CimSession.Create(null))
            {
                var param = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create(
                        "SevereThreatDefaultAction",
                        severeThreatDefaultAction,
                        CimType.Boolean,
                        CimFlags.In)
                };
                return (uint)session.InvokeMethod(instance, "Remove", param).ReturnValue.Value;
            }
        }
        
    }
}
