/*
 * Implements the command-line front end of the deployment tool: ExecuteAsync walks the argument
 * array once and returns an integer that the caller uses as the exit code. Immediate commands such
 * as queries, store edits, tracing, hashing, version and help run as soon as their switch is seen
 * and return straight away. Option switches like /user, /enable, /timeout, /appid and /wait only
 * fill local variables. /deploy, /adddm, /addpolicy, /reboot, /notifyhub and /wipe defer their
 * work to the block at the endparse label, which picks one pending action in a fixed order. The
 * queue-changing actions there run inside a mutex named Global\SfdOperationQueueMutex, the same
 * name that CallRefreshAppsAsync and /deletearchiveappsfromcache take.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.IO;
using EvviNo.Hub.SfdAgent.Deployment;
using EvviNo.Hub.SfdAgent.Utils;
using EvviNo.Hub.SfdAgent.Security;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.SfdAgent.Common;
using System.Text;
using System.Reflection;
using EvviNo.Hub.SfdAgent.Converters;
using Google.Protobuf;
using Newtonsoft.Json;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.SfdAgent.Diagnostics;
using System.Security.Principal;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Interop.Windows;

namespace EvviNo.Hub.SfdAgent.DeployCmd
{
    /// <summary>
    /// Turns one argument array into one call on the deployment, store or uninstall services, so a
    /// single run performs at most one action. Any exception that escapes parsing or the chosen
    /// action becomes exit code 1.
    /// </summary>
    public class SfdAgentService : ISfdAgentService
    {
        /// <summary>
        /// Handles app operations, queries, settings, tracing and caches; most switches end in a
        /// call on this object.
        /// </summary>
        private readonly IDeploymentUtils deployment;
        /// <summary>
        /// Store of deployment manifests, content manifests and policies, used by /addcm, /delcm,
        /// /refreshcm, /deldm, /delpolicy and the deferred /adddm and /addpolicy actions.
        /// </summary>
        private readonly IDeploymentStore deploymentStore;
        private readonly ILogger<SfdAgentService> logger;
        /// <summary>
        /// Serves /deleteself, /uninstall, /install and the deferred /wipe action.
        /// </summary>
        private readonly Uninstall uninstall;
        /// <summary>
        /// Read once per run to log the "UninstallFlag" value and its timestamp.
        /// </summary>
        private readonly ISfdFlags sfdFlags;

        /// <summary>
        /// Help text printed by PrintListOfSupportedCommands: each key is the usage pattern and
        /// each value an optional description, where an empty string means no description. Parsing
        /// never consults this table, so adding a switch to ExecuteAsync does not list it here and
        /// adding an entry here does not make it work.
        /// </summary>
        private readonly Dictionary<string, string> commands = new Dictionary<string, string>()
        {
            { "/deploy [install|uninstall|detect] {appid} {...}", string.Empty},
            { "/wait (deploy flag)", string.Empty},
            { "/user (deploy flag)", string.Empty},
            { "/checkrequiredapps", string.Empty},
            { "/deleteself", string.Empty},
            { "/deploymgr", string.Empty},
            { "/enable [assume|delayed|required|hide|forceremoval|forceinstall]", string.Empty},
            { "/traceon", string.Empty},
            { "/traceoff", string.Empty},
            { "/adddm [dm.xml]", string.Empty},
            { "/deldm {appid}", string.Empty},
            { "/addcm [cm.xml]", string.Empty},
            { "/delcm {appid}", string.Empty},
            { "/refreshcm {appid} {cm.xml}", string.Empty},
            { "/addpolicy [policy.json] /appid {appid}", string.Empty},
            { "/delpolicy {appid}", string.Empty},
            { "/appname (name)", "Empty will query the specified appId for the name"},
            { "/querystore", string.Empty},
            { "/installstatus", "Install status set for command that use an install status"},
            { "/getapp {appid} [{userSid}]", "Retrieve json representation of the specified app. UserId defaults to the current users sid."},
            { "/getallapps [{userSid}]", "Retrieve json representation of app list. Can be used with /appid switch to specify a single app to retrieve. UserId defaults to the current users sid."},
            { "/getapps [{userSid}]", "Retrieve json representation of unhidden app list. Can be used with /appid switch to specify a single app to retrieve. UserId defaults to the current users sid."},
            { "/getarchivedapp {appid} [{userSid}]", "Retrieve json representation of the specified archived app. UserId defaults to the current users sid."},
            { "/getallarchivedapps [{userSid}]", "Retrieve json representation of archived app list. Can be used with /appid switch to specify a single app to retrieve. UserId defaults to the current users sid."},
            { "/getarchivedapps [{userSid}]", "Retrieve json representation of unhidden archived app list. Can be used with /appid switch to specify a single app to retrieve. UserId defaults to the current users sid."},
            { "/timeout (timeout seconds)", string.Empty},
            { "/notifyhub {appid} [{userSid}]", "Send a deployment status event to hub for the specified app. User Id must be specified for user apps."},
            { "/deadline (deadline hours from now)", string.Empty },
            { "/reboot [add|cancel|complete] /appid {appid} [/appname /installstatus /timeout /deadline /user]", string.Empty },
            { "/reset [acls]", string.Empty},
            { "/sha256 [absolute file path]", string.Empty},
            { "/getcachedata [cache name] [cache entry id]", string.Empty},
            { "/setsettings [encoded proto byte array of SettingsRequestResponse message]", string.Empty},
            { "/createsettingsresponse [encoded json SettingsRequestResponse message]", string.Empty},
            { "/refreshappsfromregistry", "Obsolete command, kept for backward compatiblity with Agent."},
            { "/refreshappsfromregistryV2", string.Empty},
            { "/deletearchiveappsfromcache", string.Empty},
            { "/targetedUserSid {userSid}", "Represents the latest enrolled user SID."},
            { "/wipe", "Conditionally removes all managed apps on the machine."},
            { "/version", "Display SFD version in use."},
            { "/unregcsp", "Unregister the csp dll."},
            { "/deletelocuri", "Delete legacy loc URIs from the registry."},
            { "/help", "Get List of Supported Commands."}
        };

        /// <summary>
        /// Only stores the injected services. No work happens until ExecuteAsync is called.
        /// </summary>
        public SfdAgentService(
            ILogger<SfdAgentService> logger,
            IDeploymentUtils deployment,
            IDeploymentStore deploymentStore,
            Uninstall uninstall,
            ISfdFlags sfdFlags
            )
        {
            this.logger = logger;
            this.deployment = deployment;
            this.deploymentStore = deploymentStore;
            this.uninstall = uninstall;
            this.sfdFlags = sfdFlags;
        }

        /// <summary>
        /// Maps an on/off word to a bool for /sfx and /sfxff. For example "Enable" lowers to
        /// "enable" and gives true, and "0" gives false. Any other word, such as "yes", throws
        /// ArgumentException, which ExecuteAsync's outer catch turns into exit code 1.
        /// </summary>
        public static bool ArgStringToBool(string arg)
        {
            // ToLower uses the current culture. Matching is exact after lowering, so surrounding
            // spaces make the word invalid.
            arg = arg.ToLower();

            if (string.Equals(arg, "enable") || string.Equals(arg, "true") || string.Equals(arg, "1"))
            {
                return true;
            }
            else if (string.Equals(arg, "disable") || string.Equals(arg, "false") || string.Equals(arg, "0"))
            {
                return false;
            }

            // Reached only when neither word list matched, so the method never returns a default
            // value.
            throw new ArgumentException("Invalid argument. Valid arguments: [enable|disable|true|false|0|1]");
        }

        /// <summary>
        /// Takes Base64 text whose decoded bytes are UTF-8 JSON, deserializes it into the protobuf
        /// message type T with Json.NET, serializes that message to protobuf binary and prints it
        /// as Base64. This gives the encoded form that /setsettings accepts.
        /// </summary>
        public static void ConvertEncodedJsonToByteEncodedMessage<T>(string encodedBytes) where T : IMessage
        {
            try
            {
                // A string that is not valid Base64 throws FormatException here, which the catch
                // below reports.
                byte[] base64EncodedBytes = Convert.FromBase64String(encodedBytes);
                // Steps run inside out: bytes to UTF-8 text, text to a T instance, the instance to
                // protobuf bytes, and the bytes back to Base64 text.
                var message = Convert.ToBase64String(JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(base64EncodedBytes)).ToByteArray());
                Console.WriteLine(message);
            }
            catch (Exception e)
            {
                // Failures are printed and traced but not rethrown, so /createsettingsresponse
                // still returns 0 after a failed conversion.
                var exceptionMessage = "Failed to convert: " + e;
                Console.WriteLine(exceptionMessage);
                Logger.TraceSource.Error(exceptionMessage);
            }
        }

        /// <summary>
        /// Same pipeline as ConvertEncodedJsonToByteEncodedMessage but takes plain JSON text, so
        /// there is no Base64 decoding step. Errors are likewise printed and traced, not rethrown.
        /// </summary>
        public static void ConvertJsonToByteEncodedMessage<T>(string json) where T : IMessage
        {
            try
            {
                Console.WriteLine(Convert.ToBase64String(JsonConvert.DeserializeObject<T>(json).ToByteArray()));
            }
            catch (Exception e)
            {
                var exceptionMessage = "Failed to convert: " + e;
                Console.WriteLine(exceptionMessage);
                Logger.TraceSource.Error(exceptionMessage);
            }
        }

        /// <summary>
        /// Parses args left to right. Immediate switches return at once, option switches set
        /// locals, and deferred switches either wait until the loop ends or jump to endparse. Every
        /// path returns an exit code: 0 or the callee's result on success, and 1 for usage errors,
        /// exceptions and arguments that select no action.
        /// </summary>
        public async Task<int> ExecuteAsync(string[] args)
        {
            try
            {
                // Logs the whole command line joined by spaces before any parsing, so even
                // rejected runs leave a record of their arguments.
                logger.LogInformation("{argsName} : {args}", nameof(args), string.Join(" ", args));

                // The flag and its timestamp are only written to the log here; no branch below
                // reads them.
                bool uninstallFlag = sfdFlags.GetFlag("UninstallFlag", out DateTime uninstallFlagTimestamp);
                logger.LogInformation($"UninstallFlag: {uninstallFlag}, uninstallFlagTimestamp: {uninstallFlagTimestamp}");

                string deployAction = string.Empty;
                List<Guid> deployApps = new List<Guid>();
                // Collects OperationFlags bits from /enable and /flags; both switches OR into it,
                // so repeating them adds bits and never clears any.
                OperationFlags operationFlags = 0;
                // requeue is set by /wait. installImmediate stays true unless /enable lists
                // "delayed". Both go to every install, uninstall, detect and rollback call.
                bool requeue = false, installImmediate = true;
                // Defaults for /timeout (150) and /deadline (60); they reach only the /reboot
                // action through UpdateAppReboot.
                int operationTimeout = 150, appDeadline = 60;
                // uint.MaxValue is what UpdateAppReboot receives when /installStatus is missing or
                // not a valid unsigned number.
                uint installStatus = uint.MaxValue;
                bool isReboot = false;
                string rebootAction = string.Empty;
                string appName = string.Empty;
                // Shared by /user, /getapps-style queries, /notifyhub and the deferred actions. An
                // empty string means no user was given, and a single space is what /user stores
                // when no SID-like value follows it.
                string userSid = string.Empty;
                bool sendhubNotifications = false;
                string deploymentManifestFilePath = string.Empty;
                // Shared app id that /appid, /refreshcm, /deldm, /delpolicy, /reboot and
                // /notifyhub all write. The last switch to write it wins, and /addpolicy, /reboot
                // and /notifyhub read it after parsing.
                Guid updateAppId = Guid.Empty;
                bool isUpdateDeploymentManifestFile = false;
                // null means /addpolicy was not given. The check at endparse tests for null, not
                // for emptiness.
                string policyLocation = null;
                string mdmAccountId = null;
                // Guid.Empty means no rollback was requested; only /rollback sets it.
                Guid rollbackAppId = Guid.Empty;
                string rollbackUserSid = string.Empty;
                bool isWipe = false;

                // Tokens used as values are not skipped, so the loop visits them again on the next
                // pass. For "/timeout 30", the "30" reaches the default branch, matches no switch
                // and is ignored. A value that happens to spell a switch name is acted on as that
                // switch.
                for (int i = 0; i < (args?.Length ?? 0); i++)
                {
                    // Only these switch cases are matched case-insensitively. The default branch
                    // compares the original token exactly, so "/Deploy" is not recognized while
                    // "/DEPLOY" would not be either, and "/refreshappsfromregistryV2" and
                    // "/targetedUserSid" must keep their capitals.
                    switch ((args[i]).ToLower())
                    {
                        // Returns before anything else is parsed, so tokens after /version are
                        // never looked at. The same holds for every case that returns.
                        case "/version":
                            PrintDeployCmdVersion();
                            return 0;

                        case "/deleteself":
                            return uninstall.DeleteSelf() ? 0 : 1;

                        case "/deploymgr":
                            return await deployment.RunDeploymentManagerAsync().ConfigureAwait(false);

                        case "/checkrequiredapps":
                            return await deployment.CheckRequiredAppsAsync().ConfigureAwait(false);

                        case "/uninstall":
                            return await uninstall.TryUninstallAsync().ConfigureAwait(false);

                        case "/install":
                            return await uninstall.InstallationValidationAsync().ConfigureAwait(false);

                        // Passes the next token as the encoded settings;
                        // PrintListOfSupportedCommands shows it as a Base64 protobuf
                        // SettingsRequestResponse, which /createsettingsresponse can produce.
                        case "/setsettings":
                            return await deployment.SetHubClientSettingsAsync(args[i + 1]).ConfigureAwait(false);

                        case "/createsettingsresponse":
                            // True when no token follows or the next token is empty. For example
                            // args = {"/createsettingsresponse"} gives Length 1 < 0 + 2.
                            if (args.Length < (i + 2) || args[i + 1].Length == 0)
                            {
                                // The nested objects are created so the printed JSON shows the
                                // shape of the certificate and named-pipe sections as a template
                                // to fill in.
                                ClientSettingsResponse response = new ClientSettingsResponse()
                                {
                                    Certs = new HubCertificate(),
                                    Protocol = new ProtocolSettings()
                                    {
                                        NamedPipes = new NamedPipesProtocolSettings(),
                                    },
                                };
                                Console.WriteLine(JsonConvert.SerializeObject(response));
                            }
                            else
                            {
                                // "1" selects the built-in sample JSON below instead of decoding
                                // the token, which gives a known-good encoded message without
                                // preparing input.
                                if (args[i + 1] == "1")
                                {
                                    ConvertJsonToByteEncodedMessage<ClientSettingsResponse>("{\"RequestId\":\"123\", \"Certs\" : {\"CaCert\":\"cacert\", \"ClientCert\" : \"cert\", \"ClientKey\" : \"key\"}, \"Protocol\" : { \"NamedPipes\" : {\"PipeName\":\"mypipe\"}, \"ValueCase\" : 2} }");
                                }
                                else
                                {
                                    // Any other token is treated as Base64 of UTF-8 JSON for
                                    // ClientSettingsResponse.
                                    ConvertEncodedJsonToByteEncodedMessage<ClientSettingsResponse>(args[i + 1]);
                                }
                            }

                            // Runs after every variant, including a failed conversion, and the
                            // case always returns 0.
                            Console.WriteLine("    \r\n\r\n");
                            return 0;

                        // With no following token this reports whether the feature is installed;
                        // with a token it sets the feature on or off.
                        case "/sfx":
                            if (i + 1 >= (args?.Length ?? 0))
                            {
                                return deployment.CheckFeatureSfXInstalled();
                            }

                            // A word that ArgStringToBool rejects throws here and ends the run
                            // through the outer catch with exit code 1.
                            bool enable = ArgStringToBool(args[i + 1]);
                            return await deployment.SetSfxEnabledAsync(enable).ConfigureAwait(false);

                        case "/sfxff":
                            if (i + 1 >= (args?.Length ?? 0))
                            {
                                return deployment.CheckFeatureSfXInstalled();
                            }

                            bool sfxff = ArgStringToBool(args[i + 1]);
                            // Same as /sfx except for the extra true argument to
                            // SetSfxEnabledAsync.
                            return await deployment.SetSfxEnabledAsync(sfxff, true).ConfigureAwait(false);

                        // Needs two following tokens, the cache name and the entry id; "i + 2 >="
                        // means fewer than two remain.
                        case "/getcachedata":
                            if (i + 2 >= (args?.Length ?? 0))
                            {
                                Console.WriteLine("Missing {cacheName} {cacheEntryId}");
                                // Jumps into the default branch with the same token.
                                // "/getcachedata" matches none of its comparisons, so it falls to
                                // break and parsing goes on instead of ending.
                                goto default;
                            }

                            return await deployment.GetCacheAsync(args[i + 1], args[i + 2]).ConfigureAwait(false);

                        default:
                            // Declared here because C# switch sections share one scope; /sha256 is
                            // its only user.
                            byte[] fileHash = null;
                            // "/?" stops parsing. With nothing pending, the run ends in the usage
                            // text and exit code 1.
                            if (string.Equals(args[i], "/?"))
                            {
                                goto endparse;
                            }
                            else if (string.Equals(args[i], "/deploy"))
                            {
                                // /deploy takes an action and then consumes every remaining token
                                // as an app id, so it must be the last switch on the line; option
                                // switches have to come before it.
                                if (i + 1 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine("Missing action");
                                    goto endparse;
                                }

                                // The action is compared exactly, so "install", "uninstall",
                                // "detect", "queue" and "check" must be lower case.
                                deployAction = args[i + 1];

                                // "queue" and "check" need no app ids and return immediately,
                                // ignoring everything else on the line.
                                if (string.Equals(deployAction, "queue"))
                                {
                                    return await deployment.ProcessQueueAsync().ConfigureAwait(false);
                                }
                                else if (string.Equals(deployAction, "check"))
                                {
                                    return await deployment.CheckRequiredAppsAsync().ConfigureAwait(false);
                                }

                                // install, uninstall and detect need at least one app id after the
                                // action.
                                if (i + 2 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine("Missing action {Guid}");
                                    goto endparse;
                                }

                                // Example: "/deploy install {g1} {g2}" adds g1 and g2 to
                                // deployApps, then the loop ends and control goes to endparse.
                                for (var j = i + 2; j < args.Length; j++)
                                {
                                    Guid appId;
                                    if (!Guid.TryParse(args[j], out appId))
                                    {
                                        // One non-GUID token cancels the whole deploy. For
                                        // "/deploy install {g1} /wait" the "/wait" fails to parse,
                                        // deployAction becomes empty, no deploy branch matches,
                                        // and the run prints usage and returns 1.
                                        deployAction = string.Empty;
                                        goto endparse;
                                    }

                                    deployApps.Add(appId);
                                }

                                // Stops the outer loop as well, because every remaining token has
                                // already been consumed as an app id.
                                goto endparse;
                            }
                            else if (string.Equals(args[i], "/traceon"))
                            {
                                // SetTracingEnabled's result is the exit code; nothing else on the
                                // line is processed.
                                return deployment.SetTracingEnabled(true);
                            }
                            else if (string.Equals(args[i], "/traceoff"))
                            {
                                return deployment.SetTracingEnabled(false);
                            }
                            else if (string.Equals(args[i], "/user"))
                            {
                                // A value is taken only if it starts with "s" or "S", as a SID
                                // string ("S-1-5-...") does. Otherwise the next token is left for
                                // normal parsing.
                                if ((i + 1) < (args?.Length ?? 0) && args[i + 1].StartsWith("s", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    userSid = args[i + 1];
                                }
                                else
                                {
                                    // A single space marks "/user given without a SID" and is
                                    // passed on as-is, which differs from the empty string used
                                    // when /user is absent.
                                    userSid = " ";
                                }
                            }
                            else if (string.Equals(args[i], "/mdmaccount"))
                            {
                                if (i + 1 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine("Missing Mdm account id.");
                                    goto endparse;
                                }

                                mdmAccountId = args[i + 1];
                            }
                            else if (string.Equals(args[i], "/wait"))
                            {
                                // Sets requeue, which is passed to install, uninstall, detect and
                                // rollback.
                                requeue = true;
                            }
                            else if (string.Equals(args[i], "/sha256"))
                            {
                                if (i + 1 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine("Missing file argument");
                                    goto endparse;
                                }

                                // The hash comes back through the out parameter and is printed as
                                // hex only when the call reports success.
                                bool success = Crypto.GetFileSHA256Hash(args[i + 1], out fileHash);
                                var status = success ? "SUCCESS" : "FAILED";

                                Console.WriteLine("File Hash: " + status);

                                if (success)
                                {
                                    Console.WriteLine(fileHash.ToHexString());
                                }

                                // Returns 0 whether or not hashing succeeded; the outcome shows
                                // only in the printed SUCCESS or FAILED line.
                                return 0;
                            }
                            else if (string.Equals(args[i], "/enable"))
                            {
                                if (i + 1 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine("Missing enable argument");
                                    goto endparse;
                                }

                                // Accepts a comma-separated list with no spaces, such as "/enable
                                // required,hide", which ORs MarkAppRequired and HideNotifications
                                // into operationFlags. Words are matched exactly, and unknown
                                // words are ignored.
                                string[] flagsarray = args[i + 1].Split(new char[] { ',' });
                                foreach (string arg in flagsarray)
                                {
                                    if (string.Equals(arg, "assume"))
                                    {
                                        operationFlags |= OperationFlags.IsPreviouslyInstalled;
                                    }
                                    else if (string.Equals(arg, "required"))
                                    {
                                        operationFlags |= OperationFlags.MarkAppRequired;
                                    }
                                    else if (string.Equals(arg, "hide"))
                                    {
                                        operationFlags |= OperationFlags.HideNotifications;
                                    }
                                    else if (string.Equals(arg, "forceremoval"))
                                    {
                                        operationFlags |= OperationFlags.ForceRemoval;
                                    }
                                    else if (string.Equals(arg, "forceinstall"))
                                    {
                                        operationFlags |= OperationFlags.ForceInstall;
                                    }
                                    else if (string.Equals(arg, "delayed"))
                                    {
                                        // "delayed" sets no bit; it switches installImmediate off
                                        // for the deferred deploy or rollback call.
                                        installImmediate = false;
                                    }
                                }
                            }
                            else if (string.Equals(args[i], "/flags"))
                            {
                                if (i + 1 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine("Missing enable argument");
                                    goto endparse;
                                }

                                uint flags;
                                // A value that is not an unsigned decimal number is skipped
                                // without a message, leaving the flags unchanged.
                                if (!uint.TryParse(args[i + 1], out flags))
                                {
                                    continue;
                                }

                                // The number is cast straight to OperationFlags, so any bit
                                // pattern is accepted. "/flags 3" ORs in whichever members have
                                // values 1 and 2.
                                operationFlags |= (OperationFlags)flags;
                            }
                            else if (string.Equals(args[i], "/addcm"))
                            {
                                if (i + 1 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine("Missing content manifest file");
                                    goto endparse;
                                }

                                // Maps the store's bool result to 0 for true and 1 for false.
                                return deploymentStore.AddContentManifestFile(args[i + 1]) ? 0 : 1;
                            }
                            else if (string.Equals(args[i], "/delcm"))
                            {
                                if (i + 1 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine("Missing {contentid}");
                                    goto endparse;
                                }

                                Guid contentId;
                                if (!Guid.TryParse(args[i + 1], out contentId))
                                {
                                    // An invalid GUID only ends parsing. With nothing pending, the
                                    // run prints usage and returns 1.
                                    goto endparse;
                                }

                                // The store's integer result is returned unchanged as the exit
                                // code.
                                return deploymentStore.DeleteContentManifest(contentId);
                            }
                            else if (string.Equals(args[i], "/refreshcm"))
                            {
                                if (i + 2 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine("Missing {appid} {cm.xml}");
                                    goto endparse;
                                }

                                // Writes the shared updateAppId. On failure TryParse leaves it as
                                // Guid.Empty and parsing ends.
                                if (!Guid.TryParse(args[i + 1], out updateAppId))
                                {
                                    goto endparse;
                                }

                                return deploymentStore.RefreshContentManifestFile(updateAppId, args[i + 2]) ? 0 : 1;
                            }
                            else if (string.Equals(args[i], "/adddm"))
                            {
                                if (i + 1 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine("Missing deployment and/or content manifests");
                                    goto endparse;
                                }

                                // Deferred: only the path is stored here. The manifest is added at
                                // endparse together with userSid, so /user may come before or
                                // after /adddm.
                                deploymentManifestFilePath = args[i + 1];
                                isUpdateDeploymentManifestFile = true;
                            }
                            else if (string.Equals(args[i], "/deldm"))
                            {
                                if (i+1 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine("Missing {appid}");
                                    goto endparse;
                                }

                                // Same pattern as /refreshcm: a non-GUID id ends parsing without a
                                // message.
                                if (!Guid.TryParse(args[i + 1], out updateAppId))
                                {
                                    goto endparse;
                                }

                                return deploymentStore.DeleteDeploymentManifest(updateAppId);
                            }
                            else if (string.Equals(args[i], "/addpolicy"))
                            {
                                if (i + 1 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine("Missing policy");
                                    goto endparse;
                                }

                                // Deferred until endparse, where it uses updateAppId. The app id
                                // therefore comes from a separate /appid switch, as in "/addpolicy
                                // p.json /appid {guid}".
                                policyLocation = args[i + 1];
                            }
                            else if (string.Equals(args[i], "/delpolicy"))
                            {
                                // Unlike /deldm, missing or invalid ids here print a message and
                                // return 1 directly instead of jumping to endparse.
                                if (i + 1 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine("Missing {appid}");
                                    return 1;
                                }

                                if (!Guid.TryParse(args[i + 1], out updateAppId))
                                {
                                    Console.WriteLine("Invalid appid: " + args[i+1]);
                                    return 1;
                                }

                                return deploymentStore.DeletePolicy(updateAppId);
                            }
                            else if (string.Equals(args[i], "/appid"))
                            {
                                if (i + 1 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine("Missing {appid}");
                                    goto endparse;
                                }

                                // A valid id stores updateAppId and moves on to the next token.
                                // The next token is the id itself, which then falls through
                                // harmlessly.
                                if (Guid.TryParse(args[i + 1], out updateAppId))
                                {
                                    continue;
                                }
                                // An invalid id ends parsing, and any action already pending still
                                // runs at endparse with updateAppId as Guid.Empty.
                                Console.WriteLine("Invalid appid: " + args[i+1]);
                                goto endparse;
                            }
                            else if (string.Equals(args[i], "/timeout"))
                            {
                                if (i + 1 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine("Missing {timeout}");
                                    goto endparse;
                                }

                                // A non-numeric value keeps the default of 150 without any
                                // message.
                                if (int.TryParse(args[i + 1], out int parsedTimeout)) { operationTimeout = parsedTimeout; }
                            }
                            else if (string.Equals(args[i], "/installStatus", StringComparison.OrdinalIgnoreCase))
                            {
                                if (i + 1 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine("Missing {installStatus}");
                                    goto endparse;
                                }

                                // Only this switch is compared case-insensitively inside the
                                // default branch, so "/installstatus" and "/installStatus" both
                                // work.
                                if (uint.TryParse(args[i + 1], out uint parsedStatus)) { installStatus = parsedStatus; }
                            }
                            else if (string.Equals(args[i], "/appname"))
                            {
                                if (i + 1 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine("Missing {appname}");
                                    goto endparse;
                                }

                                // Takes the next token verbatim, even one that starts with "/".
                                appName = args[i + 1];
                            }
                            else if (string.Equals(args[i], "/deadline"))
                            {
                                if (i + 1 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine("Missing {deadline}");
                                    goto endparse;
                                }

                                // A non-numeric value keeps the default of 60 without any message.
                                if (int.TryParse(args[i + 1], out int parsedDeadline)) { appDeadline = parsedDeadline; }
                            }
                            else if (string.Equals(args[i], "/getallapps"))
                            {
                                // The optional SID is the next token unless that token is another
                                // switch. Without it, any userSid set by an earlier /user is used,
                                // or an empty string if there was none.
                                if (i + 1 < (args?.Length ?? 0) && !args[i + 1].StartsWith("/"))
                                {
                                    userSid = args[i + 1];
                                }

                                // true selects the full list; /getapps passes false for the list
                                // without hidden apps.
                                return deployment.GetApps(userSid, true);
                            }
                            else if (string.Equals(args[i], "/refreshappsfromregistry"))
                            {
                                // /refreshappsfromregistry and /refreshappsfromregistryV2 both
                                // take the same path through CallRefreshAppsAsync.
                                return await CallRefreshAppsAsync().ConfigureAwait(false);
                            }
                            else if (string.Equals(args[i], "/refreshappsfromregistryV2"))
                            {
                                return await CallRefreshAppsAsync().ConfigureAwait(false);
                            }
                            else if (string.Equals(args[i], "/deletearchiveappsfromcache"))
                            {
                                // Holds the mutex named Global\SfdOperationQueueMutex around the
                                // cache deletion. The await using releases it when the block
                                // exits, including when DeleteArchivedAppsfromHubCacheAsync
                                // throws.
                                await using (AsyncMutex operationMutex = new AsyncMutex("Global\\SfdOperationQueueMutex"))
                                {
                                    // CancellationToken.None means nothing here can cancel the
                                    // wait for the mutex.
                                    await operationMutex.AcquireAsync(CancellationToken.None).ConfigureAwait(false);
                                    return await deployment.DeleteArchivedAppsfromHubCacheAsync().ConfigureAwait(false);
                                }
                            }
                            else if (string.Equals(args[i], "/help"))
                            {
                                PrintListOfSupportedCommands();
                                return 0;
                            }
                            else if (string.Equals(args[i], "/getapps"))
                            {
                                if (i + 1 < (args?.Length ?? 0) && !args[i + 1].StartsWith("/"))
                                {
                                    userSid = args[i + 1];
                                }

                                return deployment.GetApps(userSid, false);
                            }
                            else if (string.Equals(args[i], "/getapp"))
                            {
                                // Both positional values are optional and are skipped when they
                                // look like switches. With no app id, an empty string is passed
                                // on.
                                var appId = string.Empty;
                                if (i + 1 < (args?.Length ?? 0) && !args[i + 1].StartsWith("/"))
                                {
                                    appId = args[i + 1];
                                }

                                // The SID is read from the second token even when the first token
                                // was a switch. In "/getapp /x S-1-5-18", for example, appId stays
                                // empty while userSid is set.
                                if (i + 2 < (args?.Length ?? 0) && !args[i + 2].StartsWith("/"))
                                {
                                    userSid = args[i + 2];
                                }

                                return deployment.GetApp(appId, userSid);
                            }
                            else if (string.Equals(args[i], "/getallarchivedapps"))
                            {
                                if (i + 1 < (args?.Length ?? 0) && !args[i + 1].StartsWith("/"))
                                {
                                    userSid = args[i + 1];
                                }

                                // true asks for all archived apps, and /getarchivedapps passes
                                // false for the unhidden ones.
                                return deployment.GetArchivedApps(userSid, true);
                            }
                            else if (string.Equals(args[i], "/getarchivedapps"))
                            {
                                if (i + 1 < (args?.Length ?? 0) && !args[i + 1].StartsWith("/"))
                                {
                                    userSid = args[i + 1];
                                }

                                return deployment.GetArchivedApps(userSid, false);
                            }
                            else if (string.Equals(args[i], "/getarchivedapp"))
                            {
                                var appId = string.Empty;
                                if (i + 1 < (args?.Length ?? 0) && !args[i + 1].StartsWith("/"))
                                {
                                    appId = args[i + 1];
                                }

                                if (i + 2 < (args?.Length ?? 0) && !args[i + 2].StartsWith("/"))
                                {
                                    userSid = args[i + 2];
                                }

                                return deployment.GetArchivedApp(appId, userSid);
                            }
                            else if (string.Equals(args[i], "/reboot"))
                            {
                                // Needs both an action and an app token after /reboot; with fewer,
                                // it returns 1 at once.
                                if (i + 2 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine("Missing reboot arguments.");
                                    return 1;
                                }

                                rebootAction = args[i + 1];
                                // The result of TryParse is not checked. A non-GUID token sets
                                // updateAppId to Guid.Empty, which UpdateAppReboot then receives.
                                Guid.TryParse(args[i + 2], out updateAppId);

                                // Deferred so /appname, /installStatus, /timeout, /deadline and
                                // /user can appear anywhere on the line; all of them are collected
                                // before UpdateAppReboot runs.
                                isReboot = true;
                            }
                            else if (string.Equals(args[i], "/querystore"))
                            {
                                // Prints the app store, then a blank line, then the content store,
                                // and always returns 0.
                                deployment.QueryAppStore();
                                Console.WriteLine();
                                deployment.QueryContentStore();
                                return 0;
                            }
                            else if (string.Equals(args[i], "/reset"))
                            {
                                if (i + 1 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine("Missing reset argument.");
                                    return 1;
                                }

                                // The reset target, such as "acls", is passed through unchanged,
                                // and its result is the exit code.
                                return deployment.Reset(args[i + 1]);
                            }
                            else if (string.Equals(args[i], "/notifyhub"))
                            {
                                sendhubNotifications = true;
                                // Clears any SID set by an earlier /user, so only the SID given
                                // after /notifyhub, or a later /user, is used.
                                userSid = string.Empty;

                                // Rejects a next token that is neither a switch nor a GUID. If the
                                // next token is a switch, updateAppId keeps any value set earlier,
                                // for example by /appid.
                                if ((i + 1) < (args?.Length ?? 0) && !args[i + 1].StartsWith("/") && !Guid.TryParse(args[i + 1], out updateAppId))
                                {
                                    Console.WriteLine($"Invalid deploy manifest id {args[i+1]}.");
                                    return 1;
                                }

                                // The second token, when present and not a switch, is taken as the
                                // user SID without checking its format.
                                if ((i + 2) < (args?.Length ?? 0) && !args[i + 2].StartsWith("/"))
                                {
                                    userSid = args[i + 2];
                                }
                            }
                            else if (string.Equals(args[i], "/delay"))
                            {
                                // 60 seconds is the default. "/delay 5" waits 5 seconds, and a
                                // non-numeric or switch-like token keeps 60.
                                var delayTimespan = TimeSpan.FromSeconds(60.0);
                                int delaySeconds;
                                if ((i + 1) < (args?.Length ?? 0) && !args[i + 1].StartsWith("/") && int.TryParse(args[i + 1], out delaySeconds))
                                {
                                    delayTimespan = TimeSpan.FromSeconds(delaySeconds);
                                }

                                Console.WriteLine($"Delaying {delayTimespan.TotalSeconds:0.##} seconds then exiting.");
                                // Waits and exits with 0 without doing anything else, so any other
                                // switches on the line are ignored.
                                await Task.Delay(delayTimespan).ConfigureAwait(false);
                                return 0;
                            }
                            else if (string.Equals(args[i], "/rollbackuser"))
                            {
                                // Same rule as /user: a value starting with "s" is taken as the
                                // SID, otherwise a single space is stored. It is used only to
                                // build the rollback settings.
                                if ((i + 1) < (args?.Length ?? 0) && args[i + 1].StartsWith("s", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    rollbackUserSid = args[i + 1];
                                }
                                else
                                {
                                    rollbackUserSid = " ";
                                }
                            }
                            else if (string.Equals(args[i], "/rollback"))
                            {
                                // No following token leaves rollbackAppId empty. A following token
                                // that is not a GUID fails the run at once, and that token is
                                // logged.
                                if (i + 1 < (args?.Length ?? 0) && !Guid.TryParse(args[i + 1], out rollbackAppId))
                                {
                                    Logger.TraceSource.Error("Invalid rollback App Id " + args[i + 1]);
                                    return 1;
                                }
                            }
                            else if (string.Equals(args[i], "/targetedUserSid"))
                            {
                                if (i + 1 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine($"Missing required {{userSid}} parameter for /targetedUserSid command.");
                                    return 1;
                                }
                                // Stores the SID and returns the result straight away; anything
                                // after it on the line is ignored.
                                return deployment.SetTargetedUserSid(args[i + 1]);
                            }
                            else if (string.Equals(args[i], "/wipe"))
                            {
                                Console.WriteLine("Wipe enabled");
                                // Deferred: the wipe runs under the mutex at endparse and takes
                                // precedence over any /deploy action on the same line.
                                isWipe = true;
                            }
                            else if (string.Equals(args[i], "/deletelocuri"))
                            {
                                Console.WriteLine("Deleting legacy loc URIs");
                                return deployment.DeleteLocURIs();
                            }
                            else if (string.Equals(args[i], "/unregcsp"))
                            {
                                // Looks for the DLL only in the Windows system folder returned for
                                // SpecialFolder.System.
                                var dllPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.System), "LanvaRenMDM.dll");
                                if (File.Exists(dllPath))
                                {
                                    try
                                    {
                                        // The false argument asks for unregistration rather than
                                        // registration, and S_OK is the only result treated as
                                        // success.
                                        HRESULT hr = Kernel32.RegisterDll(dllPath, false);
                                        if (hr != HRESULT.S_OK)
                                        {
                                            Console.WriteLine("Failed to unregister the csp.");
                                            Logger.TraceSource.Error($"CSP unregistration failed with {hr}");
                                        }
                                        else
                                        {
                                            Console.WriteLine("Succeeded to unregister the csp.");
                                            Logger.TraceSource.Information("CSP unregistration succeeded.");
                                            // The only path through /unregcsp that returns 0; a
                                            // failed HRESULT, an exception or a missing file all
                                            // reach the return 1 below.
                                            return 0;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        Console.WriteLine("Failed to unregister the csp.");
                                        Logger.TraceSource.Error("CSP unregistration failed with exception " + e.Message);
                                    }
                                }
                                else
                                {
                                    Logger.TraceSource.Error("LanvaRenMDM.dll does not exist.");
                                }

                                return 1;
                            }
                            else if (string.Equals(args[i], "/archiveapp"))
                            {
                                if (i + 1 >= (args?.Length ?? 0))
                                {
                                    Console.WriteLine($"Missing required {{appid}} parameter for /archiveapp command.");
                                    return 1;
                                }

                                string appIdToArchive = args[i + 1];
                                // A malformed id prints a message and returns 1 instead of
                                // reaching ArchiveApp.
                                if (!Guid.TryParse(appIdToArchive, out Guid actualAppId))
                                {
                                    Console.WriteLine($"Invalid appid: {appIdToArchive}");
                                    return 1;
                                }

                                // ArchiveApp's result is the exit code.
                                return deployment.ArchiveApp(actualAppId);
                            }

                            break;
                    }
                }

// Reached when the loop ends or a switch jumps here. Only one pending action runs, in this order:
// /addpolicy, /adddm, /reboot, /notifyhub, then under the mutex /wipe and finally the /deploy
// action. For example "/adddm dm.xml /reboot add {g}" only adds the manifest.
endparse:
                if (policyLocation != null)
                {
                    return deploymentStore.AddPolicy(updateAppId, policyLocation);
                }
                else if (isUpdateDeploymentManifestFile)
                {
                    // Manifest addition is the only deferred store change done under the operation
                    // mutex; the bool result maps to 0 or 1.
                    await using (AsyncMutex operationMutex = new AsyncMutex("Global\\SfdOperationQueueMutex"))
                    {
                        await operationMutex.AcquireAsync(CancellationToken.None).ConfigureAwait(false);
                        return deploymentStore.AddDeploymentManifestFile(deploymentManifestFilePath, userSid) ? 0 : 1;
                    }
                }
                else if (isReboot)
                {
                    // Passes every option gathered during parsing; options that were not given
                    // arrive as their defaults, such as 150, 60 and uint.MaxValue.
                    return deployment.UpdateAppReboot(rebootAction, updateAppId, appName, userSid, operationTimeout, appDeadline, installStatus);
                }
                else if (sendhubNotifications)
                {
                    return await deployment.NotifyHubAsync(updateAppId, userSid).SuppressContextFlow();
                }

                // The mutex is taken even when no wipe or deploy action is pending, so a run that
                // ends in the usage text still waits for it first.
                await using (AsyncMutex operationMutex = new AsyncMutex("Global\\SfdOperationQueueMutex"))
                {
                    await operationMutex.AcquireAsync(CancellationToken.None).ConfigureAwait(false);
                    if (isWipe)
                    {
                        return await uninstall.WipeAsync().ConfigureAwait(false);
                    }
                    else if (string.Equals(deployAction, "install"))
                    {
                        // Rollback is used only for "install" with /rollback and at least one app
                        // id; it installs only the first id, deployApps[0], and ignores the rest.
                        if (rollbackAppId != Guid.Empty && !deployApps.IsNullOrEmpty<Guid>())
                        {
                            SecurityIdentifier rbUserSid = null;
                            SecurityIdentifier installUserSid = null;
                            // Each string is turned into a SecurityIdentifier through the out
                            // parameter. A null result makes the matching setting null.
                            deployment.GetUserSid(rollbackUserSid, out rbUserSid);
                            deployment.GetUserSid(userSid, out installUserSid);
                            AppRollbackSetting settings = new AppRollbackSetting()
                            {
                                RollbackUserSid = rbUserSid != null ? rbUserSid.ToString() : null,
                                RollbackAppId = rollbackAppId,
                                InstallUserSid = installUserSid != null ? installUserSid.ToString() : null,
                                InstallAppId = deployApps[0],
                            };
                            return await deployment.RollbackInstallAsync(operationFlags, mdmAccountId, installImmediate, requeue, settings).ConfigureAwait(false);
                        }
                        else
                        {
                            // Without rollback, all collected app ids go in one call, along with
                            // userSid, the flags, the account id and the /wait and delayed
                            // choices.
                            return await deployment.InstallAsync(userSid, operationFlags, mdmAccountId, installImmediate, requeue, deployApps).ConfigureAwait(false);
                        }
                    }
                    else if (string.Equals(deployAction, "uninstall"))
                    {
                        return await deployment.UninstallAsync(userSid, operationFlags, mdmAccountId, installImmediate, requeue, deployApps).ConfigureAwait(false);
                    }
                    else if (string.Equals(deployAction, "detect"))
                    {
                        // Any other deployAction, including an empty one from a rejected app id,
                        // matches nothing here. The mutex is then released and the run falls
                        // through to the usage text.
                        return await deployment.DetectAsync(userSid, operationFlags, mdmAccountId, installImmediate, requeue, deployApps).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception e)
            {
                // The full exception text is both printed and traced, and the run returns 1.
                var exceptionMessage = "Unhandled exception: " + e;
                Console.WriteLine(exceptionMessage);
                Logger.TraceSource.Error(exceptionMessage);
                return 1;
            }

            // Reached only when nothing returned earlier, such as with no arguments, "/?", or a
            // cancelled /deploy. The run prints usage and returns 1.
            Console.WriteLine("Arguments:");
            PrintListOfSupportedCommands();
            return 1;
        }
        
        /// <summary>
        /// Used by both registry refresh switches; holds the operation mutex around
        /// RefreshAppsV2FromRegistryAsync and returns that call's result as the exit code.
        /// </summary>
        private async Task<int> CallRefreshAppsAsync()
        {
            await using (AsyncMutex operationMutex = new AsyncMutex("Global\\SfdOperationQueueMutex"))
            {
                await operationMutex.AcquireAsync(CancellationToken.None).ConfigureAwait(false);
                return await deployment.RefreshAppsV2FromRegistryAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Prints one indented line per entry in commands, adding " -- " and the description only
        /// when the description is not empty, then a final line for "/h".
        /// </summary>
        private void PrintListOfSupportedCommands()
        {
            foreach (var command in commands)
            {
                // For example the "/version" entry prints as "[/version -- Display SFD version in
                // use.".
                Console.WriteLine("           [" + command.Key + (string.IsNullOrEmpty(command.Value) ? string.Empty : " -- " + command.Value));
            }

            Console.WriteLine("           [/h");
        }

        private void PrintDeployCmdVersion()
        {
            // Reads the file version resource of the executing assembly's file on disk, not the
            // assembly version attribute.
            var fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            // Write rather than WriteLine, so the output is the bare version string with no line
            // break.
            Console.Write(fileVersionInfo.FileVersion);
        }
    }
}
