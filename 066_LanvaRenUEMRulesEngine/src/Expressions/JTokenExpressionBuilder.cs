/*
 * Binds the generic expression builder to Json.NET tokens. Each property hands the base class the
 * name of an ExpressionExtension method, and ExpressionExtension gives the concrete helper type
 * that holds those methods. The names come from nameof, so renaming a helper method breaks the
 * build here instead of leaving a stale string.
 */
namespace LanvaRen.UEM.RulesEngine.Expressions
{
	using Newtonsoft.Json.Linq;
	using System;

	internal sealed class JTokenExpressionBuilder : ExpressionBuilder<JToken, JArray>
	{
		public JTokenExpressionBuilder(ExpressionExtension<JToken, JArray> extensions)
			: base(extensions)
		{
		}

		#region Expression

		protected override String NullableEquality => nameof(ExpressionExtension<JToken, JArray>.NullableEquality);

		protected override String TypeEquality => nameof(ExpressionExtension<JToken, JArray>.TypeEquality);

		protected override String IntersectsMethod => nameof(ExpressionExtension<JToken, JArray>.Intersects);

		protected override String LikeMethod => nameof(ExpressionExtension<JToken, JArray>.Like);

		protected override String InMethod => nameof(ExpressionExtension<JToken, JArray>.In);

		/// <summary>
		/// "Contains" names three overloads in ExpressionExtension: string array, long array and
		/// the generic node-array form.
		/// </summary>
		protected override String ContainsMethod => nameof(ExpressionExtension<JToken, JArray>.Contains);

		protected override String NullableIn => nameof(ExpressionExtension<JToken, JArray>.NullableIn);

		protected override String NullableContains => nameof(ExpressionExtension<JToken, JArray>.NullableContains);

		protected override String NullableIntersects => nameof(ExpressionExtension<JToken, JArray>.NullableIntersects);

		protected override String ParseGuid => nameof(ExpressionExtension<JToken, JArray>.ParseGuid);

		protected override String ArrayContains => nameof(ExpressionExtension<JToken, JArray>.ArrayContains);

		/// <summary>
		/// The base property name says "any like", but it points to ArrayLike, a substring test.
		/// </summary>
		protected override String ArrayAnyLike => nameof(ExpressionExtension<JToken, JArray>.ArrayLike);

		protected override String ParseVersion => nameof(ExpressionExtension<JToken, JArray>.ParseVersion);

		protected override String ParseUemVersion => nameof(ExpressionExtension<JToken, JArray>.ParseUemVersion);

		protected override String ParseLong => nameof(ExpressionExtension<JToken, JArray>.ParseLong);

		protected override String WhereAny => nameof(ExpressionExtension<JToken, JArray>.WhereAny);

		protected override String WhereAll => nameof(ExpressionExtension<JToken, JArray>.WhereAll);

		#endregion Expression

		/// <summary>
		/// This is the JToken subclass, which supplies the node conversion, array wrapping, null
		/// test and path selection that the shared helpers use.
		/// </summary>
		protected override Type ExpressionExtension => typeof(JTokenExpressionExtension);
	}
}
