/*
 * Decides whether any of several condition scenarios holds right now. Each scenario can constrain
 * the active network adapters, the weekday, the month, the day of month, the year and the time of
 * day. ParseCondition reads the condition/parms/parm XML entries in document order and builds a
 * list of scenarios from them. ProcessConditionAsync parses the payload again on every call, tries
 * the scenarios in list order and stops at the first one whose enabled constraints all pass. The
 * private validators read the local clock or the machine's network interfaces, and the only state
 * kept between calls is the starting frequency limit.
 */
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using Microsoft.Extensions.Logging;
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace VELVEREN.Win32.AppManagerBusiness.Conditions.Handlers
{
    /// <summary>
    /// The attribute id constants below are the numeric name values of parm entries. The day and
    /// month ids each map to a fixed slot in a scenario's arrays.
    /// </summary>
    public class AdapterTimeHandler : IConditionHandler
    {
        private const int AttrIdApril = 104;
        private const int AttrIdAugust = 108;
        private const int AttrIdDecember = 112;
        private const int AttrIdEndDayOfMonth = 152;
        private const int AttrIdEndHour = 157;
        private const int AttrIdEndMinute = 158;
        private const int AttrIdEndYear = 154;
        private const int AttrIdEnterName = 23;
        private const int AttrIdFebruary = 102;
        private const int AttrIdFrequencyLimit = 201;
        private const int AttrIdFriday = 55;

        private const int AttrIdIncexcAdapters = 21;
        private const int AttrIdJanuary = 101;
        private const int AttrIdJuly = 107;
        private const int AttrIdJune = 106;
        private const int AttrIdMarch = 103;
        private const int AttrIdMay = 105;
        private const int AttrIdMonday = 51;
        private const int AttrIdName = 1;
        private const int AttrIdNovember = 111;
        private const int AttrIdOctober = 110;
        private const int AttrIdSaturday = 56;
        private const int AttrIdSelectClass = 22;
        private const int AttrIdSeptember = 109;
        private const int AttrIdSpecifyScenario = 11;
        private const int AttrIdStartDayOfMonth = 151;
        private const int AttrIdStartHour = 155;
        private const int AttrIdStartMinute = 156;
        private const int AttrIdStartYear = 153;
        private const int AttrIdSunday = 57;
        private const int AttrIdThursday = 54;
        private const int AttrIdTuesday = 52;
        private const int AttrIdWednesday = 53;

        /// <summary>
        /// A scenario's Days array runs Monday first and Sunday last, matching the conversion done
        /// in ValidateDaysOfWeek.
        /// </summary>
        private const int MondayIndex = 0;
        private const int TuesdayIndex = 1;
        private const int WednesdayIndex = 2;
        private const int ThursdayIndex = 3;
        private const int FridayIndex = 4;
        private const int SaturdayIndex = 5;
        private const int SundayIndex = 6;

        /// <summary>
        /// Month numbers are one-based, and the parser stores month m at Months[m - 1].
        /// </summary>
        private const int January = 1;
        private const int February = 2;
        private const int March = 3;
        private const int April = 4;
        private const int May = 5;
        private const int June = 6;
        private const int July = 7;
        private const int August = 8;
        private const int September = 9;
        private const int October = 10;
        private const int November = 11;
        private const int December = 12;

        private readonly ILogger<AdapterTimeHandler> logger;
        /// <summary>
        /// Starting frequency limit; each call lowers its own copy from this value, so a lower
        /// value found on one call does not carry into later calls.
        /// </summary>
        private int minimumFrequency = 9;

        public AdapterTimeHandler(ILogger<AdapterTimeHandler> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Returns null after logging in these cases: the XML cannot be parsed, the root is not
        /// condition, a parm lacks its name or value attribute, or a numeric value fails int.Parse.
        /// An out-of-range enum cast does not throw.
        /// </summary>
        public BaseCondition ParseCondition(string payload)
        {
            AdapterTimeCondition adapterTimeCondition = new AdapterTimeCondition();

            try
            {
                // Element("condition") yields null for any other root name, so the chained Element
                // call throws and the catch returns null. Only a missing parms element is
                // tolerated, through the null-conditional.
                var parms = XDocument.Parse(payload).Element("condition").Element("parms")?.Elements("parm");

                if (parms == null)
                {
                    parms = Enumerable.Empty<XElement>();
                }

                // Parsing is driven by parm order: adapterScenario and adapters point at the
                // entries currently being filled, and each later parm writes into them.
                ArrayList scenarios = new ArrayList();
                ArrayList adapters = new ArrayList();
                // This first scenario is never added to the list. Any scenario parms that arrive
                // before a SpecifyScenario value of 1 are written to it and then discarded.
                var adapterScenario = new AdapterScenario();
                AdapterSelection adapterSelection = new AdapterSelection();

                // The list is attached before the loop, so a payload with no scenarios still
                // yields an empty list rather than null.
                adapterTimeCondition.AdapterScenarios = scenarios;
                foreach (var parm in parms)
                {
                    // Retrieve Attributename from the workstations selection

                    int.TryParse(parm.Attribute("name").Value, out var attrName);

                    // Retrieve Attributevalue from the workstations selection
                    var attrValue = parm.Attribute("value").Value;
                    // A name that is not an integer parses to 0, which matches no case, so that
                    // parm is skipped; unknown ids are skipped the same way.
                    switch (attrName)
                    {
                        case AttrIdName:
                            adapterTimeCondition.Name = attrValue;
                            break;

                        // Only the value "1" opens a new scenario; any other value leaves later
                        // parms going to the current one.
                        case AttrIdSpecifyScenario:
                            if (attrValue == "1")
                            {
                                adapterScenario = new AdapterScenario();
                                scenarios.Add(adapterScenario);
                            }

                            break;

                        // Each include/exclude entry replaces the current scenario's selection
                        // list, so class and name selections must come after it. A value of 1
                        // means include, and anything else means exclude.
                        case AttrIdIncexcAdapters:
                            adapterScenario.ContraintNetworkAdapters = true;
                            adapters = new ArrayList();
                            adapterScenario.SelectedAdapters = adapters;
                            if (attrValue == "1")
                            {
                                adapterScenario.IncludeNetworkAdapter = true;
                            }

                            break;

                        // Selections that arrive before the first include/exclude entry go to a
                        // list attached to no scenario, and they are lost.
                        case AttrIdSelectClass:
                            // The cast does not check the range, so an unknown number yields an
                            // enum value that none of the validator's cases matches.
                            NetWorkAdapterType netWorkAdapter = (NetWorkAdapterType)int.Parse(attrValue);
                            adapterSelection = new AdapterSelection()
                            {
                                AdapterSelectioMethod = AdapterSelectioMethod.NetworkAdapterSelection,
                                NetWorkAdapterType = netWorkAdapter
                            };
                            adapters.Add(adapterSelection);
                            break;

                        case AttrIdEnterName:
                            adapterSelection = new AdapterSelection()
                            {
                                AdapterSelectioMethod = AdapterSelectioMethod.NetworkAdapterName,
                                AdapterName = attrValue
                            };
                            adapters.Add(adapterSelection);
                            break;

                        // Only the Monday entry turns on the weekday constraint; the other days
                        // just fill their slots. A value of 1 marks an allowed day.
                        case AttrIdMonday:
                            adapterScenario.ContraintDaysOfWeek = true;
                            adapterScenario.Days[MondayIndex] = int.Parse(attrValue);
                            break;

                        case AttrIdTuesday:
                            adapterScenario.Days[TuesdayIndex] = int.Parse(attrValue);
                            break;

                        case AttrIdWednesday:
                            adapterScenario.Days[WednesdayIndex] = int.Parse(attrValue);
                            break;

                        case AttrIdThursday:
                            adapterScenario.Days[ThursdayIndex] = int.Parse(attrValue);
                            break;

                        case AttrIdFriday:
                            adapterScenario.Days[FridayIndex] = int.Parse(attrValue);
                            break;

                        case AttrIdSaturday:
                            adapterScenario.Days[SaturdayIndex] = int.Parse(attrValue);
                            break;

                        case AttrIdSunday:
                            adapterScenario.Days[SundayIndex] = int.Parse(attrValue);
                            break;

                        // As with weekdays, only the January entry raises the month flag. A value
                        // of 1 marks an allowed month.
                        case AttrIdJanuary:
                            adapterScenario.ConstraintMonth = true;
                            adapterScenario.Months[January - 1] = int.Parse(attrValue);
                            break;

                        case AttrIdFebruary:
                            adapterScenario.Months[February - 1] = int.Parse(attrValue);
                            break;

                        case AttrIdMarch:
                            adapterScenario.Months[March - 1] = int.Parse(attrValue);
                            break;

                        case AttrIdApril:
                            adapterScenario.Months[April - 1] = int.Parse(attrValue);
                            break;

                        case AttrIdMay:
                            adapterScenario.Months[May - 1] = int.Parse(attrValue);
                            break;

                        case AttrIdJune:
                            adapterScenario.Months[June - 1] = int.Parse(attrValue);
                            break;

                        case AttrIdJuly:
                            adapterScenario.Months[July - 1] = int.Parse(attrValue);
                            break;

                        case AttrIdAugust:
                            adapterScenario.Months[August - 1] = int.Parse(attrValue);
                            break;

                        case AttrIdSeptember:
                            adapterScenario.Months[September - 1] = int.Parse(attrValue);
                            break;

                        case AttrIdOctober:
                            adapterScenario.Months[October - 1] = int.Parse(attrValue);
                            break;

                        case AttrIdNovember:
                            adapterScenario.Months[November - 1] = int.Parse(attrValue);
                            break;

                        case AttrIdDecember:
                            adapterScenario.Months[December - 1] = int.Parse(attrValue);
                            break;

                        // The start entry raises the flag for the day-of-month range, so an end
                        // entry on its own leaves the range unchecked.
                        case AttrIdStartDayOfMonth:
                            adapterScenario.ConstraintDaysOfMonth = true;
                            adapterScenario.StartDayOfMonth = int.Parse(attrValue);
                            break;

                        case AttrIdEndDayOfMonth:
                            adapterScenario.EndDayOfMonth = int.Parse(attrValue);
                            break;

                        // The flag is raised by the start year; an end year alone is stored but
                        // not checked.
                        case AttrIdStartYear:
                            adapterScenario.ConstraintYear = true;
                            adapterScenario.StartYear = int.Parse(attrValue);
                            break;

                        case AttrIdEndYear:
                            adapterScenario.EndYear = int.Parse(attrValue);
                            break;

                        // The start hour raises the time flag; the minute and end entries only
                        // fill values.
                        case AttrIdStartHour:
                            adapterScenario.ConstraintOnTime = true;
                            adapterScenario.StartHour = int.Parse(attrValue);
                            break;

                        case AttrIdStartMinute:
                            adapterScenario.StartMinute = int.Parse(attrValue);
                            break;

                        case AttrIdEndHour:
                            adapterScenario.EndHour = int.Parse(attrValue);
                            break;

                        case AttrIdEndMinute:
                            adapterScenario.EndMinute = int.Parse(attrValue);
                            break;

                        // The enum is later compared as an integer against the starting limit of 9
                        // in ProcessConditionAsync.
                        case AttrIdFrequencyLimit:
                            adapterScenario.SetFrequency = true;
                            adapterScenario.Frequencylimit = (FrequencyLimit)int.Parse(attrValue);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure discards the whole condition, and ProcessConditionAsync then returns
                // its result without setting any fields.
                logger.LogError(ex, "Exception while Parsing command payload");
                return null;
            }

            return adapterTimeCondition;
        }

        /// <summary>
        /// The result comes from the first passing scenario. ConditionStatus, Logs and SetFrequency
        /// are set only when parsing and every check finish without throwing.
        /// </summary>
        public Task<ExecutionResult> ProcessConditionAsync(BaseCondition baseCondition)
        {
            ExecutionResult executionResult = new ExecutionResult();
            // The limit is lowered per visited scenario. Example: with limits 5 then 3 and a first
            // scenario that passes, the result is 5, because the loop breaks before it reads 3.
            int minimumFrequency = this.minimumFrequency;

            try
            {
                // The payload is parsed on every call, and a null return leaves the result
                // untouched.
                AdapterTimeCondition adapterTimeCondition = (AdapterTimeCondition)ParseCondition(baseCondition.PayLoad);

                if (adapterTimeCondition == null)
                {
                    return Task.FromResult(executionResult);
                }

                // Stays true when the list is empty, so a condition without scenarios passes. Each
                // visited scenario resets it to false until one passes all its enabled checks.
                bool isConditionSatisfied = true;

                if (adapterTimeCondition.AdapterScenarios != null)
                {
                    foreach (AdapterScenario scenarios in adapterTimeCondition.AdapterScenarios)
                    {
                        isConditionSatisfied = false;

                        // The limit is read before any constraint check, so a scenario that fails
                        // still lowers the reported frequency.
                        if (scenarios.SetFrequency && (int)scenarios.Frequencylimit < minimumFrequency)
                        {
                            minimumFrequency = (int)scenarios.Frequencylimit;
                        }

                        // Checks run in a fixed order, starting with the adapter scan. The first
                        // failing check moves on to the next scenario without running the rest.
                        if (scenarios.ContraintNetworkAdapters && !NetworkAdapterTypeValidation(scenarios))
                        {
                            continue;
                        }

                        if (scenarios.ContraintDaysOfWeek && !ValidateDaysOfWeek(scenarios.Days))
                        {
                            continue;
                        }

                        if (scenarios.ConstraintMonth && !ValidateMonth(scenarios.Months))
                        {
                            continue;
                        }

                        if (scenarios.ConstraintDaysOfMonth && !ValidateDaysOfMonth(scenarios.StartDayOfMonth, scenarios.EndDayOfMonth))
                        {
                            continue;
                        }

                        if (scenarios.ConstraintYear && !ValidateYear(scenarios.StartYear, scenarios.EndYear))
                        {
                            continue;
                        }

                        if (scenarios.ConstraintOnTime && !ValidateTime(scenarios.StartHour, scenarios.StartMinute, scenarios.EndHour, scenarios.EndMinute))
                        {
                            continue;
                        }

                        isConditionSatisfied = true;

                        break;
                    }
                }

                // On success Logs is emptied; on failure it names the condition by its parsed
                // Name.
                executionResult.ConditionStatus = isConditionSatisfied ? ConditionResultStatus.Success : ConditionResultStatus.Failed;
                executionResult.Logs = isConditionSatisfied ? string.Empty : "The condition : " + adapterTimeCondition.Name + " not satisfied.";
                // Example: when no visited scenario sets a limit, SetFrequency reports the
                // starting value of 9.
                executionResult.SetFrequency = minimumFrequency;
            }
            catch (Exception ex)
            {
                // On an exception, the result goes back with only the fields already assigned.
                logger.LogError(ex, "Unable to process the condition.");
            }

            return Task.FromResult(executionResult);
        }

        /// <summary>
        /// Reports whether the adapters that are up and not loopback fit the scenario's selection
        /// list. With include every selection must match some adapter; with exclude none may.
        /// </summary>
        private bool NetworkAdapterTypeValidation(AdapterScenario scenarios)
        {
            NetworkInterface[] networkingAdapters = NetworkInterface.GetAllNetworkInterfaces();
            // Holds one flag per selection in list order, and selectionIndex below walks the list
            // in the same order to set them.
            bool[] matchedSelections = new bool[scenarios.SelectedAdapters.Count];
            int actualAdapterCount = 0;

            foreach (NetworkInterface networkInterface in networkingAdapters)
            {
                // Adapters whose name contains loopback in any letter case, or that are not Up,
                // never match any selection.
                if (networkInterface.Name.ToLowerInvariant().Contains("loopback") ||
                    networkInterface.OperationalStatus != OperationalStatus.Up)
                {
                    continue;
                }

                actualAdapterCount++;
                int selectionIndex = -1;
                foreach (AdapterSelection scenario in scenarios.SelectedAdapters)
                {
                    selectionIndex++;
                    if (scenario.AdapterSelectioMethod == AdapterSelectioMethod.NetworkAdapterSelection)
                    {
                        // A continue inside this switch advances the inner loop and skips the name
                        // check. A type with no case falls through to the name check, where the
                        // method test fails.
                        switch (scenario.NetWorkAdapterType)
                        {
                            // All three wireless-family selections are matched by an 802.11
                            // interface type.
                            case NetWorkAdapterType.EitherVPNorWiFi:
                            case NetWorkAdapterType.VPN:
                            case NetWorkAdapterType.WiFi:
                                if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                                {
                                    matchedSelections[selectionIndex] = true;
                                }

                                continue;

                            case NetWorkAdapterType.Ethernet:
                                if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                                {
                                    matchedSelections[selectionIndex] = true;
                                }

                                continue;

                            // Any is matched by an Ethernet interface type, just as Ethernet is.
                            case NetWorkAdapterType.Any:
                                if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                                {
                                    matchedSelections[selectionIndex] = true;
                                }

                                continue;
                        }
                    }

                    // A name selection needs an exact, case-sensitive match with the interface
                    // name under the current culture.
                    if (scenario.AdapterSelectioMethod == AdapterSelectioMethod.NetworkAdapterName && string.Compare(scenario.AdapterName, networkInterface.Name, StringComparison.CurrentCulture) == 0)
                    {
                        matchedSelections[selectionIndex] = true;
                    }
                }
            }

            // Include requires every selection to match at least one adapter; a selection that
            // matches two adapters still counts once.
            if (scenarios.IncludeNetworkAdapter && matchedSelections.All(matched => matched))
            {
                // Example: include with selections WiFi and the name Ethernet 2, while only a
                // wireless adapter is up, leaves the second flag false and returns false. An empty
                // selection list passes in both modes.
                return true;
            }
            else if (!scenarios.IncludeNetworkAdapter && !matchedSelections.Any(matched => matched))
            {
                // Exclude passes only when no selection matched. Example: excluding WiFi while a
                // wireless adapter is up returns false.
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks an inclusive range against the local date. Example: 10 to 20 passes on the 10th
        /// and on the 20th. A start after the end, such as 25 to 5, passes on no day.
        /// </summary>
        private bool ValidateDaysOfMonth(int startDay, int endDay)
        {
            int currentDay = CultureInfo.InvariantCulture.Calendar.GetDayOfMonth(DateTime.Now);

            if (currentDay >= startDay && currentDay <= endDay)
            {
                return true;
            }

            return false;
        }

        private bool ValidateDaysOfWeek(int[] days)
        {
            int currentDay = (int)CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(DateTime.Now);
            // DayOfWeek counts Sunday as 0. Sunday becomes 7 and then slot 6, while Wednesday, 3,
            // becomes slot 2.
            if (currentDay == 0)
            {
                currentDay = 7;
            }

            currentDay--;
            if (days[currentDay] == 1)
            {
                return true;
            }

            return false;
        }

        private bool ValidateMonth(int[] months)
        {
            int currentMonth = CultureInfo.InvariantCulture.Calendar.GetMonth(DateTime.Now);
            // Example: March, 3, reads Months[2].
            currentMonth--;
            if (months[currentMonth] == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks an inclusive window within one day on the local clock. Example: 9:30 to 17:15
        /// passes at 9:30 and at 17:15, but not at 9:29 or 17:16. A window whose start hour is
        /// after its end hour passes at no time.
        /// </summary>
        private bool ValidateTime(int startHour, int startMinute, int endHour, int endMinute)
        {
            int currentHour = CultureInfo.InvariantCulture.Calendar.GetHour(DateTime.Now);
            int currentMinute = CultureInfo.InvariantCulture.Calendar.GetMinute(DateTime.Now);

            if (currentHour < startHour || currentHour > endHour)
            {
                return false;
            }

            // Minutes matter only on the two boundary hours; every minute of an hour strictly
            // between them passes.
            if ((currentHour == startHour && currentMinute < startMinute) || (currentHour == endHour && currentMinute > endMinute))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks an inclusive year range against the local date, so a start year after the end
        /// year passes in no year.
        /// </summary>
        private bool ValidateYear(int startYear, int endYear)
        {
            int currentYear = CultureInfo.InvariantCulture.Calendar.GetYear(DateTime.Now);
            if (currentYear >= startYear && currentYear <= endYear)
            {
                return true;
            }

            return false;
        }
    }
}
