/*
 * Builds the complete SyncML install or remove body for a profile. It dispatches each distinct
 * PayloadType to a per-type generator, created on demand from factory maps, and concatenates their
 * output. On install, the first generated body also receives the node-cache commands, and types
 * outside the non-atomic list are wrapped in an Atomic command. A Wi-Fi body may also be wrapped
 * in a Sequence that deletes a previous SSID, and a DDUI payload, if present, is appended last. On
 * remove, the generators' output is joined, their cacheable flags are AND-ed, and node-cache
 * removal is always appended at the end. All generators share one transaction provider.
 */
using LanvaRen.UEM.SyncML.Generator.Implementations;
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.SyncML.Generator.Profiles.Interface;
using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;
using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
using LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;

namespace LanvaRen.UEM.SyncML.Generator.Profiles
{
	/// <summary>
	/// Provides capabilities to generate profile payload
	/// </summary>
	public class ProfilePayloadGenerator : IProfilePayloadGenerator
	{
		/// <summary>
		/// Maps a PayloadType to a factory; each lookup creates a new generator, so no generator
		/// state carries over between calls. Keys compare case-sensitively.
		/// </summary>
		private readonly Dictionary<string, Func<IPayloadGenerator>> payloadGenerator;
		private readonly Dictionary<string, Func<IRemovePayloadGenerator>> removePayloadGenerator;
		private readonly ITransactionProvider transactionProvider;
		private readonly WindowsDduiPayloadGenerator windowsDduiPayloadGenerator;

		/// <summary>
		/// Initialize the instance of ProfilePayloadGenerator
		/// </summary>
		/// <param name="transactionProvider">The ITransactionProvider instance</param>
		public ProfilePayloadGenerator(ITransactionProvider transactionProvider = null)
		{
			// The parameter is reassigned as well as the field because the factory lambdas below
			// capture the parameter; otherwise a null argument would reach every install
			// generator.
			this.transactionProvider = transactionProvider = transactionProvider ?? new TransactionProvider();

			// A duplicate key here would throw ArgumentException when the object is built. The
			// nodecache entry must stay, since GeneratePayload looks it up directly.
			this.payloadGenerator = new Dictionary<string, Func<IPayloadGenerator>>()
									{
										{ "com.lanvaren.winrt.wifi", () => { return new WifiPayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.winrt.proxy", () => { return new ProxyPayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.windows.licensing", () => { return new WindowsLicensingPayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.winrt.kiosk", () => { return new KioskPayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.winrt.customsettings", () => { return new CustomPayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.winrt.webClip.managed", () => { return new WebclipPayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.windowsdesktop.nodecache", () => { return new NodeCachePayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.windows.applicationcontrol", () => { return new ApplicationControlPayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.winrt.firewallv2", () => { return new FirewallPayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.winrt.unifiedwritefilter", () => { return new UnifiedWriteFilterPayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.winrt.restrictions", () => { return new RestrictionPayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.winrt.antivirus", () => { return new AntivirusPayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.winrt.passport", () => { return new PassportPayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.windows.enterprisedataprotection", () => { return new EdpPayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.winrt.eas", () => { return new ActiveSyncPayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.winrt.defenderexploitguard", () => { return new DefenderExploitPayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.winrt.passcode", () => { return new PasscodePayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.winrt.personalization", () => { return new PersonalizationPayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.winrt.certificate", () => { return new WindowsCertificatePayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.winrt.vpn", () => { return new VpnPayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.winrt.automaticupdates", () => { return new AutomaticUpdatesPayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.winrt.scep", () => { return new ScepPayloadGenerator(transactionProvider); } },
										{ "com.lanvaren.winrt.automaticupdatesv2", () => { return new AutomaticUpdatesV2PayloadGenerator(transactionProvider); } }
									};

			// Created empty and filled by InitializeRemovePayloadGenerator, which must run after
			// this assignment.
			this.removePayloadGenerator = new Dictionary<string, Func<IRemovePayloadGenerator>>();

			this.windowsDduiPayloadGenerator = new WindowsDduiPayloadGenerator(transactionProvider);

			this.InitializeRemovePayloadGenerator();
		}

		/// <summary>
		/// Types in this list are appended without an Atomic wrapper, and most of them get
		/// node-cache commands inside their own Atomic or Sequence. A new list is built on every
		/// read.
		/// </summary>
		private IReadOnlyCollection<string> PayloadKeysToBePushedWithoutAtomic
		{
			get
			{
				return new List<string>
				{
					"com.lanvaren.winrt.restrictions",
					"com.lanvaren.winrt.customsettings",
					"com.lanvaren.winrt.certificate",
					"com.lanvaren.winrt.automaticupdates",
					"com.lanvaren.winrt.vpn",
					"com.lanvaren.winrt.scep",
					"com.lanvaren.windows.applicationcontrol"
				};
			}
		}

		/// <summary>
		/// Generates the profile payload based on profile context and device context
		/// </summary>
		/// <param name="profileContext">The profile context data</param>
		/// <param name="deviceContext">The device context</param>
		/// <returns>The profile payload</returns>
		public string GeneratePayload(ProfileContext profileContext, DeviceContext deviceContext)
		{
			StringBuilder payloadBody = new StringBuilder();

			// Distinct gives one generator call per type even when several dictionaries share it,
			// so each type's generator handles all its dictionaries at once. A dictionary without
			// PayloadType makes the indexer throw.
			var payloads = profileContext.ProfilePayloadSettings.ProfilePayload.Select(p => p["PayloadType"]).Distinct();

			foreach (var payloadType in payloads)
			{
				// Types with no registered generator are skipped silently.
				if (this.payloadGenerator.ContainsKey(payloadType))
				{
					string payloadBodyWithoutCmdId = this.payloadGenerator[payloadType]().GenerateInstallPayload(profileContext, deviceContext);

					// Only the payload written into a still-empty body gets the node-cache
					// commands. They are added before the Atomic wrapping below, so for atomic
					// types they end up inside the new Atomic.
					if (payloadBody.ToString() == string.Empty)
					{
						string nodeCachePayloadBody = this.payloadGenerator["com.lanvaren.windowsdesktop.nodecache"]().GenerateInstallPayload(profileContext, deviceContext);
						payloadBodyWithoutCmdId = this.AppendNodeCachePayload(payloadType, payloadBodyWithoutCmdId, nodeCachePayloadBody, profileContext.CommandPrefix);
					}

					if (!this.PayloadKeysToBePushedWithoutAtomic.Contains(payloadType))
					{
						// With prefix P and provider identifier 7 the Atomic id is P.7; without a
						// prefix it is just 7.
						string trans = string.IsNullOrEmpty(profileContext.CommandPrefix)
									   ? this.transactionProvider.GetTransactionIdentifier
									   : string.Format("{0}.{1}", profileContext.CommandPrefix, this.transactionProvider.GetTransactionIdentifier);

						payloadBodyWithoutCmdId = string.Format(
												  "<Atomic><CmdID>{0}</CmdID>{1}</Atomic>",
												  trans,
												  payloadBodyWithoutCmdId);
						// Applied after Atomic wrapping, so a Sequence, when added, encloses the
						// whole Atomic.
						payloadBodyWithoutCmdId = WrapWiFiPayloadInSequenceIfSsidChanged(payloadType, payloadBodyWithoutCmdId, profileContext);
					}

					payloadBody.Append(payloadBodyWithoutCmdId);
				}
			}

			if (!string.IsNullOrEmpty(profileContext.ProfilePayloadSettings.DDUIPayload))
			{
				// The DDUI body is appended after all typed payloads and gets no Atomic wrapper
				// here.
				string dduiPayloadBodyWithoutCmdId = this.windowsDduiPayloadGenerator.GenerateInstallPayload(profileContext, deviceContext);

				// Append nodecache at beginning of the profile xml only if profile is first xml payload
				// Will not be appended to merged xml
				if (payloadBody.ToString() == string.Empty)
				{
					string nodeCachePayloadBody = this.payloadGenerator["com.lanvaren.windowsdesktop.nodecache"]().GenerateInstallPayload(profileContext, deviceContext);
					// The DDUI payload text is passed as the key, so the prepend branch is taken
					// unless that text equals one of the non-atomic type keys.
					dduiPayloadBodyWithoutCmdId = this.AppendNodeCachePayload(profileContext.ProfilePayloadSettings.DDUIPayload, dduiPayloadBodyWithoutCmdId, nodeCachePayloadBody, profileContext.CommandPrefix);
				}

				payloadBody.Append(dduiPayloadBodyWithoutCmdId);
			}

			return payloadBody.ToString();
		}

		/// <summary>
		/// Generates the profile Removepayload based on profile context and device context
		/// </summary>
		/// <param name="profileContext">The profile context data</param>
		/// <param name="deviceContext">The device context</param>
		/// <returns>The profile payload</returns>
		public (string Body, bool Iscacheable) GenerateRemovePayload(ProfileContext profileContext, DeviceContext deviceContext)
		{
			StringBuilder payloadRemoveBody = new StringBuilder();

			var payloads = profileContext.ProfilePayloadSettings.ProfilePayload.Select(p => p["PayloadType"]);
			// Starts true and is AND-ed with each generator's flag, so one non-cacheable generator
			// makes the whole body non-cacheable. A profile with no known types stays cacheable.
			var isCacheable = true;

			foreach (var payloadType in payloads.Distinct())
			{
				// Types without a remove generator add nothing; com.lanvaren.windows.licensing,
				// for example, has an install entry only.
				if (this.removePayloadGenerator.ContainsKey(payloadType))
				{
					var generator = this.removePayloadGenerator[payloadType]();
					string payloadRemoveBodyWithoutCmdId = generator.GenerateRemovePayload(profileContext, deviceContext);
					isCacheable &= generator.IsRemovePayloadCacheable;
					payloadRemoveBody.Append(payloadRemoveBodyWithoutCmdId);
				}
			}

			if (!string.IsNullOrEmpty(profileContext.ProfilePayloadSettings.DDUIPayload))
			{
				string payloadRemoveBodyWithoutCmdId = this.windowsDduiPayloadGenerator.GenerateRemovePayload(profileContext, deviceContext);
				// DDUI cacheability is combined with the flag of the typed payloads.
				isCacheable &= this.windowsDduiPayloadGenerator.IsRemovePayloadCacheable;
				payloadRemoveBody.Append(payloadRemoveBodyWithoutCmdId);
			}

			// Remove nodecache all cases
			var nodecacheGenerator = this.removePayloadGenerator["com.lanvaren.windowsdesktop.nodecache"]();
			// Only the node-cache body is used; this generator's IsRemovePayloadCacheable is not
			// read, so it does not change the returned flag.
			var nodeCachePayloadBody = nodecacheGenerator.GenerateRemovePayload(profileContext, deviceContext);
			payloadRemoveBody.Append(nodeCachePayloadBody);
			return (payloadRemoveBody.ToString(), isCacheable);
		}

		/// <summary>
		/// Decides where the node-cache commands go within one generated payload.
		/// </summary>
		private string AppendNodeCachePayload(string payloadKey, string payloadXml, string nodeCache, string comandPrefix)
		{
			// Restrictions is in the non-atomic list but falls through to the prepend branch. For
			// the other listed types, the pattern matches the first Atomic start whose CmdID
			// begins with the prefix; if payloadXml has no such Atomic start, it matches the first
			// such Sequence. The node cache is inserted right after that closing CmdID tag. With
			// prefix P, <Atomic><CmdID>P.5</CmdID><Replace> becomes <Atomic><CmdID>P.5</CmdID>,
			// then the node cache, then <Replace>. If nothing matches, Replace returns the text
			// unchanged and no node cache is added.
			if (payloadKey != "com.lanvaren.winrt.restrictions" && this.PayloadKeysToBePushedWithoutAtomic.Contains(payloadKey))
			{
				string atomicNode = string.Format("<{0}><CmdID>{1}", "Atomic", comandPrefix);
				string seqNode = string.Format("<{0}><CmdID>{1}", "Sequence", comandPrefix);
				string regexForMatchingAtomicOrSeqNodeCmdId = @"{0}[\w\.-]+</CmdID>";

				Regex regexObj = new Regex(string.Format(
										   regexForMatchingAtomicOrSeqNodeCmdId,
										   payloadXml.Contains(atomicNode) ? atomicNode : seqNode));
				// $& writes the matched text back, and the count of 1 limits the insertion to the
				// first match.
				payloadXml = regexObj.Replace(payloadXml, @"$&" + nodeCache, 1);
			}
			else
			{
				// For atomic types, the Atomic wrapper added afterwards in GeneratePayload
				// encloses this prepended node cache.
				payloadXml = nodeCache + payloadXml;
			}

			return payloadXml;
		}

		private string WrapWiFiPayloadInSequenceIfSsidChanged(string payloadKey, string payloadXml, ProfileContext profileContext)
		{
			// Only a Wi-Fi payload with a non-empty previous SSID is changed; every other payload
			// passes through unchanged.
			if (payloadKey != "com.lanvaren.winrt.wifi" || string.IsNullOrEmpty(profileContext.PreviousWiFiSsidToRemove))
			{
				return payloadXml;
			}

			// The SSID is percent-escaped for the LocURI, e.g. My Net becomes My%20Net, and the
			// ids are XML-escaped. Unlike the Atomic id, these ids take no command prefix.
			var formattedWiFiSsidToDrop = Uri.EscapeDataString(profileContext.PreviousWiFiSsidToRemove);
			var sequenceTransaction = SecurityElement.Escape(this.transactionProvider.GetTransactionIdentifier);
			var cmdTransaction = SecurityElement.Escape(this.transactionProvider.GetTransactionIdentifier);
			var payload = string.Format(
				"<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./Vendor/MSFT/WiFi/Profile/{1}/WlanXml</LocURI></Target></Item></Delete>",
				cmdTransaction,
				formattedWiFiSsidToDrop);

			// Inside the Sequence the delete follows the install payload, so the old SSID's
			// profile is deleted after the new payload's commands.
			return string.Format(
				"<Sequence><CmdID>{0}</CmdID>{1}{2}</Sequence>",
				sequenceTransaction,
				payloadXml,
				payload);
		}

		/// <summary>
		/// Each Add throws on a duplicate key. The factories read the field, which already holds
		/// the non-null provider.
		/// </summary>
		private void InitializeRemovePayloadGenerator()
		{
			this.removePayloadGenerator.Add(
				"com.lanvaren.winrt.proxy",
				() => { return new ProxyPayloadGenerator(this.transactionProvider); });
			this.removePayloadGenerator.Add(
				"com.lanvaren.windowsdesktop.nodecache",
				() => { return new NodeCachePayloadGenerator(this.transactionProvider); });
			this.removePayloadGenerator.Add(
				"com.lanvaren.winrt.wifi",
				() => { return new WifiPayloadGenerator(this.transactionProvider); });
			this.removePayloadGenerator.Add(
				"com.lanvaren.winrt.customsettings",
				() => { return new CustomPayloadGenerator(this.transactionProvider); });
			this.removePayloadGenerator.Add(
				"com.lanvaren.windows.applicationcontrol",
				() => { return new ApplicationControlPayloadGenerator(this.transactionProvider); });
			this.removePayloadGenerator.Add(
				"com.lanvaren.winrt.restrictions",
				() => { return new RestrictionPayloadGenerator(this.transactionProvider); });
			this.removePayloadGenerator.Add(
				"com.lanvaren.winrt.defenderexploitguard",
				() => { return new DefenderExploitPayloadGenerator(this.transactionProvider); });
			this.removePayloadGenerator.Add(
				"com.lanvaren.winrt.kiosk",
				() => { return new KioskPayloadGenerator(this.transactionProvider); });
			this.removePayloadGenerator.Add(
				"com.lanvaren.windows.enterprisedataprotection",
				() => { return new EdpPayloadGenerator(this.transactionProvider); });
			this.removePayloadGenerator.Add(
				"com.lanvaren.winrt.firewallv2",
				() => { return new FirewallPayloadGenerator(this.transactionProvider); });
			this.removePayloadGenerator.Add(
				"com.lanvaren.winrt.scep",
				() => { return new ScepPayloadGenerator(this.transactionProvider); });
			this.removePayloadGenerator.Add(
				"com.lanvaren.winrt.certificate",
				() => { return new WindowsCertificatePayloadGenerator(this.transactionProvider); });
			this.removePayloadGenerator.Add(
				"com.lanvaren.winrt.vpn",
				() => { return new VpnPayloadGenerator(this.transactionProvider); });
			this.removePayloadGenerator.Add(
				"com.lanvaren.winrt.antivirus",
				() => { return new AntivirusPayloadGenerator(this.transactionProvider); });
			this.removePayloadGenerator.Add(
				"com.lanvaren.winrt.personalization",
				() => { return new PersonalizationPayloadGenerator(this.transactionProvider); });
			this.removePayloadGenerator.Add(
				"com.lanvaren.winrt.unifiedwritefilter",
				() => { return new UnifiedWriteFilterPayloadGenerator(this.transactionProvider); });
			this.removePayloadGenerator.Add(
				"com.lanvaren.winrt.automaticupdates",
				() => { return new AutomaticUpdatesPayloadGenerator(this.transactionProvider); });
			this.removePayloadGenerator.Add(
				"com.lanvaren.winrt.eas",
				() => { return new ActiveSyncPayloadGenerator(this.transactionProvider); });
			this.removePayloadGenerator.Add(
				"com.lanvaren.winrt.passcode",
				() => { return new PasscodePayloadGenerator(this.transactionProvider); });
			this.removePayloadGenerator.Add(
				"com.lanvaren.winrt.webClip.managed",
				() => { return new WebclipPayloadGenerator(this.transactionProvider); });
			this.removePayloadGenerator.Add(
				"com.lanvaren.winrt.passport",
				() => { return new PassportPayloadGenerator(this.transactionProvider); });
			this.removePayloadGenerator.Add(
				"com.lanvaren.winrt.automaticupdatesv2",
				() => { return new AutomaticUpdatesV2PayloadGenerator(this.transactionProvider); });
		}
	}
}
