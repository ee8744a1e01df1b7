namespace LanvaRen.UEM.RulesEngine.Expressions
{
	using Newtonsoft.Json.Linq;
	using System;

	/// <summary>
	/// Newtonsoft.Json implementation of the helpers for JToken values and JArray collections.
	/// </summary>
	internal sealed class JTokenExpressionExtension : ExpressionExtension<JToken, JArray>
	{
		/// <summary>
		/// Relies on JToken implementing IConvertible; an unconvertible value throws.
		/// </summary>
		protected override T ChangeType<T>(JToken node) => (T)Convert.ChangeType(node, typeof(T));

		/// <summary>
		/// An array is taken as it is; any other token is wrapped as the content of a new array.
		/// </summary>
		protected override JArray CreateArray(JToken node) => node as JArray ?? new JArray(node);

		/// <summary>
		/// Only an explicit JSON null counts; a missing token is a C# null instead.
		/// </summary>
		protected override Boolean IsNullTokenType(JToken node) => node.Type.Equals(JTokenType.Null);

		/// <summary>
		/// The key is a JSONPath expression; no match yields null.
		/// </summary>
		protected override JToken SelectNode(JToken node, String key) => node.SelectToken(key);

		public JTokenExpressionExtension()
		{
		}

		protected override long OnParseLong(object value) => Convert.ToInt64(value);
	}
}
