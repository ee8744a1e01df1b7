/*
 * Passes once the current UTC time reaches a start moment given as separate month, day, year, hour
 * and minute entries. ParseCondition reads the condition/parms/parm XML into a ScheduleCondition.
 * ProcessConditionAsync parses the payload again on each call, builds the start DateTime and
 * compares it with DateTime.UtcNow. There is no end bound, so after the start moment every later
 * check succeeds.
 */
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace VELVEREN.Win32.AppManagerBusiness.Conditions.Handlers
{
    public class ScheduleConditionHandler : IConditionHandler
    {
        private const int AttrIdDay = 2;
        private const int AttrIdHour = 4;
        private const int AttrIdMinute = 5;
        private const int AttrIdMonth = 1;
        private const int AttrIdYear = 3;
        private readonly ILogger<ScheduleConditionHandler> logger;

        public ScheduleConditionHandler(ILogger<ScheduleConditionHandler> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// A missing condition root, or a parm without its name or value attribute, throws and
        /// returns null. Bad numbers do not throw, because TryParse stores 0: that later fails the
        /// DateTime construction for month, day or year, but a bad hour or minute silently becomes
        /// 0.
        /// </summary>
        public BaseCondition ParseCondition(string payload)
        {
            ScheduleCondition scheduleCondition = new ScheduleCondition();

            try
            {
                var parms = XDocument.Parse(payload).Element("condition").Element("parms")?.Elements("parm");

                if (parms == null)
                {
                    parms = Enumerable.Empty<XElement>();
                }

                foreach (var parm in parms)
                {
                    // Retrieve Attributename from the workstations selection

                    int.TryParse(parm.Attribute("name").Value, out var attrName);

                    // Retrieve Attributevalue from the workstations selection
                    var attrValue = parm.Attribute("value").Value;

                    // When an id repeats, the last value in document order is kept.
                    switch (attrName)
                    {
                        case AttrIdMonth:
                            Int32.TryParse(attrValue, out var fromMonth);
                            scheduleCondition.Month = fromMonth;
                            break;

                        case AttrIdDay:
                            Int32.TryParse(attrValue, out var fromDay);
                            scheduleCondition.Day = fromDay;
                            break;

                        case AttrIdYear:
                            Int32.TryParse(attrValue, out var fromYear);
                            scheduleCondition.Year = fromYear;
                            break;

                        case AttrIdHour:
                            Int32.TryParse(attrValue, out var fromHour);
                            scheduleCondition.Hour = fromHour;
                            break;

                        case AttrIdMinute:
                            Int32.TryParse(attrValue, out var fromMinute);
                            scheduleCondition.Minute = fromMinute;
                            break;
                    }
                }

                // The name is fixed rather than read from the payload, and it appears in the
                // failure log.
                scheduleCondition.Name = "Schedule";
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception while parsing scheduling condition");
                return null;
            }

            return scheduleCondition;
        }
        public Task<ExecutionResult> ProcessConditionAsync(BaseCondition baseCondition)
        {
            ExecutionResult executionResult = new ExecutionResult();

            executionResult.ConditionStatus = ConditionResultStatus.Failed;

            // Parse failures come back as null and leave the result Failed.
            ScheduleCondition scheduleCondition = (ScheduleCondition)ParseCondition(baseCondition.PayLoad);

            if (scheduleCondition == null)
            {
                return Task.FromResult(executionResult);
            }

            // A missing or out-of-range part (for example month 0 or day 31 in April) throws here,
            // and the result is then Failed.
            DateTime fromTime;
            try
            {
                fromTime = new DateTime(scheduleCondition.Year, scheduleCondition.Month, scheduleCondition.Day, scheduleCondition.Hour, scheduleCondition.Minute, 0);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                logger.LogError(ex, "Invalid date in scheduling condition");
                return Task.FromResult(executionResult);
            }

            // The start moment has unspecified kind, and the comparison uses only its ticks, so
            // the payload values are taken as UTC. Example: entries for 14:00 pass from 14:00 UTC
            // onwards.
            DateTime currentTime = DateTime.UtcNow;

            // The check is inclusive, passing from second 0 of the start minute itself.
            if (currentTime >= fromTime)
            {
                executionResult.Logs = string.Empty;
                executionResult.ConditionStatus = ConditionResultStatus.Success;
                return Task.FromResult(executionResult);
            }

            executionResult.Logs = $"The condition not satisfied. Name:{scheduleCondition.Name} Value:{fromTime} Current time:{currentTime}";
            return Task.FromResult(executionResult);
        }
    }
}
