/*
 * Turns the ActiveSync entries of a profile into SyncML install commands, and builds the matching
 * delete commands for removal. GenerateInstallPayload walks each payload dictionary of the EAS
 * type. It maps each recognised key to a LocURI under the account node named by the profile's
 * unique key, encodes the value and appends one command per key, then one AccountType node per
 * dictionary. Both generate methods draw their command ids through GetTransactionIdentifier, which
 * joins the optional command prefix to the shared transaction provider's identifier.
 */
using LanvaRen.UEM.SyncML.Generator.Implementations;
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.SyncML.Generator.Profiles.Interface;
using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;
using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
using LanvaRen.UEM.SyncML.Generator.Xsd;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;

namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
	/// <summary>
	/// Provides capabilities to generate Active Sync payload
	/// </summary>
	public class ActiveSyncPayloadGenerator : IPayloadGenerator, IRemovePayloadGenerator
	{
		/// <summary>
		/// Root of every install LocURI; the braced unique key and a key-specific suffix are
		/// appended to it.
		/// </summary>
		private const string COMMANDBASE = "./User/Vendor/MSFT/ActiveSync/Accounts/";
		private const string EMAILADDRESS = "EmailAddress";
		private const string DOMAIN = "Domain";
		private const string ACCOUNTNAME = "AccountName";
		private const string PASSWORD = "Password";
		private const string SERVERNAME = "ServerName";
		private const string USERNAME = "UserName";
		private const string USESSL = "UseSSL";
		private const string SCHEDULE = "Schedule";
		private const string MAILAGEFILTER = "MailAgeFilter";
		private const string LOGGING = "Logging";
		private const string ENABLEEMAILSYNC = "EnableEmailSync";
		private const string ENABLECONTACTSSYNC = "EnableContactsSync";
		private const string ENABLECALENDERSYNC = "EnableCalenderSync";

		/// <summary>
		/// Full suffixes for the three content-type switches; they go straight after the account
		/// key, so each carries its own leading slash.
		/// </summary>
		private const string ENABLEEMAILSYNCTAG = "/Options/ContentTypes/%7Bc6d47067-6e92-480e-b0fc-4ba82182fac7%7D/Enabled";
		private const string ENABLECONTACTSSYNCTAG = "/Options/ContentTypes/%7B0dd8685c-e272-4fcb-9ecf-2ead7ea2497b%7D/Enabled";
		private const string ENABLECALENDERSYNCTAG = "/Options/ContentTypes/%7B4a5d9fe0-f139-4a63-a5a4-4f31ceea02ad%7D/Enabled";

		// The AccountType node in the EAS profile xml is added to enable Exchange.
		private const string AccountType = "Exchange";

		/// <summary>
		/// {0} takes the command id and {1} the already braced unique key; the two delete templates
		/// differ only in the ./User prefix.
		/// </summary>
		private const string CommandToRemoveEasUserProfile
		= "<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./User/Vendor/MSFT/ActiveSync/Accounts/{1}</LocURI></Target></Item></Delete>";

		private const string CommandToRemoveEasProfile
			= "<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./Vendor/MSFT/ActiveSync/Accounts/{1}</LocURI></Target></Item></Delete>";

		private readonly ITransactionProvider transactionProvider;

		/// <summary>
		/// Initializes a new instance of the ActiveSyncPayloadGenerator class.
		/// </summary>
		public ActiveSyncPayloadGenerator(ITransactionProvider transactionProvider = null)
		{
			// A null argument falls back to a new TransactionProvider, so GetTransactionIdentifier
			// always has a provider to read.
			this.transactionProvider = transactionProvider ?? new TransactionProvider();
		}

		/// <inheritdoc /> 
		public bool IsRemovePayloadCacheable => true;

		/// <summary>
		/// Generates the profile payload based on profile context data and device context.
		/// </summary>
		/// <param name="profileContextData">The profile context data.</param>
		/// <param name="deviceContext">The device context.</param>
		/// <returns>The Profile Payload.</returns>
		public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
		{
			StringBuilder profilePayload = new StringBuilder();
			// The profile key is wrapped in percent-encoded braces so it can sit inside a LocURI
			// path segment, e.g. key abc gives %7Babc%7D.
			string uniqueKey = "%7B" + profileContextData.ProfilePayloadSettings.ProfileUniqueKey + "%7D";
			// Every dictionary must contain a PayloadType entry or the indexer throws; only EAS
			// dictionaries are kept, and each one yields one account's set of commands.
			var profileXmlPayload = profileContextData.ProfilePayloadSettings.ProfilePayload.Where(x => x["PayloadType"] == "com.lanvaren.winrt.eas").ToList();
			string commandPrefix = profileContextData.CommandPrefix;

			foreach (Dictionary<string, string> dictionaryItem in profileXmlPayload)
			{
				foreach (KeyValuePair<string, string> xmlKeyValue in dictionaryItem)
				{
					string locUri = string.Empty;
					string valueKey = xmlKeyValue.Key;
					string valueValue = xmlKeyValue.Value;

					// Boolean text is normalised case-insensitively, so True or TRUE becomes 1 and
					// false becomes 0.
					if (valueValue.Equals("True", StringComparison.OrdinalIgnoreCase))
					{
						valueValue = "1";
					}

					if (valueValue.Equals("False", StringComparison.OrdinalIgnoreCase))
					{
						valueValue = "0";
					}

					// A continue inside this switch moves on to the next key of the dictionary.
					// Unrecognised keys, including PayloadType itself, and empty Domain or
					// Password values therefore produce no command. Every other listed key is
					// emitted even when its value is empty.
					switch (valueKey)
					{
						case EMAILADDRESS:
							locUri = COMMANDBASE + uniqueKey + "/" + EMAILADDRESS;
							break;
						case DOMAIN:
							if (string.IsNullOrEmpty(valueValue))
							{
								continue;
							}

							locUri = COMMANDBASE + uniqueKey + "/" + DOMAIN;
							break;
						case PASSWORD:
							if (string.IsNullOrEmpty(valueValue))
							{
								continue;
							}

							locUri = COMMANDBASE + uniqueKey + "/" + PASSWORD;
							break;
						case SERVERNAME:
							locUri = COMMANDBASE + uniqueKey + "/" + SERVERNAME;
							break;
						case USERNAME:
							locUri = COMMANDBASE + uniqueKey + "/" + USERNAME;
							break;
						case USESSL:
							locUri = COMMANDBASE + uniqueKey + "/Options/" + USESSL;
							break;
						case SCHEDULE:
							locUri = COMMANDBASE + uniqueKey + "/Options/" + SCHEDULE;
							break;
						case MAILAGEFILTER:
							locUri = COMMANDBASE + uniqueKey + "/Options/" + MAILAGEFILTER;
							break;
						case LOGGING:
							locUri = COMMANDBASE + uniqueKey + "/Options/" + LOGGING;
							break;
						case ENABLEEMAILSYNC:
							locUri = COMMANDBASE + uniqueKey + ENABLEEMAILSYNCTAG;
							break;
						case ENABLECONTACTSSYNC:
							locUri = COMMANDBASE + uniqueKey + ENABLECONTACTSSYNCTAG;
							break;
						case ENABLECALENDERSYNC:
							locUri = COMMANDBASE + uniqueKey + ENABLECALENDERSYNCTAG;
							break;
						case ACCOUNTNAME:
							locUri = COMMANDBASE + uniqueKey + "/" + ACCOUNTNAME;
							break;
						default:
							continue;
					}

					// The password is wrapped in Pwd tags before encoding, so the tags are escaped
					// too: a&b becomes &lt;Pwd&gt;a&amp;b&lt;/Pwd&gt;. Other values are encoded as
					// they are.
					if (valueKey == PASSWORD && !string.IsNullOrEmpty(valueValue))
					{
						valueValue = HtmlEncoder.Default.Encode("<Pwd>" + valueValue + "</Pwd>");
					}
					else
					{
						valueValue = HtmlEncoder.Default.Encode(valueValue);
					}

					profilePayload = profilePayload.Append(
						ProfileBaseCommandProcessor.ReplaceNodeSerializerWithoutMeta(
							valueValue,
							locUri,
							this.GetTransactionIdentifier(commandPrefix)));
				}

				// Added once per EAS dictionary after its keys, even when none of them produced a
				// command.
				profilePayload = profilePayload.Append(ProfileBaseCommandProcessor.ReplaceNodeSerializerWithoutMeta(
					AccountType,
					COMMANDBASE + uniqueKey + "/" + "AccountType",
					this.GetTransactionIdentifier(commandPrefix)));
			}

			// With no EAS dictionaries the builder is empty, and an empty string is passed to
			// FormatPayload.
			return ProfileBaseCommandProcessor.FormatPayload(profilePayload.ToString());
		}

		/// <summary>
		/// Generates the remove profile payload based on profile context data and device context. 
		/// </summary>
		/// <param name="profileContextData">The profile context data.</param>
		/// <param name="deviceContext">The device context.</param>
		/// <returns>The Profile Payload.</returns>
		public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
		{
			StringBuilder body = new StringBuilder();
			string uniqueKey = "%7B" + profileContextData.ProfilePayloadSettings.ProfileUniqueKey + "%7D";
			// Emits the user-scoped delete first, then the device-scoped one, each with its own id
			// request; unlike install, the result is not passed through FormatPayload.
			body.Append(string.Format(
				CommandToRemoveEasUserProfile,
				this.GetTransactionIdentifier(profileContextData.CommandPrefix),
				uniqueKey));
			body.Append(string.Format(
				CommandToRemoveEasProfile,
				this.GetTransactionIdentifier(profileContextData.CommandPrefix),
				uniqueKey));
			return body.ToString();
		}

		/// <summary>
		/// With prefix P and provider identifier 42 the result is P.42; a null or empty prefix
		/// returns the provider identifier alone.
		/// </summary>
		private string GetTransactionIdentifier(string commandPattern)
		{
			if (!string.IsNullOrEmpty(commandPattern))
			{
				return string.Format("{0}.{1}", commandPattern, this.transactionProvider.GetTransactionIdentifier);
			}

			return this.transactionProvider.GetTransactionIdentifier;
		}
	}
}
