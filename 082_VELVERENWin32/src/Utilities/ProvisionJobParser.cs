/*
 * Turns XML provisioning commands and their condition blocks into agent models. GetProvisionJob
 * walks a <cmd> document in three stages: shared file sources through GetRelayServers, then
 * job-level values from <parms>, then one ProvisionProduct per <steps>/<step>, with each step's
 * own <parms> element kept as raw XML payload. The GetConditions overloads read detach or
 * readiness conditions from a <cmd>/<parms> document; the string form finds the element and the
 * XElement form builds the BaseCondition entries. GetFrequncyInSeconds maps frequency limits to
 * second counts. Parsing failures do not propagate: the job parser returns null, and the condition
 * parsers return empty or partial lists.
 */
using VELVEREN.Win32.Agent.Entity.ProvisionJob;
using VELVEREN.Win32.Agent.Entity;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities.Extensions;
using Core.Model;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// Holds no fields, so each call works only on its arguments and calls do not affect one
    /// another.
    /// </summary>
    public class ProvisionJobParser : IProvisionJobParser
    {
        public ProvisionJobParser()
        {

        }

        /// <summary>
        /// Provision Job Parser to get provisionJob data from log command from server
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public ProvisionJobModel GetProvisionJob(string command)
        {
            // Products is assigned from this list only after every step has been read; if an
            // exception occurs part way, the partly filled job is dropped.
            ArrayList productList = new ArrayList();
            ProvisionJobModel provisionJob = new ProvisionJobModel();

            try
            {
                // Stays 0 when <sequence> is missing or not an integer, and is copied into every
                // product's ProvisionJobId.
                int policyJobID = 0;
                string name = string.Empty;
                IList<FileDownloadSource> relayServers = null;
                // On an XDocument, Element only looks at the root, so a well-formed document whose
                // root is not <cmd> gives null and the method returns null; malformed XML throws
                // and ends in the catch, which also returns null.
                XElement commandRoot = XDocument.Parse(command).Element("cmd");
                if (commandRoot == null)
                {
                    Log.Logger.LogError("Invalid Command Recieved");
                    return null;
                }

                // The relay list is parsed once for the whole job and later handed only to
                // file-download steps that list files.
                XElement relayServerRoot = commandRoot.Element("fileSources");
                if (relayServerRoot != null)
                {
                    relayServers = GetRelayServers(relayServerRoot);
                }
               
                XElement proposedSequence = null;
                XElement notificationSequence = null;
                XElement description = null;
                XElement pauseResume = null;
                XElement forceReprocess = null;
                // <parms> is optional; without it the name, description and job id stay at their
                // defaults, and Products is set to an empty list.
                var parmsRoot = commandRoot.Element("parms");
                if (parmsRoot != null)
                {
                    proposedSequence = parmsRoot.Element("sequence");
                    forceReprocess = parmsRoot.Element("forceReprocess");
                    notificationSequence = parmsRoot.Element("name");
                    description = parmsRoot.Element("description");
                    pauseResume = parmsRoot.Element("pauseResume");
                }

                // Only the presence of the element counts, so an empty <pauseResume/> also gives 1
                // and its text is ignored; forceReprocess is treated the same way for each
                // product.
                if (pauseResume == null)
                {
                    provisionJob.PauseResume = 0;
                }
                else
                {
                    provisionJob.PauseResume = 1;
                }              
                provisionJob.RetryCount = 0;
                if (proposedSequence != null)
                {
                    // TryParse writes 0 on failure, so "42" gives 42 and "abc" gives 0.
                    Int32.TryParse(proposedSequence.Value, out policyJobID);
                }
                name = notificationSequence?.Value;
                provisionJob.Name = name;
                provisionJob.PolicyJobId = policyJobID;
                provisionJob.Description = description?.Value;
                // Through the null-conditional chain, a missing <parms> or <steps> gives null, so
                // the loop is skipped and the job ends with no products.
                var productSteps = parmsRoot?.Element("steps")?.Elements("step");
                bool containsDynamicFile = false;
                if (productSteps != null)
                {
                    foreach (var step in productSteps)
                    {
                        // Reset for each step so that a flag set by an earlier file-download step
                        // does not carry over to later steps.
                        containsDynamicFile = false;
                        var productType = 0;
                        var payload = string.Empty;
                        var productName = string.Empty;
                        var version = string.Empty;
                        var productId = "0";
                        var productNode = step.Element("type");
                        var productParameterRoot = step.Element("parms");
                        IList<FileDownloadSource> productRelayServers = null;
                        if (productNode != null)
                        {
                            // Unparseable type text leaves 0, which is still cast to
                            // ProvisionProductEnum below.
                            Int32.TryParse(productNode.Value, out productType);
                            // The comparison with true is needed because the ?. chain yields
                            // bool?, and null (no <parms> or no <product>) must count as false.
                            // Only FileDownload steps whose <product> has at least one <files>
                            // child receive the relay list; all other steps get null.
                            if (productType == (int)ProvisionProductEnum.FileDownload &&
                                productParameterRoot?.Element("product")?.Elements("files").Any() == true)
                            {
                                productRelayServers = relayServers;
                                containsDynamicFile = true;
                            }
                        }
                        if (productParameterRoot != null)
                        {
                            // Payload is the whole step <parms> element, tags included, as XML
                            // text; a step without <parms> keeps an empty string.
                            XmlReader reader = productParameterRoot.CreateReader();
                            reader.MoveToContent();
                            payload = reader.ReadOuterXml();
                            XElement product = productParameterRoot.Element("product");
                            if (product != null)
                            {
                                // When <product> exists but lacks an attribute, the field becomes
                                // null and replaces the empty or "0" default.
                                productName = product.Attribute("name")?.Value;
                                version = product.Attribute("version")?.Value;
                                productId = product.Attribute("id")?.Value;
                            }
                        }
                        // forceReprocess is read once at job level, so every product of the job
                        // gets the same flag.
                        productList.Add(new ProvisionProduct
                        {
                            Payload = payload,
                            ProductType = (ProvisionProductEnum)productType,
                            ProvisionJobId = policyJobID,
                            ProductName = productName,
                            Version = version,
                            ProductId = productId,
                            ProvisionJobName = name,
                            FileDownloadSources = productRelayServers,
                            FilesPresentForDownload = containsDynamicFile,
                            ForceReprocess = forceReprocess != null
                        });
                       
                    }
                }
                // The final Provisioning command model
                provisionJob.Products = productList;
            }
            catch (Exception e)
            {
                // Any exception while building the job discards it, so callers must handle a null
                // result.
                Log.Logger.LogError(e, "Provisioning Job XML Parsing Failed.");
                return null;
            }
            return provisionJob;
        }


        /// <summary>
        /// parse the conditions into blocking or detach conditions.
        /// </summary>
        /// <param name="payLoad"></param>
        /// <param name="conditionType"></param>
        /// <returns></returns>
        public IList<BaseCondition> GetConditions(string payLoad, ConditionType conditionType)
        {
            try
            {
                // DetachCondition selects detach_conditions and every other type selects
                // readiness_conditions. A missing <cmd> or <parms> throws here and gives an empty
                // list; a missing conditions element passes null on, and the overload then also
                // returns an empty list.
                var provisionalCompletionConditions = XDocument.Parse(payLoad).Element("cmd").Element("parms")
                    .Element(conditionType == ConditionType.DetachCondition
                        ? "detach_conditions"
                        : "readiness_conditions");
                return GetConditions(provisionalCompletionConditions, conditionType);
            }
            catch (Exception)
            {
                return new List<BaseCondition>();
            }
        }

        /// <summary>
        /// overload for the condition parse
        /// </summary>
        /// <param name="conditionNode"></param>
        /// <param name="conditionType"></param>
        /// <returns></returns>
        public IList<BaseCondition> GetConditions(XElement conditionNode, ConditionType conditionType)
        {
            // The list is returned even after a failure, so entries parsed before it are kept. For
            // example, if the third of five conditions has an unknown type, the first two are
            // returned.
            var provisionConditions = new List<BaseCondition>();

            try
            {
                var conditions = conditionNode.Elements("condition");
                if (conditions.Any())
                {
                    foreach (var condition in conditions)
                    {
                        // A <condition> without <type> throws here and ends the loop for all
                        // remaining conditions.
                        string conditionType1 = condition.Element("type").Value;
                        XmlReader reader = condition.CreateReader();
                        reader.MoveToContent();
                        // PayLoad holds the whole <condition> element as XML text. Enum.Parse
                        // matches member names case-sensitively and also accepts numeric strings.
                        var conditionModel = new BaseCondition
                        {
                            PayLoad = reader.ReadOuterXml(),
                            Condition = (ConditionsEnum)Enum.Parse(typeof(ConditionsEnum), conditionType1),
                            ConditionType = conditionType
                        };
                        provisionConditions.Add(conditionModel);
                    }
                }
            }
            catch
            {
                // ignored
            }
            return provisionConditions;
        }

        /// <summary>
        /// parse the download locations.
        /// """ 
        /// <fieldset id="FileDownload.FileSources" label="init">
        ///      <fileAttributes notifyUser="true"> 
        ///         <fileSource type="relayServer"> <pr>https</pr> <s/> <p>443</p> <u/> <pw/> <pa>Files/</pa> </fileSource> 
        ///    </fileAttributes> </fieldset>
	    ///"""
        /// </summary>
        /// <param name="relayServerNode"></param>
        /// <returns></returns>
        public IList<FileDownloadSource> GetRelayServers(XElement relayServerNode)
        {
            // For a null node, fileSources is null and `null == 0` is false, so the early return
            // is skipped. The loop then falls back to an empty sequence, so an empty list comes
            // back in either case.
            var fileDownloadSources = new List<FileDownloadSource>();
            var fileSources = relayServerNode?.Elements("fileSource");
            if (fileSources?.Count() == 0)
            {
                return fileDownloadSources;
            }

            foreach (var fileSource in fileSources ?? Enumerable.Empty<XElement>())
            {
                var source = new FileDownloadSource();
                var sourceType = fileSource.Attribute("type")?.Value;
                // string.Compare here is case-sensitive, so only the exact text "relayServer"
                // gives RelayServer; a missing attribute or any other value is classified as Smb.
                source.FileDownloadType = (string.Compare(sourceType, "relayServer") == 0) ? FileDownloadType.RelayServer : FileDownloadType.Smb;
                var node = fileSource.Element("s");
                source.ServerName = node?.Value;
                node = fileSource.Element("p");
                if (node != null)
                {
                    // A non-numeric port gives 0; a missing <p> leaves PortNumber at its default.
                    int.TryParse(node.Value, out int i);
                    source.PortNumber = i;
                }

                node = fileSource.Element("u");
                source.UserName = node?.Value;
                node = fileSource.Element("pw");
                // The password is passed to ConvertFromBase64String only when the text is
                // non-empty; an empty or missing <pw> leaves Password unset.
                if (node != null && !string.IsNullOrEmpty(node.Value))
                {
                    source.Password = node.Value.ConvertFromBase64String();
                }
                node = fileSource.Element("pa");
                source.Folder = node?.Value;
                node = fileSource.Element("pr");
                if (node != null)
                {
                    // An unrecognised protocol text leaves the enum's zero value, while a missing
                    // <pr> explicitly selects HTTP.
                    Enum.TryParse(node.Value, out RelayServerDownloadProtocol protocol);
                    source.DownloadProtocol = protocol;
                }
                else
                {
                    source.DownloadProtocol = RelayServerDownloadProtocol.HTTP;
                }
                node = fileSource.Element("httpsurl");
                source.HttpsUrl = node?.Value;

                fileDownloadSources.Add(source);
            }
            return fileDownloadSources;
        }

        /// <summary>
        /// Each limit maps to a fixed number of seconds, and any value not listed returns 0.
        /// Monthly is computed as 30 days: 60*60*24*30 = 2,592,000.
        /// </summary>
        public int GetFrequncyInSeconds(FrequencyLimit frequencyLimit)
        {
            switch (frequencyLimit)
            {
                case FrequencyLimit.Every15Mins: return 900;
                case FrequencyLimit.Every30Mins: return 1800;
                case FrequencyLimit.Hourly: return 3600;
                case FrequencyLimit.Every2Hours: return 7200;
                case FrequencyLimit.Every4Hours: return 14400;
                case FrequencyLimit.Every8Hours: return 28800;
                case FrequencyLimit.Every12Hours: return 43200;
                case FrequencyLimit.Monthly: return (60 * 60 * 24 * 30);
                case FrequencyLimit.SixMonthly: return 36288000;
                default: return 0;
            }
        }

    }
}
