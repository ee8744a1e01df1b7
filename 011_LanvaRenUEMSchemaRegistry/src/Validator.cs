#pragma warning disable
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.CodeDom.Compiler;
using System.Linq;
using System.Reflection;

namespace LanvaRen.UEM.SchemaRegistry
{
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    public static partial class Validator
    {
        private static readonly ConcurrentDictionary<(Type, bool), Delegate> RuleCache = new ConcurrentDictionary<(Type, bool), Delegate>();
        private static readonly ConcurrentDictionary<(Type, string), ImmutableList<Func<object, IEnumerable<string>>>> ComplexRuleCache = new ConcurrentDictionary<(Type, string), ImmutableList<Func<object, IEnumerable<string>>>>();
        private static readonly ConcurrentDictionary<Type, Delegate> CollectionCtorCache = new ConcurrentDictionary<Type, Delegate>();
        internal static readonly ConcurrentDictionary<(string EntityFullTypeName, string EntityAlias), Delegate> PropertyRules = new ConcurrentDictionary<(string EntityFullTypeName, string EntityAlias), Delegate>();

        private static readonly List<Rule> OrderedValidatorRules = new List<Rule>();
        private static readonly Dictionary<string, List<ComplexRule>> ComplexRules = new Dictionary<string, List<ComplexRule>>();

        static Validator()
        {
            RegisterDefaultRules();
        }

        /// <summary>
        ///     Orchestrates the complete validation of an object graph and outputs any validation failures.
        /// </summary>
        /// <typeparam name="TEntity">The type of the object that should be validated.</typeparam>
        /// <param name="instance">The object that should be validated.</param>
        /// <param name="errors">An immutable dictionary that will receive all validation failures after the method returns.</param>
        /// <returns><see langword="true" /> if <paramref name="instance"/> is considered valid, otherwise false.</returns>
        /// <seealso cref="IsValid{TEntity}(TEntity,string,out IImmutableDictionary{string,object})"/>
        public static bool IsValid<TEntity>(this TEntity instance, out IImmutableDictionary<string, object> errors)
            where TEntity : class, IValidatable
        {
            return IsValid(instance, null, out errors);
        }

        /// <summary>
        ///     Orchestrates the complete validation of an object graph and outputs any validation failures.
        /// </summary>
        /// <typeparam name="TEntity">The type of the object that should be validated.</typeparam>
        /// <param name="instance">The object that should be validated.</param>
        /// <param name="groupName">(Optional) Specifies a grouping for rules that should be validated.</param>
        /// <param name="errors">An immutable dictionary that will receive all validation failures after the method returns.</param>
        /// <returns><see langword="true" /> if <paramref name="instance"/> is considered valid, otherwise false.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="instance"/> was null.</exception>
        public static bool IsValid<TEntity>(this TEntity instance, string groupName, out IImmutableDictionary<string, object> errors)
            where TEntity : class, IValidatable
        {
            ArgCheck.ThrowIfNull(instance, nameof(instance));

            errors = instance.Validate(groupName);
            return errors.Count == 0;
        }

        /// <summary>
        ///     Orchestrates the complete validation of an object graph and throws an exception if any violations were found.
        /// </summary>
        /// <typeparam name="TEntity">The type of object that should be validated.</typeparam>
        /// <param name="instance">The object that should be validated.</param>
        /// <param name="groupName">(Optional) Specifies a grouping for rules that should be validated.</param>
        /// <exception cref="ValidationException">The <paramref name="instance"/> is not valid per validation rules.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="instance"/> was null.</exception>
        /// <seealso cref="IsValid{TEntity}(TEntity,string,out IImmutableDictionary{string,object})"/>
        public static void ValidateAndThrow<TEntity>(this TEntity instance, string groupName = null)
            where TEntity : class, IValidatable
        {
            ArgCheck.ThrowIfNull(instance, nameof(instance));

            if (instance.IsValid(groupName, out var errors)) return;

            // optimization: this pattern throws outside the IsValid call (doesn't mark this method as having try/catch)
            throw new ValidationException(instance.GetType(), errors, null);
        }

        internal static TValue ValidateAndReturn<TEntity, TValue>(this TEntity instance, string alias, TValue value, bool isNullable = false)
            where TEntity : IValidatableInternal
        {
            value = WrapListOrDictionary(value);

            var result = value is IValidatableInternal ? value : Validate(instance, alias, value, isNullable);

            lock (instance.ErrorMap)
                instance.ErrorMap[alias] = result;

            return value;
        }

        internal static IImmutableDictionary<string, object> ConvertErrorMap<TEntity>(this TEntity instance, string key = null, string groupName = null)
            where TEntity : IValidatableInternal
        {
            var errorMap = ImmutableDictionary.CreateBuilder<string, object>();
            var complexErrors = ValidateComplexRules(instance, groupName).ToImmutableHashSet();
            if (complexErrors.Count > 0)
            {
                errorMap.Add(key ?? AliasExtensions.GetAliasValueOrThrow(typeof(TEntity)), complexErrors.Count == 1 ? complexErrors.Single() : complexErrors);
            }

            foreach (var kvp in instance.ErrorMap)
            {
                switch (kvp.Value)
                {
                    case string errorMessage:
                        if (string.IsNullOrEmpty(groupName))
                            errorMap.Add(kvp.Key, errorMessage);
                        break;
                    case IValidatableInternal nestedObject:
                        var errors = nestedObject.Validate(groupName);
                        if (errors.Count > 0)
                            errorMap.Add(kvp.Key, errors);
                        break;
                }
            }

            return errorMap.ToImmutable();
        }

        private static IEnumerable<string> ValidateComplexRules<TEntity>(TEntity instance, string groupName)
            where TEntity : IValidatableInternal
        {
            var validateEntities = ComplexRuleCache.GetOrAdd((instance.GetType(), groupName), t =>
                LoadComplexRules(t.Item2)
                    .Where(r => r.CanValidate(t.Item1))
                    .Select(r => r.ValidateEntity)
                    .ToImmutableList()
            );

            return validateEntities
                .SelectMany(func => func(instance))
                .Where(err => err?.Length > 0);
        }

        private static IReadOnlyList<ComplexRule> LoadComplexRules(string groupName)
        {
            lock (ComplexRules)
            {
                return string.IsNullOrEmpty(groupName)
                    ? ComplexRules.SelectMany(t => t.Value).ToImmutableArray()
                    : (IReadOnlyList<ComplexRule>)(ComplexRules.TryGetValue(groupName, out var result) ? result.ToArray() : Array.Empty<ComplexRule>());
            }
        }

        private static Func<TValue, object> WrapNullabilityRule<TValue>(bool isNullable)
        {
            var valueType = typeof(TValue);
            if (typeof(IValidatable).IsAssignableFrom(valueType))
            {
                return isNullable
                    ? (Func<TValue, object>)InstanceNullabilityRule<TValue>.ValidateNullable
                    : InstanceNullabilityRule<TValue>.ValidateNonNullable;
            }

            var valueTypeDef = valueType.IsGenericType ? valueType.GetGenericTypeDefinition() : null;
            if (valueTypeDef == typeof(IList<>) || valueTypeDef == typeof(IDictionary<,>))
            {
                return isNullable
                    ? (Func<TValue, object>)InstanceNullabilityRule<TValue>.ValidateNullable
                    : InstanceNullabilityRule<TValue>.ValidateNonNullable;
            }

            Func<TValue, string> propertyRule;
            lock (OrderedValidatorRules)
            {
                propertyRule = OrderedValidatorRules
                    .Where(r => r.CanValidate(valueType))
                    .OfType<Rule<TValue>>()
                    .Select(r => r.ValidateValue)
                    .LastOrDefault();
            }

            if (valueType.IsValueType && Nullable.GetUnderlyingType(valueType) == null)
            {
                // No need for any wrapping since 'isNullable' doesn't apply to non-nullable (unboxed) value types
                return propertyRule;
            }

            var context = new ValueNullabilityRule<TValue>(propertyRule);
            return isNullable
                ? (Func<TValue, object>)context.ValidateNullable
                : context.ValidateNonNullable;
        }

        private static Delegate CreateCollectionCtorFunc<TValue>(Type actualValueType)
        {
            var declaredType = typeof(TValue);
            foreach (var interfaceType in EnumerateGenericInterfaces(declaredType))
            {
                var collectionTypeDef = interfaceType.GetGenericTypeDefinition();
                if (collectionTypeDef == typeof(IDictionary<,>))
                {
                    var collType = typeof(ValidatableDictionary<,>).MakeGenericType(interfaceType.GetGenericArguments());
                    return CompileCollectionCtorFunc<TValue>(collType, declaredType);
                }

                if (collectionTypeDef == typeof(IList<>))
                {
                    var collType = typeof(ValidatableList<>).MakeGenericType(interfaceType.GetGenericArguments());
                    return CompileCollectionCtorFunc<TValue>(collType, declaredType);
                }
            }

            // No-op wrapper
            return (Func<TValue, TValue>)(val => val);
        }

        private static Func<TValue, TValue> CompileCollectionCtorFunc<TValue>(Type collectionType, Type valueType)
        {
            var colParam = System.Linq.Expressions.Expression.Parameter(valueType, "val");
            var ctorInfo = collectionType.GetConstructors().Single();
            return System.Linq.Expressions.Expression.Lambda<Func<TValue, TValue>>(
                System.Linq.Expressions.Expression.New(ctorInfo, colParam),
                colParam
            ).Compile();
        }

        private static IEnumerable<Type> EnumerateGenericInterfaces(Type type)
        {
            if (type != null && type.IsGenericType && type.IsInterface)
                yield return type;

            foreach (var interfaceType in type.GetInterfaces().SelectMany(EnumerateGenericInterfaces))
                yield return interfaceType;
        }

        private static object Validate<TEntity, TValue>(TEntity instance, string propertyAlias, TValue value, bool isNullable)
            where TEntity : IValidatableInternal
        {
            var entityFullTypeName = typeof(TEntity).FullName;
            if (entityFullTypeName != null && PropertyRules.TryGetValue((entityFullTypeName, propertyAlias), out var rule) &&
                rule is Func<TEntity, TValue, object> entityRule)
                return entityRule(instance, value);

            return RuleCache.GetOrAdd((typeof(TValue), isNullable), key => WrapNullabilityRule<TValue>(key.Item2))
                is Func<TValue, object> valueRule
                    ? valueRule(value)
                    : null;
        }

        /// <summary>
        ///     Returns the error that the default value of <typeparamref name="TValue"/> gives for <paramref name="property"/>
        ///     (per its alias nullability), or null when it gives none, so a new entity can start with the errors of its unset values.
        /// </summary>
        internal static object CanValidateProperty<TValue>(PropertyInfo property)
        {
            var alias = property.GetCustomAttribute<AliasAttribute>()
                        ?? property.DeclaringType?.GetProperty($"Serialized{property.Name}")?.GetCustomAttribute<AliasAttribute>();
            if (alias == null)
                return null;

            return RuleCache.GetOrAdd((typeof(TValue), alias.IsNullable), key => WrapNullabilityRule<TValue>(key.Item2))
                is Func<TValue, object> valueRule
                    ? valueRule(default)
                    : null;
        }

        private static TValue WrapListOrDictionary<TValue>(TValue value)
        {
            if (value == null || value is IValidatable || !typeof(TValue).IsGenericType)
                return value;

            var actualValueType = value.GetType();
            return ((Func<TValue, TValue>)CollectionCtorCache.GetOrAdd(actualValueType, CreateCollectionCtorFunc<TValue>))(value);
        }


        private static void RegisterDefaultRules()
        {
            RuleFor((Guid val) => val == Guid.Empty ? "Should not be empty 'GUID' value." : null);
            RuleFor((DateTimeOffset val) => val == DateTimeOffset.MinValue ? "Should not be minimum 'DateTimeOffset' value." : null);
            RuleFor((Enum val) => !Enum.IsDefined(val.GetType(), val) ? $"Unknown enum value '{val}' for '{val.GetType()}'." : null);
            RuleFor((string val) => val == string.Empty ? "Should not be empty string value." : null);
        }

        /// <summary>
        ///     Registers a global validation rule for a specific type of value.
        /// </summary>
        /// <typeparam name="TValue">The type of value to validate.</typeparam>
        /// <param name="validateValue">
        ///     A function that takes the value, containing validation logic.<para />
        ///     The function should return a non-empty string when there is a validation issue or null when there is no issue.
        /// </param>
        public static void RuleFor<TValue>(Func<TValue, string> validateValue)
        {
            ArgCheck.ThrowIfNull(validateValue, nameof(validateValue));
            ArgCheck.ThrowIfAssignable<TValue>(typeof(IValidatable));

            var newRule = new Rule<TValue>(validateValue);
            lock (OrderedValidatorRules)
            {
                OrderedValidatorRules.Add(newRule);
            }

            foreach (var key in RuleCache.Keys.Where(t => newRule.CanValidate(t.Item1)).ToList())
            {
                RuleCache.TryRemove(key, out _);
            }
        }

        /// <summary>
        ///     Registers a static property validation rule for a specific type of value.
        /// </summary>
        /// <typeparam name="TEntity">The type of IValidatable entity that contains the given value.</typeparam>
        /// <typeparam name="TValue">The type of value to validate.</typeparam>
        /// <param name="validateValue">
        ///     A function that takes an entity containing the value and the value itself, containing validation logic.<para />
        ///     The function should return a non-empty string when there is a validation issue or null when there is no issue.
        /// </param>
        public static void RuleFor<TEntity, TValue>(Func<TEntity, TValue, string> validateValue)
            where TEntity : IValidatable
        {
            ArgCheck.ThrowIfNull(validateValue, nameof(validateValue));
            ArgCheck.ThrowIfAssignable<TValue>(typeof(IValidatable));

            foreach (var property in AliasExtensions.GetPropertiesWithAlias(typeof(TEntity))
                .Where(p => typeof(TValue).IsAssignableFrom(p.Value.PropertyType)))
            {
                bool isNullable = ((MemberInfo)property.Value).GetCustomAttribute<AliasAttribute>().IsNullable;
                Func<TEntity, TValue, string> wrappedValidateValue = WrapNullabilityRule(isNullable, validateValue);
                PropertyRules.AddOrUpdate((typeof(TEntity).FullName, property.Key), wrappedValidateValue, (_, existing) => existing);
            }
        }

        /// <summary>
        ///     Registers a static property validation rule for a specific type of value.
        /// </summary>
        /// <typeparam name="TEntity">The type of IValidatable entity that contains the given value.</typeparam>
        /// <typeparam name="TValue">The type of value to validate.</typeparam>
        /// <param name="expression">An expression that point to the alias property for the value we care about validating.</param>
        /// <param name="validateValue">
        ///     A function that takes an entity containing the value and the value itself, containing validation logic.<para />
        ///     The function should return a non-empty string when there is a validation issue or null when there is no issue.
        /// </param>
        public static void RuleFor<TEntity, TValue>(System.Linq.Expressions.Expression<Func<TEntity, TValue>> expression, Func<TEntity, TValue, string> validateValue)
            where TEntity : IValidatable
        {
            ArgCheck.ThrowIfNull(expression, nameof(expression));
            ArgCheck.ThrowIfNull(validateValue, nameof(validateValue));
            ArgCheck.ThrowIfAssignable<TValue>(typeof(IValidatable));

            if (!(expression.Body is System.Linq.Expressions.MemberExpression memberExpression))
                throw new ArgumentException($"Expression '{expression}' is not a member expression.", nameof(expression));

            var member = memberExpression.Member;
            var alias = member.GetCustomAttribute<AliasAttribute>();
            if (alias == null)
                alias = member.DeclaringType?.GetProperty($"Serialized{member.Name}")?.GetCustomAttribute<AliasAttribute>();
            if (alias == null)
                throw new ArgumentException($"'{expression}' does not have '{nameof(AliasAttribute)}'.", nameof(expression));

            Func<TEntity, TValue, string> wrappedValidateValue = WrapNullabilityRule(alias.IsNullable, validateValue);
            PropertyRules.AddOrUpdate((typeof(TEntity).FullName, alias.Value), wrappedValidateValue, (_, __) => wrappedValidateValue);
        }

        /// <summary>
        ///     Registers a complex validation rule, which can additionally be assigned to a particular named group.<para />
        ///     Complex rules only apply to <see cref="ValidatableDictionary{TKey,TValue}"/>s or <see cref="ValidatableList{T}"/>s.
        /// </summary>
        /// <typeparam name="TEntity">The type of the containing entity where the validation rule should apply.</typeparam>
        /// <param name="validateEntity">
        ///     A function that implements validation logic for the given entity type.<para />
        ///     The function should return a list of validation issue strings encountered during validation, or empty or null if no issues are found.
        /// </param>
        /// <param name="groupName">(optional) A group name to assign this validation rule to.</param>
        /// <seealso cref="ComplexRuleFor(Func{Type, bool},Func{object, IEnumerable{string}},string)"/>
        public static void ComplexRuleFor<TEntity>(Func<TEntity, IEnumerable<string>> validateEntity, string groupName = null)
        {
            ArgCheck.ThrowIfNull(validateEntity, nameof(validateEntity));
            ArgCheck.ThrowIfAssignable<TEntity>(typeof(ValidatableDictionary<,>), typeof(ValidatableList<>));

            ComplexRuleFor(typeof(TEntity).IsAssignableFrom, obj => validateEntity((TEntity)obj!), groupName);
        }

        /// <summary>
        ///     Registers a complex validation rule, which can additionally be assigned to a particular named group.<para />
        ///     Complex rules only apply to <see cref="ValidatableDictionary{TKey,TValue}"/>s or <see cref="ValidatableList{T}"/>s.
        /// </summary>
        /// <param name="canValidate">A filter function for deciding whether a given type can be validated using the rule.</param>
        /// <param name="validateEntity">
        ///     A function that implements validation logic for a given entity.<para />
        ///     The function should return a list of validation issue strings encountered during validation, or empty or null if no issues are found.
        /// </param>
        /// <param name="groupName">(optional) A group name to assign this validation rule to.</param>
        /// <seealso cref="ComplexRuleFor{TEntity}"/>
        public static void ComplexRuleFor(Func<Type, bool> canValidate, Func<object, IEnumerable<string>> validateEntity, string groupName = null)
        {
            ArgCheck.ThrowIfNull(canValidate, nameof(canValidate));
            ArgCheck.ThrowIfNull(validateEntity, nameof(validateEntity));

            var applicableName = groupName ?? "__DEFAULT__";
            lock (ComplexRules)
            {
                if (!ComplexRules.TryGetValue(applicableName, out var rules))
                {
                    rules = new List<ComplexRule>();
                    ComplexRules.Add(applicableName, rules);
                }
                rules.Add(new ComplexRule(canValidate, validateEntity));
            }

            foreach (var key in ComplexRuleCache.Keys.Where(
                         t => (t.Item2 == null || t.Item2 == applicableName) && canValidate(t.Item1)).ToList())
            {
                ComplexRuleCache.TryRemove(key, out _);
            }
        }

        internal static void ValidateAllowedTransition<TEnum>(TEnum current, TEnum next, ImmutableDictionary<TEnum, ImmutableHashSet<TEnum>> allowedTransitions, IDictionary<string, object> errorMap, string errorMapKey)
            where TEnum : struct, Enum
        {
            if (!allowedTransitions.TryGetValue(current, out var allowedNext) || !allowedNext.Contains(next))
                errorMap[errorMapKey] = $"Transition not allowed to {next}.";
        }

        internal static void ValidateAllowedTransitionNullable<TEnum>(TEnum? current, TEnum? next, ImmutableDictionary<TEnum, ImmutableHashSet<TEnum>> allowedTransitions, IDictionary<string, object> errorMap, string errorMapKey)
            where TEnum : struct, Enum
        {
            if (!next.HasValue || !current.HasValue)
                return;

            if (!allowedTransitions.TryGetValue(current.Value, out var allowedNext) || !allowedNext.Contains(next.Value))
                errorMap[errorMapKey] = $"Transition not allowed to {next.Value}.";
        }

        private readonly struct ComplexRule
        {
            public ComplexRule(Func<Type, bool> canValidate, Func<object, IEnumerable<string>> validateEntity)
            {
                CanValidate = canValidate;
                ValidateEntity = validateEntity;
            }

            internal Func<Type, bool> CanValidate { get; }

            internal Func<object, IEnumerable<string>> ValidateEntity { get; }
        }

        private static Func<TEntity, TValue, string> WrapNullabilityRule<TEntity, TValue>(bool isNullable, Func<TEntity, TValue, string> propertyRule)
        {
            var valueType = typeof(TValue);
            if (valueType.IsValueType && Nullable.GetUnderlyingType(valueType) == null)
                return propertyRule;

            var context = new NullabilityRule<TEntity, TValue>(propertyRule);
            return isNullable
                ? (Func<TEntity, TValue, string>)context.ValidateNullableValue
                : context.ValidateNonNullableValue;
        }

        private sealed class NullabilityRule<TEntity, TValue>
        {
            private readonly Func<TEntity, TValue, string> registeredRule;

            internal NullabilityRule(Func<TEntity, TValue, string> registeredRule)
            {
                this.registeredRule = registeredRule;
            }

            internal string ValidateNullableValue(TEntity entity, TValue value)
            {
                return Equals(value, null) ? null : registeredRule(entity, value);
            }

            internal string ValidateNonNullableValue(TEntity entity, TValue value)
            {
                return Equals(value, null) ? "Should not be null." : registeredRule(entity, value);
            }
        }

        private sealed class ValueNullabilityRule<TValue>
        {
            private readonly Func<TValue, string> registeredRule;

            internal ValueNullabilityRule(Func<TValue, string> registeredRule)
            {
                this.registeredRule = registeredRule;
            }

            internal string ValidateNullable(TValue value)
            {
                return Equals(value, null) ? null : registeredRule?.Invoke(value);
            }

            internal string ValidateNonNullable(TValue value)
            {
                return Equals(value, null) ? "Should not be null." : registeredRule?.Invoke(value);
            }
        }

        private static class InstanceNullabilityRule<TValue>
        {
            internal static object ValidateNullable(TValue value)
            {
                // Note: It's important this we use the latest/updated ErrorMap for nested objects in case their "IsValid" method was called after assigning the value.
                // e.g.
                // p.NestedObject = new NestedObject();
                // p.NestedObject.IsValid() // <-- Causes NestedObject to compute its ErrorMap.
                return value is IValidatableInternal nestedObject ? nestedObject.ErrorMap : null;
            }

            internal static object ValidateNonNullable(TValue value)
            {
                return value is IValidatableInternal nestedObject ? nestedObject.ErrorMap : "Should not be null.";
            }
        }

        private abstract class Rule
        {
            private readonly Type valueType;

            protected Rule(Type valueType)
            {
                this.valueType = valueType;
            }

            internal bool CanValidate(Type otherType)
            {
                return valueType.IsAssignableFrom(otherType);
            }
        }

        private sealed partial class Rule<TValue> : Rule
        {
            internal Rule(Func<TValue, string> validateValue)
                : base(typeof(TValue))
            {
                ValidateValue = validateValue;
            }

            internal Func<TValue, string> ValidateValue { get; }
        }
    }
}
