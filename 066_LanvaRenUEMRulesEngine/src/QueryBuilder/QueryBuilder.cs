/*
 * Builds a rules-query string one fragment at a time through chained calls that all append to one
 * StringBuilder per instance. Each By overload forms a fully qualified attribute name and resolves
 * it through ISchemaResolver, with lookups cached per instance. It then checks the value against
 * the attribute's types, renders the value by logical type or through the subclass's Serialize,
 * parses the fragment with the V2 grammar and appends it with an optional AND/OR connector. Scoped
 * and Negate wrap fragments built by a callback in parentheses. Build returns the trimmed text,
 * resets the builder and rejects a query that ends in a connector.
 */
using Avro;
using Avro.Generic;
using LanvaRen.UEM.RulesEngine.Enums;
using LanvaRen.UEM.RulesEngine.Extensions;
using LanvaRen.UEM.RulesEngine.Grammar.V2;
using Antlr4.Runtime;
using EnsureThat;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using LanvaRen.UEM.SchemaRegistry;
using LanvaRen.UEM.SchemaRegistry.Avro;

namespace LanvaRen.UEM.RulesEngine.QueryBuilder
{
    /// <summary>
    /// Query Builder.
    /// </summary>
    internal abstract class QueryBuilder : IQueryBuilder
    {
        /// <summary>
        /// Holds the text written for each operator in a rule. Indexing with an operator that is
        /// not listed here throws KeyNotFoundException while the rule is being built.
        /// </summary>
        private static readonly IReadOnlyDictionary<Operator, string> OperatorSymbolMap =
            new Dictionary<Operator, string>
                {
                    { Operator.Equals, "==" },
                    { Operator.Not_Equals, "!=" },
                    { Operator.Greater_Than, ">" },
                    { Operator.Greater_Than_Or_Equals, ">=" },
                    { Operator.Less_Than, "<" },
                    { Operator.Less_Than_Or_Equals, "<=" },
                    { Operator.Any, "ANY" },
                    { Operator.All, "ALL" },
                    { Operator.Contains, "CONTAINS" },
                    { Operator.In, "IN" },
                    { Operator.Intersects, "INTERSECTS" },
                    { Operator.Like, "LIKE" },
                    { Operator.Not_Contains, "NOT CONTAINS" },
                    { Operator.Not_In, "NOT IN" },
                    { Operator.Not_Intersects, "NOT INTERSECTS" },
                    { Operator.Not_Like, "NOT LIKE" },
                    { Operator.Not_Null, "NOT NULL" }
                };

        /// <summary>
        /// For these operators the value is a collection. When the attribute is not array-typed,
        /// IsValidAttributesAndTypeSafe checks only the collection's first element against the
        /// attribute.
        /// </summary>
        private static readonly Operator[] OperatorAgainstArray =
            {
                Operator.Contains, Operator.Not_Contains,
                Operator.In, Operator.Not_In,
                Operator.Intersects, Operator.Not_Intersects
            };

        /// <summary>
        /// Matches any character, a space, then AND or OR at the end, optionally followed by
        /// whitespace. For example "a == 1 AND " matches, and so does its trimmed form "a == 1
        /// AND". The shared match timeout bounds how long each check can run.
        /// </summary>
        private static readonly Regex RegexLogicalOperatorAtEnd =
            new Regex(". (AND|OR)(\\s)*$", RegexOptions.None, RulesEngineFactory.RegexMatchTimeout);

        /// <summary>
        /// The zzz part writes the offset as hours and minutes with a colon, for example +05:30.
        /// </summary>
        private const string Iso8601Format = "yyyy-MM-ddTHH:mm:sszzz";
        /// <summary>
        /// Collects every fragment appended since the last Build, so all calls on an instance
        /// between two Build calls form one query.
        /// </summary>
        private readonly StringBuilder stringBuilder;
        private readonly ISchemaResolver schemaResolver;

        /// <summary>
        /// Caches resolved schemas by URI, so the resolver is asked for each URI only until one
        /// result has been stored.
        /// </summary>
        private readonly ConcurrentDictionary<string, RecordSchema> schemaRecords = new ConcurrentDictionary<string, RecordSchema>();
        /// <summary>
        /// Caches resolved fields by fully qualified name. TryResolveAttribute stores only non-null
        /// fields, so an unknown name is looked up again on every call.
        /// </summary>
        private readonly ConcurrentDictionary<string, Field> schemaFields = new ConcurrentDictionary<string, Field>();

        protected QueryBuilder(ISchemaResolver schemaResolver)
        {
            Ensure.That(schemaResolver).IsNotNull();
            stringBuilder = new StringBuilder();
            this.schemaResolver = schemaResolver;
        }

        public IQueryBuilder By(
            string schemaUri,
            string propertyName,
            Operator @operator,
            object value,
            LogicOperator connector = LogicOperator.NONE)
        {
            Ensure.That(schemaUri).IsNotNullOrWhiteSpace();
            // The schema's full name and the property are joined with a dot. For example, full
            // name ns.Device and property os give ns.Device.os.
            var fullyQualifiedAttributeName = $"{ResolveSchema(schemaUri).Fullname}.{propertyName}";
            return By(fullyQualifiedAttributeName, @operator, value, connector);
        }

        public IQueryBuilder By(string schemaUri, string propertyName, Operator @operator, DateTimeOffset dtoValue, LogicOperator connector = LogicOperator.NONE)
        {
            Ensure.That(schemaUri).IsNotNullOrWhiteSpace();
            var fullyQualifiedAttributeName = $"{ResolveSchema(schemaUri).Fullname}.{propertyName}";
            // The type check runs on the ISO 8601 text. The original DateTimeOffset is passed on,
            // and FormatValue renders it again according to the attribute's logical type.
            var dtoStringValue = dtoValue.ToString(Iso8601Format, CultureInfo.InvariantCulture);
            if (!IsValidAttributesAndTypeSafe(fullyQualifiedAttributeName, dtoStringValue, @operator, ignoreTypeCheck: false))
            {
                throw new QueryBuilderException($"Could not find value type: {dtoValue.GetType().Name} with DateTimeOffset String : {dtoStringValue} in Schema Registry for attribute: {fullyQualifiedAttributeName}.", QueryBuilderErrorCode.VALUE_TYPE_NOT_FOUND_IN_SCHEMA_REGISTRY);
            }
            return BuildAndAppendRule(fullyQualifiedAttributeName, @operator, dtoValue, connector);
        }

        public IQueryBuilder By(
            string fullyQualifiedPropertyName,
            Operator @operator,
            object value,
            LogicOperator connector = LogicOperator.NONE)
        {
            Ensure.That(fullyQualifiedPropertyName).IsNotNullOrWhiteSpace();
            // Contains and Not_Contains always compare against a collection, so a single value is
            // wrapped in a one-element array before checking and formatting.
            value = ConvertType(value, @operator);
            // An unknown attribute makes the check throw ATTRIBUTE_NOT_FOUND itself, so a false
            // result here means only that the value is not assignable.
            if (!IsValidAttributesAndTypeSafe(fullyQualifiedPropertyName, value, @operator, ignoreTypeCheck: false))
            {
                throw new QueryBuilderException(
                    $"Could not find value type: {value?.GetType().Name} in Schema Registry for attribute: {fullyQualifiedPropertyName}.",
                    QueryBuilderErrorCode.VALUE_TYPE_NOT_FOUND_IN_SCHEMA_REGISTRY);
            }
            return BuildAndAppendRule(fullyQualifiedPropertyName, @operator, value, connector);
        }

        public IQueryBuilder By(
            string schemaUri,
            string propertyName,
            Operator @operator,
            LogicOperator connector = LogicOperator.NONE)
        {
            Ensure.That(schemaUri).IsNotNullOrWhiteSpace();
            var fullyQualifiedAttributeName = $"{ResolveSchema(schemaUri).Fullname}.{propertyName}";
            return By(fullyQualifiedAttributeName, @operator, connector);
        }

        public IQueryBuilder By(
            string fullyQualifiedPropertyName,
            Operator @operator,
            LogicOperator connector = LogicOperator.NONE)
        {
            Ensure.That(fullyQualifiedPropertyName).IsNotNullOrWhiteSpace();
            // The value is checked as null, because this overload takes no value and suits
            // operators such as Not_Null.
            if (!IsValidAttributesAndTypeSafe(fullyQualifiedPropertyName, null, @operator, ignoreTypeCheck: false))
            {
                throw new QueryBuilderException(
                    $"Could not find attribute: {fullyQualifiedPropertyName} assignable with value: null in Schema Registry.",
                    QueryBuilderErrorCode.VALUE_TYPE_NOT_FOUND_IN_SCHEMA_REGISTRY);
            }
            // Produces operator-first text, for example NOT NULL (ns.Device.os).
            var rule = $"{OperatorSymbolMap[@operator]} ({fullyQualifiedPropertyName})";
            
            // Validation happens before appending, so a rule the grammar rejects leaves the
            // builder unchanged.
            ValidateRuleAgainstGrammar(rule, @operator);
            stringBuilder.Append(rule);
            // Connectors are padded with spaces. For example, By(a, Not_Null, AND) followed by
            // By(b, Not_Null) gives "NOT NULL (a) AND NOT NULL (b)".
            stringBuilder.Append(connector == LogicOperator.NONE ? string.Empty : $" {connector.ToString()} ");
            return this;
        }

        public IQueryBuilder By(
            string schemaUri,
            string arrayObjectPropertyName,
            Operator @operator,
            List<(string, Operator, object, LogicOperator)> childParameters,
            LogicOperator connector = LogicOperator.NONE)
        {
            Ensure.That(schemaUri).IsNotNullOrWhiteSpace();
            var fullyQualifiedAttributeName = $"{ResolveSchema(schemaUri).Fullname}.{arrayObjectPropertyName}";
            return By(fullyQualifiedAttributeName, @operator, childParameters, connector);
        }

        public IQueryBuilder By(
            string fullyQualifiedParentAttributeName,
            Operator @operator,
            List<(string, Operator, object, LogicOperator)> childParameters,
            LogicOperator connector = LogicOperator.NONE)
        {
            Ensure.That(fullyQualifiedParentAttributeName).IsNotNullOrWhiteSpace();

            // ANY and ALL are the only operators that take child conditions, and this overload
            // accepts nothing else.
            if (@operator != Operator.All && @operator != Operator.Any)
            {
                throw new QueryBuilderException(
                    "Operator not allowed for this method.",
                    QueryBuilderErrorCode.INVALID_OPERATOR);
            }

            if (!TryResolveAttribute(fullyQualifiedParentAttributeName, out var attribute))
            {
                throw new QueryBuilderException(
                    $"Could not find attribute: {fullyQualifiedParentAttributeName} in Schema Registry.",
                    QueryBuilderErrorCode.ATTRIBUTE_NOT_FOUND_IN_SCHEMA_REGISTRY);
            }

            // The parent must list an Array type. The comparison ignores case.
            if (!attribute.GetAvroTypes().Any(t => t.Equals("Array", StringComparison.OrdinalIgnoreCase)))
            {
                throw new QueryBuilderException(
                    $"Operator: {@operator} is only allowed with array type attributes. {fullyQualifiedParentAttributeName} is not an array type attribute.",
                    QueryBuilderErrorCode.OPERATOR_CANNOT_BE_USED);
            }


            var builder = new StringBuilder();
            builder.Append("(");
            // Each child is resolved and type-checked under parent.child, but written into the
            // rule by its short name. An empty list produces "()", which still has to pass the
            // grammar.
            foreach (var (childPropertyName, childOperator, childValue, childConnector) in childParameters)
            {
                var fullyQualifiedChildAttributeName = $"{fullyQualifiedParentAttributeName}.{childPropertyName}";
                if (!IsValidAttributesAndTypeSafe(fullyQualifiedChildAttributeName, childValue, childOperator, ignoreTypeCheck: false))
                {
                    throw new QueryBuilderException(
                        $"Could not find value type: {childValue?.GetType().Name} in Schema Registry for attribute: {fullyQualifiedChildAttributeName}.",
                        QueryBuilderErrorCode.VALUE_TYPE_NOT_FOUND_IN_SCHEMA_REGISTRY);
                }
                // A Not_Null child ignores its value and is written operator-first. Every other
                // child is written as name, operator, then value formatted for the full child
                // attribute.
                builder.Append(childOperator == Operator.Not_Null ?
                                $"{OperatorSymbolMap[childOperator]} ({childPropertyName})" :
                                $"{childPropertyName} {OperatorSymbolMap[childOperator]} {FormatValue(fullyQualifiedChildAttributeName, childValue)}");
                builder.Append(childConnector == LogicOperator.NONE ? string.Empty : $" {childConnector.ToString()} ");
            }
            builder.Append(")");
            // For example, parent ns.Device.apps with ANY and children (name, Equals, v1, AND) and
            // (ver, Greater_Than, v2, NONE) gives "ns.Device.apps ANY (name == v1 AND ver > v2)",
            // with each value as FormatValue renders it.
            var rule = $"{fullyQualifiedParentAttributeName} {OperatorSymbolMap[@operator]} {builder}";
            stringBuilder.Append(rule);
            ValidateRuleAgainstGrammar(rule, @operator);
            stringBuilder.Append(connector == LogicOperator.NONE ? string.Empty : $" {connector.ToString()} ");
            return this;
        }

        public IQueryBuilder Scoped(Func<IQueryBuilder, IQueryBuilder> query, LogicOperator connector = LogicOperator.NONE)
        {
            // The callback appends to this same instance, so its fragments land between the
            // parentheses and its return value is not used.
            stringBuilder.Append("(");
            query(this);
            // The check runs over the whole accumulated text, so a last inner call that passed a
            // connector throws before the closing parenthesis is added.
            ThrowIfQueryHasLogicalOperatorAtTheEnd(stringBuilder.ToString());
            stringBuilder.AppendFormat(
                "){0}",
                connector == LogicOperator.NONE ? string.Empty : $" {connector.ToString()} ");
            return this;
        }

        public IQueryBuilder Negate(Func<IQueryBuilder, IQueryBuilder> query, LogicOperator connector = LogicOperator.NONE)
        {
            // Negated fragments are wrapped as !( ... ) using the same callback pattern as Scoped.
            stringBuilder.Append("!(");
            query(this);
            stringBuilder.AppendFormat(
                "){0}",
                connector == LogicOperator.NONE ? string.Empty : $" {connector.ToString()} ");
            return this;
        }

        public string Build()
        {
            // Trimming leaves the connector itself in place, so "x AND " becomes "x AND", which
            // still matches the trailing-connector pattern.
            var build = stringBuilder.ToString().Trim();
            // The builder is cleared before the check, so even when Build throws, the instance
            // starts the next query empty.
            stringBuilder.Clear();
            ThrowIfQueryHasLogicalOperatorAtTheEnd(build);
            return build;
        }

        /// <summary>
        /// Subclasses decide the literal text for every value that FormatValue does not render
        /// itself.
        /// </summary>
        protected abstract string Serialize(object value);

        private static object ConvertType(object value, Operator @operator)
        {
            if (@operator == Operator.Contains || @operator == Operator.Not_Contains)
            {
                if (!value.IsEnumerable())
                {
                    return new[] { value };
                }
            }
            return value;
        }

        /// <summary>
        /// A UEM logical type, when present, replaces the Avro types as the only supported type.
        /// Otherwise all Avro types of the field are returned.
        /// </summary>
        private static string[] GetSupportedTypes(Field field)
        {
            if (string.IsNullOrEmpty(field.GetUemLogicalType()))
            {
                return field.GetAvroTypes().ToArray();
            }
            
            return new[] { field.GetUemLogicalType() };
        }

        private static void ThrowIfQueryHasLogicalOperatorAtTheEnd(string query)
        {
            if (RegexLogicalOperatorAtEnd.IsMatch(query))
            {
                throw new QueryBuilderException($"Query: {query} should not end with AND or OR", QueryBuilderErrorCode.QUERY_ENDS_WITH_LOGICAL_OPERATOR);
            }
        }

        private string FormatValue(string fullyQualifiedPropertyName, object value)
        {
            // Strings are excluded because they are enumerable. Any other collection is formatted
            // element by element and joined, so two numbers become [n1,n2] with each element
            // rendered as below.
            if (!(value is string) && (value is IEnumerable enumerable))
            {
                return $"[{string.Join(",", enumerable.Cast<object>().Select(val => FormatValue(fullyQualifiedPropertyName, val)))}]";
            }

            // An attribute that does not resolve, or a logical type that does not parse into
            // UemLogicalType, falls back to Serialize.
            if (!TryResolveAttribute(fullyQualifiedPropertyName, out var attribute))
            {
                return Serialize(value);
            }

            if (!Enum.TryParse(attribute.GetUemLogicalType(), out SchemaRegistry.UemLogicalType logicalType))
            {
                return Serialize(value);
            }
            
            switch (logicalType)
            {
                case UemLogicalType.ISO_8601_UTC:
                    // Text that passed the type check is read back as a DateTimeOffset the same way.
                    return (value is DateTimeOffset dateTimeOffset ? dateTimeOffset : DateTimeOffset.Parse(value.ToString())).ToString(Iso8601Format, CultureInfo.InvariantCulture);
                case UemLogicalType.UUID:
                    // UUIDs are written with ToString and do not go through Serialize.
                    return value.ToString();
                case UemLogicalType.IP_ADDRESS_V4:
                case UemLogicalType.VERSION:
                    return Serialize(value);
                default:
                    return Serialize(value);
            }
        }

        /// <summary>
        /// Validates a search rule against the RulesEngine Grammar V2; rule types include a single attribute, multiple attributes and complex embedded rules.
        /// </summary>
        private void ValidateRuleAgainstGrammar(string rule, Operator op, object value = null)
        {
            // A fresh lexer and parser are built for each rule. The default parser listeners are
            // removed, and the custom strategy rethrows input-mismatch and no-viable-alternative
            // errors as exceptions wrapping the ANTLR exception, which the filters below match by
            // InnerException. Any other exception propagates unchanged.
            try
            {
                var inputStream = new AntlrInputStream(rule);
                var lexer = new RulesEngineGrammarV2Lexer(inputStream);
                var tokenStream = new CommonTokenStream(lexer);
                var parser = new RulesEngineGrammarV2Parser(tokenStream);
                parser.RemoveErrorListeners();
                parser.ErrorHandler = QueryBuilderCustomErrorStrategy.Instance;
                // The parse tree is discarded, because only whether parsing throws matters here.
                parser.parseRules();
            }
            catch (Exception e) when (e.InnerException is InputMismatchException)
            {
                throw new QueryBuilderException(
                    $"Operator: {op} cannot be used for value: {value}",
                    QueryBuilderErrorCode.OPERATOR_CANNOT_BE_USED, e);
            }
            catch (Exception e) when (e.InnerException is NoViableAltException)
            {
                throw new QueryBuilderException(
                    $"Invalid operator: {op}.",
                    QueryBuilderErrorCode.INVALID_OPERATOR, e);
            }
        }

        private bool IsValidAttributesAndTypeSafe(
            string fullyQualifiedAttributeName,
            object value,
            Operator @operator,
            bool ignoreTypeCheck)
        {
            // An unknown attribute throws instead of returning false, so callers only see false
            // for a type mismatch.
            if (!TryResolveAttribute(fullyQualifiedAttributeName, out var attribute))
            {
                throw new QueryBuilderException($"Could not find attribute: {fullyQualifiedAttributeName} in Schema Registry.", QueryBuilderErrorCode.ATTRIBUTE_NOT_FOUND_IN_SCHEMA_REGISTRY);
            }

            var typesSupported = GetSupportedTypes(attribute);
            if (OperatorAgainstArray.Contains(@operator))
            {
                // For example, In with values [1, 2] on an attribute whose supported types lack
                // "array" checks only 1. An empty collection is checked as null.
                if (value.IsEnumerable() && !typesSupported.Contains("array"))
                {
                    value = (value as IEnumerable)?.Cast<object>().FirstOrDefault();
                }
            }

            // Every caller in this class passes false, so the result rests on IsValueAssignable.
            return ignoreTypeCheck || attribute.IsValueAssignable(value);
        }

        private RecordSchema ResolveSchema(string schemaUri)
        {
            if (schemaRecords.TryGetValue(schemaUri, out var resolvedSchema))
            {
                return resolvedSchema;
            }

            // Concurrent callers may each resolve the same URI. TryAdd keeps the first stored
            // result, and each caller returns the result it resolved.
            resolvedSchema = schemaResolver.ResolveSchema(schemaUri);
            schemaRecords.TryAdd(schemaUri, resolvedSchema);

            return resolvedSchema;
        }

        private bool TryResolveAttribute(string fullyQualifiedAttributeName, out Field attribute)
        {
            if (schemaFields.TryGetValue(fullyQualifiedAttributeName, out attribute))
            {
                return attribute != null;
            }

            attribute = schemaResolver.ResolveAttribute(fullyQualifiedAttributeName);
            if (attribute == null)
            {
                return false;
            }

            schemaFields.TryAdd(fullyQualifiedAttributeName, attribute);

            return true;
        }

        private IQueryBuilder BuildAndAppendRule(
            string fullyQualifiedPropertyName,
            Operator @operator,
            object value,
            LogicOperator connector)
        {
            // The formatted text replaces the value, so the grammar check and its error message
            // both see the rendered literal.
            value = FormatValue(fullyQualifiedPropertyName, value);
            var rule = $"{fullyQualifiedPropertyName} {OperatorSymbolMap[@operator]} {value}";

            // Validation happens before appending, so a rejected rule leaves the builder
            // unchanged.
            ValidateRuleAgainstGrammar(rule, @operator, value);

            stringBuilder.Append(rule);
            stringBuilder.Append(connector == LogicOperator.NONE ? string.Empty : $" {connector.ToString()} ");
            return this;
        }
    }
}
