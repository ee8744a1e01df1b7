/*
 * Stand-in for the management server the agent talks to (device services and devices gateway), for
 * local runs and tests. It is NOT the real server: it checks no credentials or signatures, mints random
 * tokens, and answers only the endpoints the agent's code calls, with the shapes that code parses.
 *
 *   dotnet run --project stubs/ManagementServer -- <port> [dataDir]
 *
 * It listens on localhost:<port> only, over HTTPS (the agent builds every URL as "https://" + server).
 * The first run writes a self-signed certificate for localhost to <dataDir>/server.pfx and
 * <dataDir>/server.crt (PEM); the agent's machine must trust server.crt. dataDir defaults to
 * ./management-server-data.
 *
 * Data folder:
 *   received/<name>/<device>/<time>-<n>.<json|xml|bin>  one file per request the agent sent (body as
 *       received; a bodyless notification keeps its path and query). <name> is the route name in the
 *       table below, <device> the device id of the path (or of the uid/udid query value), "_" if none.
 *       Command acknowledgements go to received/command-acks/<udid>/, the processor's other posts (the
 *       device's check-ins for its commands) to received/check-ins/<udid>/; uploaded log files are joined from
 *       their chunks into received/logs/<device>/<file name>; enrollment steps go to
 *       received/enrollment/<device>/<time>-<n>-<step>.<ext>, in the order the agent sent them.
 *   commands/<udid>/<n>-<id>.xml  queued commands, oldest first: "<cmd><id/><type/><parms/></cmd>".
 *       The command processor hands out the oldest; the agent's acknowledgement (cmdId) removes it.
 *   received/published/<path>/<time>-<n>.<ext>  what the agent posted to a published path no route names (the
 *       application manager's acknowledgement); a GET of such a path gets its published answer.
 *   published/<path>/answer  the answer a person published for that request path (lower case, without
 *       query). SettingsEndpoint.aspx adds /<uid>/<configtypeid>, windowsagentupdate /<uid>,
 *       VIdmConfigDetailsEndpoint /<id>. Without one, a route gives its empty answer (an empty list, no
 *       resources, no body, one enrollment user for every device's .../user) or 404 where the code expects a
 *       single item.
 *
 * Admin endpoints (same port):
 *   POST /admin/devices/{udid}/commands?type=N   queue a command; body (optional) is the XML placed
 *       inside <parms>, e.g. a <wap-provisioningdoc> for InstallProfile. N is the number of the
 *       DeviceQueueCommandType (016_VELVERENWin32AgentEntity), e.g. 7 InstallProfile, 4 DeviceLock.
 *   PUT  /admin/published/{path}   publish the body as the answer for {path}, e.g. the desired-state
 *       resources devicesgateway/users/{user}/devices/{device}/resources or the workflow definitions
 *       devicesgateway/devices/{device}/workflows/query.
 *   POST /admin/devices/{udid}/wakeups?command=SYNC   queue a wake-up (SYNC, DSM_SYNC, DM_SYNC, SENSOR_SYNC;
 *       body: its AdditionalNotificationData) for the device's next /dranerio poll.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace ManagementServer
{
    public static class ManagementServerApp
    {
        private const string EmptyList = "[]";
        private const string NoBody = "";

        /// <summary>The one enrollment user every device's user details request (GET or POST .../user) gets.</summary>
        private const string EnrollmentUser = "{\"UserId\":\"1\",\"UserName\":\"user1\",\"AccountType\":\"Local\",\"LocationGroup\":\"GROUP1\",\"UserUuid\":\"5e2d1c4a-0000-4000-8000-000000000001\"}";

        /// <summary>Empty: answer when nothing is published ("{token}" is replaced by a new token; null
        /// means 404). Key: query values that take part in the published path.</summary>
        private sealed record Route(string Name, string Method, string Template, string Empty, int EmptyStatus = 200, string Key = null);

        private static readonly Route[] Routes =
        {
            // Enrollment and authentication
            new("beacon-probe", "GET", "/DeviceServices/LanvaRenBeacon.svc", NoBody),
            new("settings", "GET", "/deviceservices/SettingsEndpoint.aspx", "<settings />", Key: "uid,configtypeid"),
            new("pcrefresh", "POST", "/deviceservices/pcrefresh", NoBody),
            new("hmac", "POST", "/deviceservices/AuthenticationEndpoint.aws", "{\"Status\":\"OK\",\"AWHMACKey\":\"{token}\",\"AWAuthenticationToken\":\"{token}\"}"),
            new("device-ota", "GET", "/deviceservices/AuthorizationTokens/DeviceOta", "{\"token\":\"{token}\"}"),
            new("refresh-token", "GET", "/DeviceServices/Devices/{device}/Token", "{\"Token\":\"{token}\"}"),
            new("generate-ota", "GET", "/devicesgateway/devices/{device}/generate-ota", null),
            new("vidm-config", "GET", "/deviceservices/VIdmConfigDetailsEndpoint", null, Key: "id"),
            new("enrollment-status", "GET", "/deviceservices/awmdmsdk/v6/platform/{platform}/uid/{device}/status/enrollmentstatus", null),
            new("group-code", "GET", "/deviceservices/awmdmsdk/v6/platform/{platform}/uid/{device}/status/groupcode", null),
            new("user", "GET", "/deviceservices/awmdmsdk/v2/platform/{platform}/uid/{device}/user", EnrollmentUser),
            new("user", "POST", "/deviceservices/awmdmsdk/v2/platform/{platform}/uid/{device}/user", EnrollmentUser),
            new("unenroll", "GET", "/deviceservices/awmdmsdk/v1/platform/{platform}/uid/{device}/command/unenroll", NoBody),
            new("compliance", "POST", "/deviceservices/awmdmsdk/v6/platform/{platform}/uid/{device}/compliance", EmptyList),
            new("app-catalog", "GET", "/deviceservices/awmdmsdk/v3/appcatalog", EmptyList),
            new("device-event-log", "POST", "/deviceservices/awmdmsdk/v3/deviceeventlog", NoBody),
            new("checkout", "POST", "/deviceservices/awmdmsdk/v3/shareddevice/checkout/authenticate", null),
            new("accept-eula", "POST", "/deviceservices/awmdmsdk/v3/shareddevice/checkout/accepteula", null),
            new("user-by-id", "GET", "/deviceservices/awmdmsdk/v3/users/userid/{userid}", null),
            new("support-info", "POST", "/deviceservices/DeviceInfo.svc/GetSupportInfo", null),
            new("userswitch-authorize", "POST", "/devicesgateway/devices/{device}/userswitch/authorize", null),
            new("userswitch-checkout", "POST", "/devicesgateway/devices/{device}/userswitch/checkout", null),
            new("secure-beacon", "POST", "/deviceservices/SecureBeacon", "{\"AgentSenttingPayload\":\"\"}"),
            new("reset-bios-password", "POST", "/DeviceServices/Devices/{device}/ResetBiosPassword", NoBody),
            new("bios-passwords", "POST", "/devicesgateway/devices/{device}/bios/passwords", NoBody),
            new("discovery", "GET", "/deviceservices/Discovery.svc", NoBody),
            new("discovery", "POST", "/deviceservices/Discovery.svc", null),

            // Samples, keys, statuses
            new("interrogator", "POST", "/DeviceServices/Interrogator/InterrogatorHandler.ashx", NoBody),
            new("device-samples", "POST", "/devicesgateway/device-samples/v1/devices/{device}", NoBody),
            new("interrogator-samples", "POST", "/devicesgateway/device-samples/v1/devices/{device}/interrogators", NoBody),
            new("application-samples", "PUT", "/devicesgateway/devices/v1/{device}/application-samples", NoBody),
            new("devicesensor-samples", "POST", "/deviceservices/devices/{device}/samples/devicesensor", NoBody),
            new("script-samples", "POST", "/deviceservices/devices/{device}/samples/scripts", NoBody),
            new("managed-apps-status", "PUT", "/devicesgateway/devices/{device}/managed-apps/status", NoBody),
            new("apps-status", "PUT", "/devicesgateway/devices/{device}/apps/status", NoBody),
            new("device-log", "POST", "/devicesgateway/device-log/devices/{device}", NoBody),
            new("disk-encryption", "POST", "/deviceservices/DiskEncryption/v2/platform/{platform}/uid/{device}/DiskEncryptionSample", NoBody),
            new("bitlocker", "POST", "/deviceservices/bitlocker/{device}", NoBody),
            new("bitlockertogo", "POST", "/deviceservices/bitlockertogo/{device}", NoBody),
            new("sensor-metadata", "GET", "/deviceServices/devicesensors/metadata/{device}", EmptyList),
            new("sensor-definition", "GET", "/deviceServices/{**href}", null),
            new("legacy-logs", "POST", "/deviceservices/Logging.aspx", NoBody),

            // Events
            new("events", "POST", "/devicesgateway/devices/{device}/events", NoBody),
            new("device-actions-events", "POST", "/devicesgateway/devices/{device}/events/device-actions", NoBody),
            new("device-eventlogs", "POST", "/devicesgateway/devices/{device}/events/device-eventlogs", NoBody),
            new("resources-events", "POST", "/devicesgateway/devices/{device}/events/resources", NoBody),

            // Desired state
            new("resources", "GET", "/devicesgateway/users/{user}/devices/{device}/resources", "{\"resources\":[],\"resource_actions\":[],\"token\":\"{token}\"}"),
            new("actions-status", "POST", "/devicesgateway/users/{user}/devices/{device}/resources/actions-status", NoBody, 204),
            new("overrides", "POST", "/devicesgateway/users/{user}/devices/{device}/resources/overrides", NoBody),
            new("device-actions", "POST", "/devicesgateway/users/{user}/devices/{device}/device-actions", EmptyList),
            new("lookups", "GET", "/devicesgateway/users/{user}/devices/{device}/lookups", EmptyList),
            new("profiles", "GET", "/devicesgateway/users/{user}/devices/{device}/profiles", "{\"profiles\":[]}"),
            new("profiles-status", "POST", "/devicesgateway/users/{user}/devices/{device}/profiles/status", NoBody),
            new("resources-status", "POST", "/devicesgateway/devices/{device}/resources/status", NoBody),
            new("resources-validation", "POST", "/devicesgateway/devices/{device}/resources/validation", EmptyList),
            new("apps-query", "POST", "/devicesgateway/devices/{device}/apps/query", EmptyList),
            new("applications-metadata", "POST", "/devicesgateway/devices/{device}/applications/metadata", EmptyList),
            new("scripts-query", "POST", "/devicesgateway/devices/{device}/scripts/query", null),
            new("sensors-query", "POST", "/devicesgateway/devices/{device}/sensors/query", null),
            new("time-windows-query", "POST", "/devicesgateway/devices/{device}/time-windows/query", EmptyList),
            new("domains", "POST", "/devicesgateway/devices/{device}/domains/{domain}", null),
            new("offline-domain-join", "POST", "/devicesgateway/devices/{device}/offlinedomainjoin/generateblob", NoBody),
            new("deem", "GET", "/devicesgateway/devices/{device}/deem/{policy}", null),
            new("resource-signing", "GET", "/devicesgateway/devices/{device}/resource-signing/configuration", "{\"resource_signing_enabled\":false}"),
            new("targeted-system-updates", "POST", "/devicesgateway/devices/{device}/targeted-system-updates/query", "{\"total_count\":0,\"accepted_count\":0,\"failed_count\":0,\"accepted\":[],\"faults\":[]}"),

            // Workflows
            new("entitlements", "POST", "/devicesgateway/devices/{device}/entitlements/query", "{\"workflows\":[],\"is_dsm_feature_flag_enabled\":false,\"access_token\":\"{token}\"}"),
            new("workflows", "POST", "/devicesgateway/devices/{device}/workflows/query", EmptyList),
            new("workflow-config", "GET", "/devicesgateway/users/{user}/devices/{device}/workflows/{workflow}/config/{config}", null),
            new("workflows-status", "POST", "/devicesgateway/devices/{device}/workflows/status", NoBody),
            new("workflows-selective-status", "POST", "/devicesgateway/devices/{device}/workflows/selective-status", NoBody),
            new("workflow-server-step", "GET", "/devicesgateway/devices/{device}/workflows/{workflow}/status", NoBody, 304),
            new("profiles-query", "POST", "/devicesgateway/devices/{device}/profiles/query", EmptyList),

            // Baselines and updates
            new("baselines-status", "POST", "/DeviceServices/Baselines", NoBody),
            new("baselines", "GET", "/DeviceServices/Baselines", "{\"BaselineEntities\":[]}"),
            new("baselines-query", "POST", "/devicesgateway/devices/{device}/baselines/query", EmptyList),
            new("agent-update", "GET", "/DeviceServices/windowsagentupdate", null, Key: "uid"),
            new("system-apps-upgrade", "POST", "/devicesgateway/devices/{device}/system-apps-upgrade", "{\"available_system_apps\":[]}"),
        };

        private static readonly object Sync = new object();
        private static int sequence;

        public static async Task Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: ManagementServer <port> [dataDir]");
                Environment.ExitCode = 2;
                return;
            }

            var app = Build(port, args.Length > 1 ? args[1] : "management-server-data");
            Console.WriteLine($"Management server stand-in on https://localhost:{port}/");
            await app.RunAsync().ConfigureAwait(false);
        }

        public static WebApplication Build(int port, string dataDir)
        {
            dataDir = Path.GetFullPath(dataDir);
            Directory.CreateDirectory(dataDir);
            var certificate = LoadOrCreateCertificate(dataDir);

            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(options => options.ListenLocalhost(port, listen => listen.UseHttps(certificate)));
            var app = builder.Build();

            app.MapPost("/deviceservices/awmdmsdk/v3/processor", context => ProcessorAsync(context, dataDir));
            app.MapPost("/deviceservices/windowspc/Processor.aspx", context => ProcessorAsync(context, dataDir));
            app.MapPost("/deviceservices/enrollment/{**step}", context => EnrollmentStepAsync(context, dataDir));
            app.MapPost("/dranerio", context => DranerioAsync(context, dataDir));
            app.MapPost("/devicesgateway/devices/{device}/log-transaction", context => StartLogTransactionAsync(context, dataDir));
            app.MapPut("/devicesgateway/devices/{device}/log-transaction/{transaction}/chunk/{chunk:int}", context => LogChunkAsync(context, dataDir));
            app.MapPost("/devicesgateway/devices/{device}/logs", context => MergeLogAsync(context, dataDir));
            foreach (var route in Routes)
            {
                app.MapMethods(route.Template, new[] { route.Method }, context => AnswerAsync(context, route, dataDir));
            }

            app.MapPost("/admin/devices/{device}/commands", context => QueueCommandAsync(context, dataDir));
            app.MapPost("/admin/devices/{device}/wakeups", context => QueueWakeUpAsync(context, dataDir));
            app.MapPut("/admin/published/{**path}", async context =>
            {
                var file = PublishedFile(dataDir, "/" + (string)context.Request.RouteValues["path"]);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                await File.WriteAllBytesAsync(file, await ReadBodyAsync(context)).ConfigureAwait(false);
                context.Response.StatusCode = 204;
            });

            // Any other path a person published (e.g. the application manager's URL): a GET gets the answer, a POST is kept.
            app.MapMethods("/{**path}", new[] { "GET", "POST" }, context => PublishedPathAsync(context, dataDir));
            return app;
        }

        /// <summary>
        /// A path no route names, answered only when a person published it: a GET gets the published answer (the
        /// application manager's product manifest), a POST (its acknowledgement) is kept in received/published/{path}/.
        /// </summary>
        private static async Task PublishedPathAsync(HttpContext context, string dataDir)
        {
            var published = PublishedFile(dataDir, context.Request.Path.Value);
            if (!File.Exists(published))
            {
                context.Response.StatusCode = 404;
                return;
            }

            if (HttpMethods.IsGet(context.Request.Method))
            {
                await WriteAsync(context, 200, await File.ReadAllBytesAsync(published).ConfigureAwait(false)).ConfigureAwait(false);
                return;
            }

            var path = Path.GetRelativePath(Path.Combine(dataDir, "published"), Path.GetDirectoryName(published));
            Record(dataDir, "published", path, await ReadBodyAsync(context).ConfigureAwait(false));
            context.Response.StatusCode = 200;
        }

        private static async Task AnswerAsync(HttpContext context, Route route, string dataDir)
        {
            var body = await ReadBodyAsync(context).ConfigureAwait(false);
            var request = context.Request;
            Record(dataDir, route.Name, DeviceOf(request), body.Length > 0 ? body : Encoding.UTF8.GetBytes(request.Path + request.QueryString));

            var key = request.Path.Value;
            foreach (var name in (route.Key ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                key += "/" + request.Query[name];
            }

            var published = PublishedFile(dataDir, key);
            if (File.Exists(published))
            {
                await WriteAsync(context, 200, await File.ReadAllBytesAsync(published).ConfigureAwait(false)).ConfigureAwait(false);
            }
            else if (route.Empty == null)
            {
                context.Response.StatusCode = 404;
            }
            else
            {
                var answer = Regex.Replace(route.Empty, "\\{token\\}", _ => Guid.NewGuid().ToString("N"));
                await WriteAsync(context, route.EmptyStatus, Encoding.UTF8.GetBytes(answer)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The command processor: the agent posts &lt;Command&gt; with its uid; with a cmdId it acknowledges
        /// that command (status 1 success, 2 failure), which leaves the queue. The answer is the oldest
        /// queued command of the device, or no body when none is left.
        /// </summary>
        private static async Task ProcessorAsync(HttpContext context, string dataDir)
        {
            var body = await ReadBodyAsync(context).ConfigureAwait(false);
            XElement command;
            try
            {
                command = XDocument.Parse(Encoding.UTF8.GetString(body)).Root;
            }
            catch (System.Xml.XmlException)
            {
                context.Response.StatusCode = 400;
                return;
            }

            var udid = Safe(command.Element("uid")?.Value);
            var commandId = command.Element("cmdId")?.Value;
            var queue = Path.Combine(dataDir, "commands", udid);
            string next = null;
            lock (Sync)
            {
                // A post without cmdId is the device's check-in for its commands.
                Record(dataDir, string.IsNullOrEmpty(commandId) ? "check-ins" : "command-acks", udid, body);
                if (!string.IsNullOrEmpty(commandId))
                {
                    foreach (var done in Directory.Exists(queue) ? Directory.GetFiles(queue, "*-" + Safe(commandId) + ".xml") : Array.Empty<string>())
                    {
                        File.Delete(done);
                    }
                }

                var first = Directory.Exists(queue) ? Directory.GetFiles(queue, "*.xml").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault() : null;
                if (first != null)
                {
                    next = File.ReadAllText(first);
                }
            }

            await WriteAsync(context, 200, Encoding.UTF8.GetBytes(next ?? string.Empty)).ConfigureAwait(false);
        }

        private static async Task QueueCommandAsync(HttpContext context, string dataDir)
        {
            var parms = Encoding.UTF8.GetString(await ReadBodyAsync(context).ConfigureAwait(false));
            if (!int.TryParse((string)context.Request.Query["type"], out var type))
            {
                context.Response.StatusCode = 400;
                return;
            }

            var id = Guid.NewGuid().ToString();
            var command = new XElement("cmd", new XElement("id", id), new XElement("type", type));
            if (!string.IsNullOrWhiteSpace(parms))
            {
                try
                {
                    command.Add(XElement.Parse("<parms>" + parms + "</parms>"));
                }
                catch (System.Xml.XmlException)
                {
                    context.Response.StatusCode = 400;
                    return;
                }
            }

            var queue = Path.Combine(dataDir, "commands", Safe((string)context.Request.RouteValues["device"]));
            lock (Sync)
            {
                Directory.CreateDirectory(queue);
                File.WriteAllText(Path.Combine(queue, $"{DateTime.UtcNow:yyyyMMddHHmmssfff}{Interlocked.Increment(ref sequence):D6}-{id}.xml"), command.ToString());
            }

            await WriteAsync(context, 200, Encoding.UTF8.GetBytes(command.ToString())).ConfigureAwait(false);
        }

        /// <summary>
        /// An enrollment step the agent posts (lanvarenenroll.aws/{step}, and the install and enroll URLs the
        /// steps name), kept in order under received/enrollment/{device}/ with the step's name. The answer is the
        /// one published for the path; else the step a silent enrollment needs next: the login credentials after
        /// the group (or welcome, user name), then the MDM install URL, whose answer names this server's install
        /// URL in container mode (the Windows MDM client is not there under Mono); the install URL gives the enroll
        /// URL, where the challenge call is answered with no body and the second call with the device's settings
        /// (a new authentication token, the UDID the agent sent, a new device UUID the agent names itself by
        /// on the devices gateway, the server's version, this server as the notification server AWACMClient polls).
        /// </summary>
        private static async Task EnrollmentStepAsync(HttpContext context, string dataDir)
        {
            var body = await ReadBodyAsync(context).ConfigureAwait(false);
            var request = context.Request;
            var step = request.Path.Value.Split('/').Last().ToLowerInvariant();
            var text = Encoding.UTF8.GetString(body);
            var plist = text.TrimStart().StartsWith("<") ? XElement.Parse(text) : null;
            var json = plist == null && text.Length > 0 ? JsonNode.Parse(text) : null;
            string PlistValue(string key) => plist.Descendants("key").FirstOrDefault(k => k.Value == key)?.ElementsAfterSelf().FirstOrDefault()?.Value;
            var device = plist != null ? PlistValue("UDID") : (string)json?["Device"]?["Identifier"];
            Record(dataDir, "enrollment", Safe(device), body, step);

            var published = PublishedFile(dataDir, request.Path);
            if (File.Exists(published))
            {
                await WriteAsync(context, 200, await File.ReadAllBytesAsync(published).ConfigureAwait(false)).ConfigureAwait(false);
                return;
            }

            var urls = $"https://{request.Host}/deviceservices/enrollment/";
            string answer;
            if (plist != null)
            {
                answer = !string.IsNullOrEmpty(PlistValue("CHALLENGE")) ? NoBody : new XElement("settings",
                    new XElement("parm", new XAttribute("name", "AuthenticationToken"), new XAttribute("value", Guid.NewGuid().ToString("N"))),
                    new XElement("parm", new XAttribute("name", "UDID"), new XAttribute("value", device ?? string.Empty)),
                    new XElement("parm", new XAttribute("name", "DeviceUuid"), new XAttribute("value", Guid.NewGuid())),
                    new XElement("parm", new XAttribute("name", "ServerVersion"), new XAttribute("value", "24.10.0.0")),
                    new XElement("parm", new XAttribute("name", "DRANERIOClient.ACMServer"), new XAttribute("value", request.Host.Host)),
                    new XElement("parm", new XAttribute("name", "DRANERIOClient.ACMPort"), new XAttribute("value", request.Host.Port ?? 443))).ToString();
            }
            else if (step == "mdminstall")
            {
                answer = new JsonObject { ["EnrollUrl"] = urls + "enroll" }.ToJsonString();
            }
            else
            {
                var next = step switch
                {
                    "validategroupidentifier" or "validategroupselector" or "displaywelcomemessage" or "validateusername" => "ValidateLoginCredentials",
                    "createmdminstallurl" => "RedirectToMdmInstallUrl",
                    _ => "CreateMdmInstallUrl",
                };
                var session = (string)json?["Header"]?["SessionId"];
                var nextStep = new JsonObject { ["Type"] = next };
                if (next == "RedirectToMdmInstallUrl")
                {
                    nextStep["InstallUrl"] = urls + "mdminstall";
                    nextStep["IsContainerModeEnabled"] = true;
                }

                answer = new JsonObject
                {
                    ["Header"] = new JsonObject { ["SessionId"] = string.IsNullOrEmpty(session) ? Guid.NewGuid().ToString("N") : session },
                    ["Status"] = new JsonObject { ["Code"] = 0 },
                    ["NextStep"] = nextStep,
                }.ToJsonString();
            }

            await WriteAsync(context, 200, Encoding.UTF8.GetBytes(answer)).ConfigureAwait(false);
        }

        /// <summary>
        /// The notification server the agent's AWACMClient polls (?awcmsessionid=..., its device id as SenderType
        /// of the JSON body; Synchronous, so the request is held up to 25 seconds until a wake-up is queued):
        /// answers the wake-ups queued for that device as Messages, oldest first, and drops them; no body when
        /// none came.
        /// </summary>
        private static async Task DranerioAsync(HttpContext context, string dataDir)
        {
            var body = await ReadBodyAsync(context).ConfigureAwait(false);
            var queue = Path.Combine(dataDir, "wakeups", Safe((string)JsonNode.Parse(body)["SenderType"]));
            var messages = new JsonArray();
            for (var waited = 0; messages.Count == 0 && waited < 25000 && !context.RequestAborted.IsCancellationRequested; waited += 250)
            {
                lock (Sync)
                {
                    foreach (var file in Directory.Exists(queue) ? Directory.GetFiles(queue).OrderBy(f => f, StringComparer.Ordinal) : Enumerable.Empty<string>())
                    {
                        messages.Add(JsonNode.Parse(File.ReadAllText(file)));
                        File.Delete(file);
                    }
                }

                await Task.Delay(messages.Count == 0 ? 250 : 0).ConfigureAwait(false);
            }

            await WriteAsync(context, 200, messages.Count == 0 ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(new JsonObject { ["Messages"] = messages }.ToJsonString())).ConfigureAwait(false);
        }

        private static async Task QueueWakeUpAsync(HttpContext context, string dataDir)
        {
            var data = Encoding.UTF8.GetString(await ReadBodyAsync(context).ConfigureAwait(false));
            var command = (string)context.Request.Query["command"];
            if (string.IsNullOrWhiteSpace(command))
            {
                context.Response.StatusCode = 400;
                return;
            }

            var message = new JsonObject
            {
                ["Payload"] = new JsonObject { ["Command"] = command, ["AdditionalNotificationData"] = data },
                ["ReceiveDate"] = DateTimeOffset.UtcNow,
            };
            var queue = Path.Combine(dataDir, "wakeups", Safe((string)context.Request.RouteValues["device"]));
            lock (Sync)
            {
                Directory.CreateDirectory(queue);
                File.WriteAllText(Path.Combine(queue, $"{DateTime.UtcNow:yyyyMMddHHmmssfff}{Interlocked.Increment(ref sequence):D6}.json"), message.ToJsonString());
            }

            await WriteAsync(context, 200, Encoding.UTF8.GetBytes(message.ToJsonString())).ConfigureAwait(false);
        }

        private static async Task StartLogTransactionAsync(HttpContext context, string dataDir)
        {
            var device = DeviceOf(context.Request);
            Record(dataDir, "log-transaction", device, await ReadBodyAsync(context).ConfigureAwait(false));
            var transaction = Guid.NewGuid();
            Directory.CreateDirectory(TransactionFolder(dataDir, device, transaction.ToString()));
            var answer = new JsonObject { ["transaction_uuid"] = transaction, ["max_allowed_chunk_size_in_kb"] = 2048 };
            await WriteAsync(context, 200, Encoding.UTF8.GetBytes(answer.ToJsonString())).ConfigureAwait(false);
        }

        private static async Task LogChunkAsync(HttpContext context, string dataDir)
        {
            var transaction = Safe((string)context.Request.RouteValues["transaction"]);
            var chunk = int.Parse((string)context.Request.RouteValues["chunk"]);
            var folder = TransactionFolder(dataDir, DeviceOf(context.Request), transaction);
            if (!Directory.Exists(folder))
            {
                context.Response.StatusCode = 404;
                return;
            }

            await File.WriteAllBytesAsync(Path.Combine(folder, chunk + ".part"), await ReadBodyAsync(context).ConfigureAwait(false)).ConfigureAwait(false);
            var answer = new JsonObject { ["chunk_sequence_number"] = chunk, ["transaction_uuid"] = transaction, ["upload_success"] = true };
            await WriteAsync(context, 200, Encoding.UTF8.GetBytes(answer.ToJsonString())).ConfigureAwait(false);
        }

        /// <summary>Joins chunks 1..total_chunks of the transaction into received/logs/{device}/{file name}.</summary>
        private static async Task MergeLogAsync(HttpContext context, string dataDir)
        {
            var device = DeviceOf(context.Request);
            var body = await ReadBodyAsync(context).ConfigureAwait(false);
            Record(dataDir, "logs-merge", device, body);
            var request = JsonNode.Parse(body);
            var folder = TransactionFolder(dataDir, device, Safe((string)request["transaction_uuid"]));
            var total = (int)request["total_chunks"];
            var chunks = Enumerable.Range(1, total).Select(n => Path.Combine(folder, n + ".part")).ToList();
            if (total < 1 || !chunks.All(File.Exists))
            {
                context.Response.StatusCode = 400;
                return;
            }

            var target = Path.Combine(dataDir, "received", "logs", device, Safe((string)request["filename_with_extension"]));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            using (var output = File.Create(target))
            {
                foreach (var chunk in chunks)
                {
                    var bytes = await File.ReadAllBytesAsync(chunk).ConfigureAwait(false);
                    await output.WriteAsync(bytes).ConfigureAwait(false);
                }
            }

            Directory.Delete(folder, true);
            context.Response.StatusCode = 200;
        }

        private static string TransactionFolder(string dataDir, string device, string transaction)
            => Path.Combine(dataDir, "log-transactions", device, transaction);

        private static string DeviceOf(HttpRequest request)
        {
            var device = (string)request.RouteValues["device"];
            if (string.IsNullOrEmpty(device))
            {
                device = request.Query["uid"];
            }

            if (string.IsNullOrEmpty(device))
            {
                device = request.Query["udid"];
            }

            return Safe(device);
        }

        private static void Record(string dataDir, string name, string device, byte[] body, string label = null)
        {
            var first = body.Select(b => (char)b).FirstOrDefault(c => !char.IsWhiteSpace(c));
            var extension = first == '<' ? "xml" : first == '{' || first == '[' ? "json" : "bin";
            var folder = Path.Combine(dataDir, "received", name, device);
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, $"{DateTime.UtcNow:yyyyMMddHHmmssfff}-{Interlocked.Increment(ref sequence):D6}{(label == null ? null : "-" + Safe(label))}.{extension}"), body);
        }

        private static string PublishedFile(string dataDir, string path)
        {
            var segments = path.ToLowerInvariant().Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Safe);
            return Path.Combine(new[] { dataDir, "published" }.Concat(segments).Append("answer").ToArray());
        }

        /// <summary>Makes a value usable as one folder or file name.</summary>
        private static string Safe(string value)
        {
            if (string.IsNullOrWhiteSpace(value) || value == "." || value == "..")
            {
                return "_";
            }

            return string.Concat(value.Select(c => Path.GetInvalidFileNameChars().Contains(c) || c == '\\' ? '_' : c));
        }

        private static async Task<byte[]> ReadBodyAsync(HttpContext context)
        {
            using var buffer = new MemoryStream();
            await context.Request.Body.CopyToAsync(buffer).ConfigureAwait(false);
            return buffer.ToArray();
        }

        private static Task WriteAsync(HttpContext context, int status, byte[] body)
        {
            context.Response.StatusCode = status;
            if (body.Length == 0)
            {
                return Task.CompletedTask;
            }

            var first = body.Select(b => (char)b).FirstOrDefault(c => !char.IsWhiteSpace(c));
            context.Response.ContentType = first == '<' ? "application/xml" : first == '{' || first == '[' ? "application/json" : "application/octet-stream";
            return context.Response.Body.WriteAsync(body, 0, body.Length);
        }

        private static X509Certificate2 LoadOrCreateCertificate(string dataDir)
        {
            var pfx = Path.Combine(dataDir, "server.pfx");
            if (!File.Exists(pfx))
            {
                using var key = RSA.Create(2048);
                var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var names = new SubjectAlternativeNameBuilder();
                names.AddDnsName("localhost");
                names.AddIpAddress(IPAddress.Loopback);
                request.CertificateExtensions.Add(names.Build());
                request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                using var created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
                File.WriteAllBytes(pfx, created.Export(X509ContentType.Pfx));
                File.WriteAllText(Path.Combine(dataDir, "server.crt"), created.ExportCertificatePem());
            }

            return X509CertificateLoader.LoadPkcs12FromFile(pfx, null);
        }
    }
}
