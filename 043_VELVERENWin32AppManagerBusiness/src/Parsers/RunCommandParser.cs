/*
 * Turns a run-command payload into a RunCommandEntity with the command text, a timeout, a wait
 * flag and an execution context. JSON produces one entity and XML a list holding at most one. Both
 * paths log and swallow exceptions. The JSON path then returns an entity with none of its fields
 * set from the payload; the XML path returns an empty list.
 */
namespace VELVEREN.Win32.AppManagerBusiness.Parsers
{
    using System;
    using System.Collections;
    using System.Xml;
    using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Parser to parse runCommand.
    /// </summary>
    public class RunCommandParser : IProvisionParser
    {
        private readonly ILogger<RunCommandParser> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="RunCommandParser"/> class.
        /// </summary>
        /// <param name="logger"></param>
        public RunCommandParser(ILogger<RunCommandParser> logger)
        {
            this.logger = logger;
        }

        /// <inheritdoc/>
        public BaseProvisionEntity ParseJson(string jsonString)
        {
            var runCommandEntity = new RunCommandEntity();

            try
            {
                var jsonPayload = JObject.Parse(jsonString);
                string commandVal = jsonPayload.SelectToken("param").SelectToken("COMMAND").ToString();
                // COMMAND and TIMEOUT must exist under param, or the read throws and no field is
                // assigned. CONTEXT and WAIT are optional.
                string timeOut = jsonPayload.SelectToken("param").SelectToken("TIMEOUT").ToString();
                JToken context = jsonPayload.SelectToken("param").SelectToken("CONTEXT");
                // JSON CONTEXT is parsed as an enum name or number, defaulting to System; the
                // XML path defaults to CurrentUser instead.
                var commandContext = context != null ? (ProvisionJobExecutionContext)Enum.Parse(typeof(ProvisionJobExecutionContext), context.ToString()) : ProvisionJobExecutionContext.System;
                JToken wait = jsonPayload.SelectToken("param").SelectToken("WAIT");
                bool wait1 = false;
                if (wait != null)
                {
                    // Only text that bool.TryParse accepts, such as true or False, sets the flag;
                    // anything else leaves it false.
                    bool.TryParse(wait.ToString(), out wait1);
                }

                // A non-numeric timeout becomes 0. For example, "30" gives 30 and "abc" gives 0.
                int.TryParse(timeOut, out int value);

                // All fields are assigned together at the end. An invalid CONTEXT name makes
                // Enum.Parse throw, which leaves every field at its default.
                runCommandEntity.TimeOut = value;
                runCommandEntity.Command = commandVal;
                runCommandEntity.Wait = wait1;
                runCommandEntity.Context = commandContext;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occured while parsing the command");
            }

            return runCommandEntity;
        }

        /// <inheritdoc/>
        public ArrayList ParseXml(string xmlNode)
        {
            var entityList = new ArrayList();
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(xmlNode);
                var nodes = doc.SelectNodes("action/param");
                string strVal = string.Empty;
                bool isContext = false;

                var runCommandEntity = new RunCommandEntity();

                if (nodes != null)
                {
                    foreach (XmlNode node in nodes)
                    {
                        strVal = node.InnerText;

                        // Param names are compared ordinally, ignoring case, and names other than
                        // Command, Timeout and Context are ignored. A param without a name
                        // attribute throws, so the partly filled entity is dropped and the list is
                        // returned empty.
                        if ((node.Attributes != null) && (string.Compare(node.Attributes["name"].Value, "Command", System.StringComparison.OrdinalIgnoreCase) == 0))
                        {
                            runCommandEntity.Command = strVal;
                        }
                        else if ((node.Attributes != null) && (string.Compare(node.Attributes["name"].Value, "Timeout", StringComparison.OrdinalIgnoreCase) == 0))
                        {
                            // As in the JSON path, a non-numeric value gives a timeout of 0.
                            int.TryParse(strVal, out int value);
                            runCommandEntity.TimeOut = value;
                        }
                        else if ((node.Attributes != null) && (string.Compare(node.Attributes["name"].Value, "Context", StringComparison.OrdinalIgnoreCase) == 0))
                        {
                            // A Context value that is neither an enum name nor a number becomes 0,
                            // which Enum.Parse accepts even if no member has that value.
                            int.TryParse(strVal, out int value);
                            // Enum.TryParse accepts member names case-sensitively and also numeric
                            // strings, so the fallback runs only for other text.
                            runCommandEntity.Context = Enum.TryParse(strVal, out ProvisionJobExecutionContext parsedContext) ? parsedContext : (ProvisionJobExecutionContext)Enum.Parse(typeof(ProvisionJobExecutionContext), value.ToString());
                            isContext = true;
                        }
                    }
                }

                // Without a Context param the XML path defaults to CurrentUser. A repeated Context
                // keeps the last value.
                if (!isContext)
                {
                    runCommandEntity.Context = ProvisionJobExecutionContext.CurrentUser;
                }

                entityList.Add(runCommandEntity);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occured while parsing the command.");
            }

            return entityList;
        }
    }
}
