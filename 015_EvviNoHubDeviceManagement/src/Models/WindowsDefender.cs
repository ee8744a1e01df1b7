using System;
using Microsoft.Management.Infrastructure;
using System.Diagnostics.CodeAnalysis;

namespace EvviNo.Hub.Device.Management.Models
{
	[ExcludeFromCodeCoverage]
	public partial class WindowsDefender : IWindowsDefender, IReportToConsole
	{
		private readonly CimInstance instance;

		public bool AllowDatagramProcessingOnWinServer { get; set; }
		public bool AllowNetworkProtectionDownLevel { get; set; }
		public bool AllowNetworkProtectionOnWinServer { get; set; }
		public bool AllowSwitchToAsyncInspection { get; set; }
		public string[] AttackSurfaceReductionOnlyExclusions { get; set; }
		public byte[] AttackSurfaceReductionRules_Actions { get; set; }
		public string[] AttackSurfaceReductionRules_Ids { get; set; }
		public bool CheckForSignaturesBeforeRunningScan { get; set; }
		public byte CloudBlockLevel { get; set; }
		public uint CloudExtendedTimeout { get; set; }
		public string ComputerID { get; set; }
		public string[] ControlledFolderAccessAllowedApplications { get; set; }
		public string[] ControlledFolderAccessProtectedFolders { get; set; }
		public byte DefinitionUpdatesChannel { get; set; }
		public bool DisableArchiveScanning { get; set; }
		public bool DisableAutoExclusions { get; set; }
		public bool DisableBehaviorMonitoring { get; set; }
		public bool DisableBlockAtFirstSeen { get; set; }
		public bool DisableCatchupFullScan { get; set; }
		public bool DisableCatchupQuickScan { get; set; }
		public bool DisableCpuThrottleOnIdleScans { get; set; }
		public bool DisableDatagramProcessing { get; set; }
		public bool DisableDnsOverTcpParsing { get; set; }
		public bool DisableDnsParsing { get; set; }
		public bool DisableEmailScanning { get; set; }
		public bool DisableFtpParsing { get; set; }
		public bool DisableGradualRelease { get; set; }
		public bool DisableHttpParsing { get; set; }
		public bool DisableInboundConnectionFiltering { get; set; }
		public bool DisableIOAVProtection { get; set; }
		public bool DisableNetworkProtectionPerfTelemetry { get; set; }
		public bool DisablePrivacyMode { get; set; }
		public bool DisableRdpParsing { get; set; }
		public bool DisableRealtimeMonitoring { get; set; }
		public bool DisableRemovableDriveScanning { get; set; }
		public bool DisableRestorePoint { get; set; }
		public bool DisableScanningMappedNetworkDrivesForFullScan { get; set; }
		public bool DisableScanningNetworkFiles { get; set; }
		public bool DisableScriptScanning { get; set; }
		public bool DisableSshParsing { get; set; }
		public bool DisableTDTFeature { get; set; }
		public bool DisableTlsParsing { get; set; }
		public byte EnableControlledFolderAccess { get; set; }
		public bool EnableDnsSinkhole { get; set; }
		public bool EnableFileHashComputation { get; set; }
		public bool EnableFullScanOnBatteryPower { get; set; }
		public bool EnableLowCpuPriority { get; set; }
		public byte EnableNetworkProtection { get; set; }
		public byte EngineUpdatesChannel { get; set; }
		public string[] ExclusionExtension { get; set; }
		public string[] ExclusionIpAddress { get; set; }
		public string[] ExclusionPath { get; set; }
		public string[] ExclusionProcess { get; set; }
		public bool ForceUseProxyOnly { get; set; }
		public byte HighThreatDefaultAction { get; set; }
		public byte LowThreatDefaultAction { get; set; }
		public byte MAPSReporting { get; set; }
		public bool MeteredConnectionUpdates { get; set; }
		public byte ModerateThreatDefaultAction { get; set; }
		public byte PlatformUpdatesChannel { get; set; }
		public string[] ProxyBypass { get; set; }
		public string ProxyPacUrl { get; set; }
		public string ProxyServer { get; set; }
		public byte PUAProtection { get; set; }
		public uint QuarantinePurgeItemsAfterDelay { get; set; }
		public bool RandomizeScheduleTaskTimes { get; set; }
		public byte RealTimeScanDirection { get; set; }
		public byte RemediationScheduleDay { get; set; }
		public TimeSpan RemediationScheduleTime { get; set; }
		public uint ReportingAdditionalActionTimeOut { get; set; }
		public uint ReportingCriticalFailureTimeOut { get; set; }
		public uint ReportingNonCriticalTimeOut { get; set; }
		public byte ScanAvgCPULoadFactor { get; set; }
		public bool ScanOnlyIfIdleEnabled { get; set; }
		public byte ScanParameters { get; set; }
		public uint ScanPurgeItemsAfterDelay { get; set; }
		public byte ScanScheduleDay { get; set; }
		public uint ScanScheduleOffset { get; set; }
		public TimeSpan ScanScheduleQuickScanTime { get; set; }
		public TimeSpan ScanScheduleTime { get; set; }
		public uint SchedulerRandomizationTime { get; set; }
		public uint ServiceHealthReportInterval { get; set; }
		public byte SevereThreatDefaultAction { get; set; }
		public string SharedSignaturesPath { get; set; }
		public uint SignatureAuGracePeriod { get; set; }
		public string SignatureBlobFileSharesSources { get; set; }
		public uint SignatureBlobUpdateInterval { get; set; }
		public string SignatureDefinitionUpdateFileSharesSources { get; set; }
		public bool SignatureDisableUpdateOnStartupWithoutEngine { get; set; }
		public string SignatureFallbackOrder { get; set; }
		public uint SignatureFirstAuGracePeriod { get; set; }
		public byte SignatureScheduleDay { get; set; }
		public TimeSpan SignatureScheduleTime { get; set; }
		public uint SignatureUpdateCatchupInterval { get; set; }
		public uint SignatureUpdateInterval { get; set; }
		public byte SubmitSamplesConsent { get; set; }
		public byte[] ThreatIDDefaultAction_Actions { get; set; }
		public long[] ThreatIDDefaultAction_Ids { get; set; }
		public bool ThrottleForScheduledScanOnly { get; set; }
		public uint TrustLabelProtectionStatus { get; set; }
		public bool UILockdown { get; set; }
		public byte UnknownThreatDefaultAction { get; set; }

		internal WindowsDefender(CimInstance instance)
		{
			this.instance = instance;
		}

		public uint AddAttackSurfaceReductionOnlyExclusions(string[] attackSurfaceReductionOnlyExclusions)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("AttackSurfaceReductionOnlyExclusions", attackSurfaceReductionOnlyExclusions, CimType.StringArray, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Add", parameters).ReturnValue.Value;
			}
		}

		public uint AddAttackSurfaceReductionRules_Actions(byte[] attackSurfaceReductionRules_Actions)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("AttackSurfaceReductionRules_Actions", attackSurfaceReductionRules_Actions, CimType.UInt8Array, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Add", parameters).ReturnValue.Value;
			}
		}

		public uint AddAttackSurfaceReductionRules_Ids(string[] attackSurfaceReductionRules_Ids)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("AttackSurfaceReductionRules_Ids", attackSurfaceReductionRules_Ids, CimType.StringArray, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Add", parameters).ReturnValue.Value;
			}
		}

		public uint AddControlledFolderAccessAllowedApplications(string[] controlledFolderAccessAllowedApplications)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("ControlledFolderAccessAllowedApplications", controlledFolderAccessAllowedApplications, CimType.StringArray, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Add", parameters).ReturnValue.Value;
			}
		}

		public uint AddControlledFolderAccessProtectedFolders(string[] controlledFolderAccessProtectedFolders)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("ControlledFolderAccessProtectedFolders", controlledFolderAccessProtectedFolders, CimType.StringArray, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Add", parameters).ReturnValue.Value;
			}
		}

		public uint AddExclusionExtension(string[] exclusionExtension)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("ExclusionExtension", exclusionExtension, CimType.StringArray, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Add", parameters).ReturnValue.Value;
			}
		}

		public uint AddExclusionIpAddress(string[] exclusionIpAddress)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("ExclusionIpAddress", exclusionIpAddress, CimType.StringArray, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Add", parameters).ReturnValue.Value;
			}
		}

		public uint AddExclusionPath(string[] exclusionPath)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("ExclusionPath", exclusionPath, CimType.StringArray, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Add", parameters).ReturnValue.Value;
			}
		}

		public uint AddExclusionProcess(string[] exclusionProcess)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("ExclusionProcess", exclusionProcess, CimType.StringArray, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Add", parameters).ReturnValue.Value;
			}
		}

		public uint AddForce(bool force)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("Force", force, CimType.Boolean, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Add", parameters).ReturnValue.Value;
			}
		}

		public uint AddSharedSignaturesPath(string sharedSignaturesPath)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("SharedSignaturesPath", sharedSignaturesPath, CimType.String, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Add", parameters).ReturnValue.Value;
			}
		}

		public uint AddThreatIDDefaultAction_Actions(byte[] threatIDDefaultAction_Actions)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("ThreatIDDefaultAction_Actions", threatIDDefaultAction_Actions, CimType.UInt8Array, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Add", parameters).ReturnValue.Value;
			}
		}

		public uint AddThreatIDDefaultAction_Ids(long[] threatIDDefaultAction_Ids)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("ThreatIDDefaultAction_Ids", threatIDDefaultAction_Ids, CimType.SInt64Array, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Add", parameters).ReturnValue.Value;
			}
		}

		public uint RemoveAllowDatagramProcessingOnWinServer(bool allowDatagramProcessingOnWinServer)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("AllowDatagramProcessingOnWinServer", allowDatagramProcessingOnWinServer, CimType.Boolean, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Remove", parameters).ReturnValue.Value;
			}
		}

		public uint RemoveAllowNetworkProtectionDownLevel(bool allowNetworkProtectionDownLevel)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("AllowNetworkProtectionDownLevel", allowNetworkProtectionDownLevel, CimType.Boolean, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Remove", parameters).ReturnValue.Value;
			}
		}

		public uint RemoveAllowNetworkProtectionOnWinServer(bool allowNetworkProtectionOnWinServer)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("AllowNetworkProtectionOnWinServer", allowNetworkProtectionOnWinServer, CimType.Boolean, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Remove", parameters).ReturnValue.Value;
			}
		}

		public uint RemoveAllowSwitchToAsyncInspection(bool allowSwitchToAsyncInspection)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("AllowSwitchToAsyncInspection", allowSwitchToAsyncInspection, CimType.Boolean, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Remove", parameters).ReturnValue.Value;
			}
		}

		public uint RemoveAttackSurfaceReductionOnlyExclusions(string[] attackSurfaceReductionOnlyExclusions)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("AttackSurfaceReductionOnlyExclusions", attackSurfaceReductionOnlyExclusions, CimType.StringArray, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Remove", parameters).ReturnValue.Value;
			}
		}

		public uint RemoveAttackSurfaceReductionRules_Actions(byte[] attackSurfaceReductionRules_Actions)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("AttackSurfaceReductionRules_Actions", attackSurfaceReductionRules_Actions, CimType.UInt8Array, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Remove", parameters).ReturnValue.Value;
			}
		}

		public uint RemoveAttackSurfaceReductionRules_Ids(string[] attackSurfaceReductionRules_Ids)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("AttackSurfaceReductionRules_Ids", attackSurfaceReductionRules_Ids, CimType.StringArray, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Remove", parameters).ReturnValue.Value;
			}
		}

		public uint RemoveCheckForSignaturesBeforeRunningScan(bool checkForSignaturesBeforeRunningScan)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("CheckForSignaturesBeforeRunningScan", checkForSignaturesBeforeRunningScan, CimType.Boolean, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Remove", parameters).ReturnValue.Value;
			}
		}

		public uint RemoveCloudBlockLevel(bool cloudBlockLevel)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("CloudBlockLevel", cloudBlockLevel, CimType.Boolean, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Remove", parameters).ReturnValue.Value;
			}
		}

		public uint RemoveCloudExtendedTimeout(bool cloudExtendedTimeout)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("CloudExtendedTimeout", cloudExtendedTimeout, CimType.Boolean, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Remove", parameters).ReturnValue.Value;
			}
		}

		public uint RemoveControlledFolderAccessAllowedApplications(string[] controlledFolderAccessAllowedApplications)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("ControlledFolderAccessAllowedApplications", controlledFolderAccessAllowedApplications, CimType.StringArray, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Remove", parameters).ReturnValue.Value;
			}
		}

		public uint RemoveControlledFolderAccessProtectedFolders(string[] controlledFolderAccessProtectedFolders)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("ControlledFolderAccessProtectedFolders", controlledFolderAccessProtectedFolders, CimType.StringArray, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Remove", parameters).ReturnValue.Value;
			}
		}

		public uint RemoveDefinitionUpdatesChannel(bool definitionUpdatesChannel)
		{
			using (var session = CimSession.Create(null))
			{
				var parameters = new CimMethodParametersCollection();

				parameters.Add(CimMethodParameter.Create("DefinitionUpdatesChannel", definitionUpdatesChannel, CimType.Boolean, CimFlags.In));

				return (uint)session.InvokeMethod(instance, "Remove", parameters).ReturnValue.Value;
			}
		}
	}
}
