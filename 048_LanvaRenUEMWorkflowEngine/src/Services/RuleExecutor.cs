using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LanvaRen.UEM.RulesEngine;
using LanvaRen.UEM.RulesEngine.Enums;
using LanvaRen.UEM.RulesEngine.ExpressionTrees;
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using EnsureThat;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LanvaRen.UEM.WorkflowEngine.Services
{
    public class RuleExecutor : IRuleExecutor
    {
        private readonly IRulesEngine<System.Func<JToken, IDictionary<string, object>, IEvaluationDebugLogger, bool>, JToken, bool> rulesEngine;
        private readonly ILogger<RuleExecutor> logger;
        private readonly IDictionary<ComparisionOperatorType, System.Func<JToken, JToken, bool>> conditionEvaluation;

        public RuleExecutor(ILogger<RuleExecutor> logger, IRulesEngine<System.Func<JToken, IDictionary<string, object>, IEvaluationDebugLogger, bool>, JToken, bool> rulesEngine)
        {
            this.logger = logger;
            this.rulesEngine = rulesEngine;
            this.conditionEvaluation = new Dictionary<ComparisionOperatorType, System.Func<JToken, JToken, bool>>
            {
                { ComparisionOperatorType.StringEquals, StringEquals },
                { ComparisionOperatorType.StringStartsWith, StringStartsWith },
                { ComparisionOperatorType.StringIncludes, StringIncludes },
                { ComparisionOperatorType.StringNotIncludes, StringNotIncludes },
                { ComparisionOperatorType.VersionEquals, VersionEquals },
                { ComparisionOperatorType.VersionGreaterThan, VersionGreaterThan },
                { ComparisionOperatorType.VersionLessThan, VersionLessThan },
                { ComparisionOperatorType.VersionGreaterThanEquals, VersionGreaterThanEquals },
                { ComparisionOperatorType.VersionLessThanEquals, VersionLessThanEquals },
                { ComparisionOperatorType.Contains, Contains },
                { ComparisionOperatorType.NumericEquals, NumericEquals },
                { ComparisionOperatorType.NumericNotEquals, NumericNotEquals },
                { ComparisionOperatorType.NumericLessThan, NumericLessThan },
                { ComparisionOperatorType.NumericGreaterThanEquals, NumericGreaterThanEquals },
                { ComparisionOperatorType.NumericGreaterThan, NumericGreaterThan },
                { ComparisionOperatorType.NumericLessThanEquals, NumericLessThanEquals },
                { ComparisionOperatorType.BooleanEquals, BooleanEquals },
                { ComparisionOperatorType.RuleEvaluates, RuleEvaluatesV1 },
                { ComparisionOperatorType.DateTimeWithin, DateTimeWithin },
                { ComparisionOperatorType.DateTimeNotWithin, DateTimeNotWithin },
                { ComparisionOperatorType.RuleEvaluatesV2, RuleEvaluatesV2 },
                { ComparisionOperatorType.TimestampLessThan, TimestampLessThan },
                { ComparisionOperatorType.TimestampLessThanEquals, TimestampLessThanEquals },
                { ComparisionOperatorType.TimestampGreaterThan, TimestampGreaterThan },
                { ComparisionOperatorType.TimestampGreaterThanEquals, TimestampGreaterThanEquals },
                { ComparisionOperatorType.TimestampEquals, TimestampEquals }
            };
        }

        public bool ExecuteRules(System.Guid workflowUuid, IEnumerable<object> actualValues, ComparisionOperatorType condition, object expectedValue)
        {
            logger.LogDebug("Evaluating condition:{condition} workflow:{workflowUuid}", condition.ToString(), workflowUuid);

            if (conditionEvaluation.ContainsKey(condition) &&
                actualValues != null && expectedValue != null)
            {
                List<object> expectedValueList = actualValues.ToList();
                
                try
                {
                    logger.LogDebug("Expected value:{expectedValue}, Actual values:{values} workflow:{workflowUuid}", expectedValue.ToString(), string.Join(", ", expectedValueList.ToArray()), workflowUuid);
                    var predicate = conditionEvaluation[condition];
                    return expectedValueList.Any((actualValue) => actualValue != null && predicate(JToken.FromObject(actualValue), JToken.FromObject(expectedValue)));
                }
                catch (System.Exception ex) when (ex is System.InvalidCastException || ex is JsonReaderException || ex is System.FormatException)
                {
                    logger.LogError(ex, "Error occurred while evaluating RuleMethod workflow:{WorkflowUuid}", workflowUuid);
                    throw GetEnrichedException(ex, condition, expectedValueList, expectedValue);
                }
            }
            else
            {
                return false;
            }
        }

        private System.Exception GetEnrichedException(System.Exception ex, ComparisionOperatorType condition, IEnumerable<object> actualValues, object expectedValue)
        {
            ex.Data["ExecuteRules Error occurred while evaluating RuleMethod "] = condition.ToString();
            ex.Data["ActualValues"] = string.Join(",", actualValues.Select(value => value?.ToString()));
            ex.Data["ExpectedValue"] = expectedValue.ToString();
            return ex;
        }

        /// <summary>
        /// Does a case insensitive string comparison
        /// </summary>
        private bool StringEquals(JToken actualValue, JToken expectedValue)
        {
            return actualValue.ToString().Equals(expectedValue.ToString(), System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns true if the actual value starts with the specified substring. The comparison is case-insensitive
        /// </summary>
        private bool StringStartsWith(JToken actualValue, JToken substring)
        {
            var actualValueNullable = actualValue.Value<string>();
            var substringNullable = substring.Value<string>();
            if (string.IsNullOrEmpty(actualValueNullable) || string.IsNullOrEmpty(substringNullable))
            {
                return false;
            }
            return actualValueNullable.StartsWith(substringNullable, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Verifies if the actual value is among list of values
        /// </summary>
        private bool StringIncludes(JToken actualValue, JToken stringList)
        {
            var listOfStrings = JArray.Parse(stringList.ToString());
            return listOfStrings.Any(value => value.ToString().Equals(actualValue.ToString(), System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Verifies if the actual value is not among list of values
        /// </summary>
        private bool StringNotIncludes(JToken actualValue, JToken stringList)
        {
            var listOfStrings = JArray.Parse(stringList.ToString());
            return !listOfStrings.Any(value => value.ToString().Equals(actualValue.ToString(), System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Verifies that the actual and expected version strings are equal. Returns false if the builds differ
        /// </summary>
        private bool VersionEquals(JToken actualValue, JToken expectedValue)
        {
            var actualVersion = new System.Version(actualValue.ToString());
            var expectedVersion = new System.Version(expectedValue.ToString());
            return actualVersion == expectedVersion;
        }

        /// <summary>
        /// Version number get parsed as major, minor, build and revision
        /// Returns true if the actual version is greater than expected
        /// </summary>
        private bool VersionGreaterThan(JToken actualValue, JToken expectedValue)
        {
            var actualVersion = new System.Version(actualValue.ToString());
            var expectedVersion = new System.Version(expectedValue.ToString());
            return actualVersion > expectedVersion;
        }

        /// <summary>
        /// Version number get parsed as major, minor, build and revision
        /// Returns true if the actual version is greater than or equal to expected
        /// </summary>
        private bool VersionGreaterThanEquals(JToken actualValue, JToken expectedValue)
        {
            var actualVersion = new System.Version(actualValue.ToString());
            var expectedVersion = new System.Version(expectedValue.ToString());
            return actualVersion >= expectedVersion;
        }

        /// <summary>
        /// Version number get parsed as major, minor, build and revision
        /// Returns true if the actual version is less than expected
        /// </summary>
        private bool VersionLessThan(JToken actualValue, JToken expectedValue)
        {
            var actualVersion = new System.Version(actualValue.ToString());
            var expectedVersion = new System.Version(expectedValue.ToString());
            return actualVersion < expectedVersion;
        }

        /// <summary>
        /// Version number get parsed as major, minor, build and revision
        /// Returns true if the actual version is less than or equal to expected
        /// </summary>
        private bool VersionLessThanEquals(JToken actualValue, JToken expectedValue)
        {
            var actualVersion = new System.Version(actualValue.ToString());
            var expectedVersion = new System.Version(expectedValue.ToString());
            return actualVersion <= expectedVersion;
        }

        /// <summary>
        /// Returns true if the substring appears within actual value
        /// </summary>
        private bool Contains(JToken actualValue, JToken substring)
        {
            return actualValue.ToString().IndexOf(substring.ToString(), System.StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Performs numeric comparison using ==. Returns false if the actual value is not valid number
        /// </summary>
        private bool NumericEquals(JToken actualValue, JToken expectedValue)
        {
            var actual = long.TryParse(actualValue.Value<string>(), out var actualNumeric);
            var expected = long.TryParse(expectedValue.Value<string>(), out var expectedNumeric);
            
            return actual && expected && actualNumeric.Equals(expectedNumeric);
        }

        /// <summary>
        /// Performs numeric comparison using !=. Returns false if the actual value is not valid number
        /// </summary>
        private bool NumericNotEquals(JToken actualValue, JToken expectedValue)
        {
            var actual = long.TryParse(actualValue.Value<string>(), out var actualNumeric);
            var expected = long.TryParse(expectedValue.Value<string>(), out var expectedNumeric);
            
            return actual && expected && !actualNumeric.Equals(expectedNumeric);
        }

        /// <summary>
        /// Performs numeric comparison using &lt;. Returns false if the actual value is not valid number
        /// </summary>
        private bool NumericLessThan(JToken actualValue, JToken expectedValue)
        {
            var actual = long.TryParse(actualValue.Value<string>(), out var actualNumeric);
            var expected = long.TryParse(expectedValue.Value<string>(), out var expectedNumeric);
            
            return actual && expected && (actualNumeric < expectedNumeric);
        }

        /// <summary>
        /// Performs numeric comparison using &lt;=. Returns false if the actual value is not valid number
        /// </summary>
        private bool NumericLessThanEquals(JToken actualValue, JToken expectedValue)
        {
            var actual = long.TryParse(actualValue.Value<string>(), out var actualNumeric);
            var expected = long.TryParse(expectedValue.Value<string>(), out var expectedNumeric);
            
            return actual && expected && !(actualNumeric > expectedNumeric);
        }

        /// <summary>
        /// Performs numeric comparison using &gt;. Returns false if the actual value is not valid number
        /// </summary>
        private bool NumericGreaterThan(JToken actualValue, JToken expectedValue)
        {
            var actual = long.TryParse(actualValue.Value<string>(), out var actualNumeric);
            var expected = long.TryParse(expectedValue.Value<string>(), out var expectedNumeric);
            
            return actual && expected && (actualNumeric > expectedNumeric);
        }

        /// <summary>
        /// Performs numeric comparison using &gt;=. Returns false if the actual value is not valid number
        /// </summary>
        private bool NumericGreaterThanEquals(JToken actualValue, JToken expectedValue)
        {
            var actual = long.TryParse(actualValue.Value<string>(), out var actualNumeric);
            var expected = long.TryParse(expectedValue.Value<string>(), out var expectedNumeric);
            
            return actual && expected && !(actualNumeric < expectedNumeric);
        }

        /// <summary>
        /// Performs boolean comparison using ==. Returns false if argument is not valid
        /// </summary>
        private bool BooleanEquals(JToken actualValue, JToken expectedValue)
        {
            var actual = bool.TryParse(actualValue.Value<string>(), out var actualBool);
            var expected = bool.TryParse(expectedValue.Value<string>(), out var expectedBool);
            
            return actual && expected && actualBool.Equals(expectedBool);
        }
        
        private bool RuleEvaluatesV1(JToken value, JToken predicate)
        {
            return RuleEvaluates(value, predicate);
        }
        
        private bool RuleEvaluatesV2(JToken value, JToken predicate)
        {
            return RuleEvaluates(value, predicate);
        }
        
        /// <summary>
        /// Returns if the query expression provided by user matches
        /// </summary>
        private bool RuleEvaluates(JToken value, JToken predicate)
        {
            var rule = new Rule<RuleIdentifier<int>>
            {
                Key = new RuleIdentifier<int>(1),
                Expression = predicate.Value<string>(),
            };

            var compileResult = rulesEngine.Compile(new[] { rule });
            if (compileResult.Failure)
            {
                return false;
            }

            var evalResult = rulesEngine.Evaluate(value.ToObject<JToken>(), compileResult.Value);
            if (evalResult.Failure)
            {
                return false;
            }

            var rulesEvaluated = evalResult.Value.Keys;
            return rulesEvaluated?.FirstOrDefault()?.ToString() == rule.Key.ToString();
        }
        
        /// <summary>
        /// checks whether actual value is between start date time and current date time.
        /// </summary>
        /// <param name="actualValue">The actual value.</param>
        /// <param name="expectedValue">The expected value.</param>
        /// <returns>Returns true if actual value is within time range else return false.</returns>
        private bool DateTimeWithin(JToken actualValue, JToken expectedValue)
        {
            return EvaluateWithinAndNotWithinCondition(actualValue, expectedValue, ComparisionOperatorType.DateTimeWithin);
        }

        /// <summary>
        /// checks whether actual value is not between start date time and current date time.
        /// </summary>
        /// <param name="actualValue">The actual value.</param>
        /// <param name="expectedValue">The expected value.</param>
        /// <returns>Returns true if actual value is not within time range else return false.</returns>
        private bool DateTimeNotWithin(JToken actualValue, JToken expectedValue)
        {
            return EvaluateWithinAndNotWithinCondition(actualValue, expectedValue, ComparisionOperatorType.DateTimeNotWithin);
        }

        /// <summary>
        /// Compares two timestamps of type int64/long. Returns false if the actual value is not a valid timestamp, throws if the expected value is invalid
        /// </summary>
        private bool TimestampLessThan(JToken actualValue, JToken expectedValue)
        {
            var actualIsLong = long.TryParse(actualValue.Value<string>(), out var actualTimestamp);
            if (!actualIsLong)
            {
                return false;
            }

            var expectedValueLong = ConvertTimestamp(expectedValue);

            return actualTimestamp < expectedValueLong;
        }

        /// <summary>
        /// Compares two timestamps of type int64/long. Returns false if the actual value is not a valid timestamp, throws if the expected value is invalid
        /// </summary>
        private bool TimestampLessThanEquals(JToken actualValue, JToken expectedValue)
        {
            var actualIsLong = long.TryParse(actualValue.Value<string>(), out var actualTimestamp);
            if (!actualIsLong)
            {
                return false;
            }

            var expectedValueLong = ConvertTimestamp(expectedValue);

            return actualTimestamp <= expectedValueLong;
        }

        /// <summary>
        /// Compares two timestamps of type int64/long. Returns false if the actual value is not a valid timestamp, throws if the expected value is invalid
        /// </summary>
        private bool TimestampGreaterThan(JToken actualValue, JToken expectedValue)
        {
            var actualIsLong = long.TryParse(actualValue.Value<string>(), out var actualTimestamp);
            if (!actualIsLong)
            {
                return false;
            }

            var expectedValueLong = ConvertTimestamp(expectedValue);

            return actualTimestamp > expectedValueLong;
        }

        /// <summary>
        /// Compares two timestamps of type int64/long. Returns false if the actual value is not a valid timestamp, throws if the expected value is invalid
        /// </summary>
        private bool TimestampGreaterThanEquals(JToken actualValue, JToken expectedValue)
        {
            var actualIsLong = long.TryParse(actualValue.Value<string>(), out var actualTimestamp);
            if (!actualIsLong)
            {
                return false;
            }

            var expectedValueLong = ConvertTimestamp(expectedValue);

            return actualTimestamp >= expectedValueLong;
        }

        /// <summary>
        /// Compares two timestamps of type int64/long. Returns false if the actual value is not a valid timestamp, throws if the expected value is invalid
        /// </summary>
        private bool TimestampEquals(JToken actualValue, JToken expectedValue)
        {
            var actualIsLong = long.TryParse(actualValue.Value<string>(), out var actualTimestamp);
            if (!actualIsLong)
            {
                return false;
            }

            var expectedValueLong = ConvertTimestamp(expectedValue);

            return actualTimestamp == expectedValueLong;
        }

        private long ConvertTimestamp(JToken expectedValue)
        {
            var success = System.DateTimeOffset.TryParse(expectedValue.Value<string>(), CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AssumeUniversal, out var expectedValueDateTime);
            if (!success)
            {
                throw new System.FormatException($"The choice condition value {expectedValue} for Timestamp operator is invalid.");
            }
            var expectedValueLong = expectedValueDateTime.ToUniversalTime().ToUnixTimeMilliseconds();
            return expectedValueLong;
        }

        private bool EvaluateWithinAndNotWithinCondition(JToken actualValue, JToken expectedValue, ComparisionOperatorType operatorType)
        {
            var value = actualValue.Value<long>();
            var startTimeRange = GetStartDateTimeWithinValue(expectedValue);
            var endTimeRange = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var isWithinTimeRange = startTimeRange < value && value < endTimeRange;

            if (operatorType == ComparisionOperatorType.DateTimeWithin)
            {
                return isWithinTimeRange;
            }
            else
            {
                return !isWithinTimeRange;
            }
        }

        private long GetStartDateTimeWithinValue(JToken expectedValue)
        {
            var expectedValueNullable = expectedValue.Value<string>();

            if (string.IsNullOrWhiteSpace(expectedValueNullable))
            {
                throw new System.ArgumentNullException(nameof(expectedValue), "The choice condition value for Within or NotWithin operator cannot be NULL.");
            }

            var expectedValueArray = expectedValueNullable.Split('|');
            var expectedValueArrayLength = expectedValueArray.Count(e => !string.IsNullOrWhiteSpace(e));

            if (expectedValueArrayLength < 2 || !int.TryParse(expectedValueArray[0], out int parsedIntegerValue) || !System.Enum.TryParse<CriterionTimeUnit>(expectedValueArray[1], true, out var criterionTimeUnit))
            {
                throw new System.ArgumentException($"The choice condition value {expectedValue} for Within or NotWithin operator is invalid.");
            }
            
            long startTimeRange = 0;
            switch (criterionTimeUnit)
            {
                case CriterionTimeUnit.Hours:
                    startTimeRange = System.DateTimeOffset.UtcNow.AddHours(-parsedIntegerValue).ToUnixTimeMilliseconds();
                    break;
                case CriterionTimeUnit.Days:
                    startTimeRange = System.DateTimeOffset.UtcNow.AddDays(-parsedIntegerValue).ToUnixTimeMilliseconds();
                    break;
                case CriterionTimeUnit.Weeks:
                    startTimeRange = System.DateTimeOffset.UtcNow.AddDays(-7 * parsedIntegerValue).ToUnixTimeMilliseconds();
                    break;
                case CriterionTimeUnit.Months:
                    startTimeRange = System.DateTimeOffset.UtcNow.AddMonths(-parsedIntegerValue).ToUnixTimeMilliseconds();
                    break;
            }

            return startTimeRange;
        }
    }
}
