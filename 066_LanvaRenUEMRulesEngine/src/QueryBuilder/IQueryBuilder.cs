/*
 * Defines a fluent contract for composing a query: every By, Negate and Scoped call returns an
 * IQueryBuilder, so calls chain, and Build returns the query as a string. Each of these calls
 * takes an optional connector that defaults to LogicOperator.NONE.
 */
namespace LanvaRen.UEM.RulesEngine.QueryBuilder
{
    using System;
    using System.Collections.Generic;
    using LanvaRen.UEM.RulesEngine.Enums;

    public interface IQueryBuilder
    {
        string Build();

        IQueryBuilder By(string fullyQualifiedPropertyName, Operator @operator, LogicOperator connector = LogicOperator.NONE);

        /// <summary>
        /// Each child tuple carries its own attribute name, operator, value and connector, so one
        /// parent condition can hold several child conditions.
        /// </summary>
        IQueryBuilder By(string fullyQualifiedParentAttributeName, Operator @operator, List<(string childAttributeName, Operator childOperator, object value, LogicOperator connector)> childParameters, LogicOperator connector = LogicOperator.NONE);

        IQueryBuilder By(string fullyQualifiedPropertyName, Operator @operator, object value, LogicOperator connector = LogicOperator.NONE);

        IQueryBuilder By(string schemaUri, string propertyName, Operator @operator, LogicOperator connector = LogicOperator.NONE);

        IQueryBuilder By(string schemaUri, string arrayObjectPropertyName, Operator @operator, List<(string childAttributeName, Operator childOperator, object value, LogicOperator connector)> childParameters, LogicOperator connector = LogicOperator.NONE);

        IQueryBuilder By(string schemaUri, string propertyName, Operator @operator, object value, LogicOperator connector = LogicOperator.NONE);

        /// <summary>
        /// A DateTimeOffset argument binds to this overload rather than to the object overload,
        /// because it is the more specific match.
        /// </summary>
        IQueryBuilder By(string schemaUri, string propertyName, Operator @operator, DateTimeOffset dtoValue, LogicOperator connector = LogicOperator.NONE);

        /// <summary>
        /// The callback receives a builder and returns the builder it filled.
        /// </summary>
        IQueryBuilder Negate(Func<IQueryBuilder, IQueryBuilder> query, LogicOperator connector = LogicOperator.NONE);

        IQueryBuilder Scoped(Func<IQueryBuilder, IQueryBuilder> query, LogicOperator connector = LogicOperator.NONE);
    }
}
