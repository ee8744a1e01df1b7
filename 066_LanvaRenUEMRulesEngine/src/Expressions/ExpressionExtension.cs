/*
 * Holds the runtime helpers for rule expressions over a tree of nodes (TNode) and node arrays
 * (TArray), with subclasses supplying how to wrap, select, null-test and convert nodes. The parse
 * helpers turn raw values into Version, UemVersion, Guid or long values. The set helpers
 * (contains, intersects, in) and the comparison helpers evaluate one rule operator against literal
 * arrays or values. WhereAll and WhereAny walk a key path through nested nodes and apply a
 * predicate at the leaves. None of the members keep state between calls beyond the shared regex
 * pattern constant.
 */
namespace LanvaRen.UEM.RulesEngine.Expressions
{
	using LanvaRen.UEM.Primitives;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Text;
	using System.Text.RegularExpressions;

	internal abstract class ExpressionExtension<TNode, TArray>
		where TArray : IEnumerable<TNode>
	{
		/// <summary>
		/// Dots between parts are optional and repeatable, and the last group also takes any run of
		/// non-space characters, so numeric trailing text becomes a fourth part while other text is
		/// dropped.
		/// </summary>
		private const string VersionRegex = "^(?<major>0|[1-9]\\d*)(\\.)*(?<minor>0|[1-9]\\d*)*(\\.)*(?<patch>0|[1-9]\\d*)*(\\.)*(?<metadata>0|[1-9]\\d*|\\S*)";

		protected abstract TArray CreateArray(TNode node);

		protected abstract TNode SelectNode(TNode node, string key);

		protected abstract Boolean IsNullTokenType(TNode node);

		protected abstract T ChangeType<T>(TNode node);

		protected abstract long OnParseLong(Object value);

		#region virtual method
		public long ParseLong(Object value) => this.OnParseLong(value);

		public Version ParseVersion(Object value)
		{
			if (value == null)
			{
				return null;
			}

			// The match is capped at 500 ms, so very long input ends in a timeout exception rather
			// than an unbounded scan.
			Match match = Regex.Match(
				input: value.ToString(),
				pattern: ExpressionExtension<TNode, TArray>.VersionRegex,
				RegexOptions.Compiled,
				matchTimeout: TimeSpan.FromMilliseconds(500));

			StringBuilder version = new StringBuilder();
			// Each part is appended only if present (a missing minor after a major becomes 0), e.g.
			// "10.2.beta" matches major 10 and minor 2, gives "10.2", and becomes Version 10.2.
			version.Append(Int32.TryParse(match.Groups[nameof(Version.Major).ToLowerInvariant()]?.Value, out Int32 major) ? $"{major}" : String.Empty);
			version.Append(Int32.TryParse(match.Groups[nameof(Version.Minor).ToLowerInvariant()]?.Value, out Int32 minor) ? $".{minor}" : version.Length > 0 ? ".0" : String.Empty);
			version.Append(Int32.TryParse(match.Groups["patch"]?.Value, out Int32 patch) ? $".{patch}" : String.Empty);
			version.Append(Int32.TryParse(match.Groups["metadata"]?.Value, out Int32 metadata) ? $".{metadata}" : String.Empty);

			return new Version(version.ToString());
		}

		public UemVersion ParseUemVersion(String value) => UemVersion.Parse(value);

		public Guid? ParseGuid(Object value) => value != null ? new Nullable<Guid>(new Guid(value.ToString())) : null;

		#endregion virtual member

		#region array operation

		/// <summary>
		/// Each node is converted with Convert.ToInt64, and the result is true as soon as one
		/// converted value is in parameter2.
		/// </summary>
		public Boolean ArrayContains(IReadOnlyList<long> parameter2, TArray parameter1) => parameter1.Any<TNode>(e => parameter2.Contains(Convert.ToInt64(e)));

		/// <summary>
		/// This is a substring test, not a pattern: true if any element's text contains any of the
		/// given strings under the given comparison.
		/// </summary>
		public Boolean ArrayLike(String[] parameter2, TArray parameter1, StringComparison stringComparison) => parameter1.Any<TNode>(
			e1 => parameter2.Any<String>(
				e2 => e1.ToString().IndexOf(e2, stringComparison) >= 0));

		#endregion array operation

		#region array member operation

		/// <summary>
		/// String.Equals here is ordinal and case-sensitive, unlike In, which ignores case for
		/// strings.
		/// </summary>
		public Boolean Contains(String[] parameter1, String parameter2) => parameter1.Any<String>(e => parameter2.Equals(e));

		public Boolean Contains(long[] parameter1, long parameter2) => parameter1.Any<long>(e => e == parameter2);

		#endregion array member operation

		#region json member operation

		#region TYPE - contain

		/// <summary>
		/// Null tokens are dropped before conversion, and the test is a subset check that ignores
		/// duplicates, e.g. nodes [1,2,3] with literal [1,3] gives true and literal [1,4] gives
		/// false.
		/// </summary>
		public Boolean Contains<T>(
			TArray parameter,
			T[] literal)
		{
			T[] array = parameter.Where(t => !this.IsNullTokenType(t)).Select(p => this.ChangeType<T>(p)).ToArray<T>();

			// An array with no usable values gives false even when the literal array is empty.
			if (!array.Any<T>())
			{
				return false;
			}

			return !literal.Except<T>(array).Any<T>();
		}

		#endregion TYPE - contain

		#region NULLABLE - contain

		public Boolean NullableContains<T>(
			TArray parameter,
			T[] literal)
			where T : struct, IComparable
		{
			// Unlike Contains, nulls are kept as null entries, so they take part in the set
			// difference.
			Nullable<T>[] array = parameter.Select(p => p == null ? default(Nullable<T>) : this.ChangeType<Nullable<T>>(p)).ToArray<Nullable<T>>();

			if (!array.Any<Nullable<T>>())
			{
				return false;
			}

			return !Array.ConvertAll<T, Nullable<T>>(literal, v => new Nullable<T>(v)).Except<Nullable<T>>(array).Any<Nullable<T>>();
		}

		#endregion NULLABLE - contain

		#region NULLABLE - like

		public Boolean Like(String parameter, String literal)
		{
			// Literal regex metacharacters are escaped first, and only then do "_" and "%" become
			// "." and ".*"; in the reverse order the inserted wildcards would be escaped too, e.g.
			// "a_c%" becomes \Aa.c.*\z and matches "abcd" but not "ac".
			String transformed = $@"\A{new Regex("\\.|\\$|\\^|\\{|\\[|\\(|\\||\\)|\\*|\\+|\\?|\\\\", RegexOptions.None, RulesEngineFactory.RegexMatchTimeout).Replace(literal, m => $"\\{m}").Replace('_', '.').Replace("%", ".*")}\z";
			// Singleline lets the wildcards match across newlines, and \A and \z force the whole
			// value to match.
			Regex regex = new Regex(transformed, RegexOptions.Singleline, RulesEngineFactory.RegexMatchTimeout);
			return regex.IsMatch(parameter);
		}

		#endregion NULLABLE - like

		#region TYPE - is

		public Boolean In<T>(T parameter, T[] literal)
		{
			if (parameter == null)
			{
				return false;
			}

			if (parameter is String)
			{
				// String parameters are compared ordinally and case-insensitively, e.g. "ABC" is
				// in ["abc"].
				return literal.Any(element => String.Compare(parameter.ToString(), element.ToString(), StringComparison.OrdinalIgnoreCase) == 0);
			}

			return literal.Any(element => element.Equals(parameter));
		}

		public Boolean NullableIn<T>(Nullable<T> parameter, T[] literal)
			where T : struct, IComparable
		{
			// A boxed nullable with a value boxes as its T value, so T.Equals sees a plain T and
			// matches equal values.
			return parameter == null ? false : literal.Any(element => element.Equals(parameter));
		}

		#endregion TYPE - is

		#region TYPE - intersect

		public Boolean Intersects<T>(TArray parameter, T[] literal)
		{
			T[] array = parameter.Where(t => !this.IsNullTokenType(t)).Select(p => this.ChangeType<T>(p)).ToArray<T>();
			// An empty array or no shared value gives false.
			return array.Any<T>() && array.Intersect<T>(literal).Any<T>();
		}

		#endregion TYPE - intersect

		#region NULLABLE - intersect

		public Boolean NullableIntersects<T>(TArray parameter, T[] literal)
			where T : struct, IComparable
		{
			Nullable<T>[] array = parameter.Select(p => p == null ? default(Nullable<T>) : this.ChangeType<Nullable<T>>(p)).ToArray<Nullable<T>>();

			if (!array.Any<Nullable<T>>())
			{
				return false;
			}

			Nullable<T>[] other = Array.ConvertAll<T, Nullable<T>>(literal, v => new Nullable<T>(v));
			return array.Intersect<Nullable<T>>(other).Any<Nullable<T>>();
		}

		#endregion NULLABLE - intersect

		#region NULLABLE - equality

		public Boolean NullableEquality<T>(ExpressionType expressionType, TNode parameter, T literal)
			where T : struct, IComparable
		{
			// The delegate order must match the operator cases below: Equal, NotEqual, LessThan,
			// LessThanOrEqual, GreaterThan, GreaterThanOrEqual.
			Func<Nullable<T>, Nullable<T>, Boolean>[] delegates =
					new Func<Nullable<T>, Nullable<T>, Boolean>[]
					{
						(v, l) => v.Equals(l),
						(v, l) => !v.Equals(l),
						(v, l) => v.Value.CompareTo(l.Value) < 0,
						(v, l) => v.Value.CompareTo(l.Value) <= 0,
						(v, l) => v.Value.CompareTo(l.Value) > 0,
						(v, l) => v.Value.CompareTo(l.Value) >= 0,
					};

			switch (expressionType)
			{
				case ExpressionType.Equal:
					// The literal is never null, so a null token gives false for Equal and true
					// for NotEqual.
					return delegates[0].Invoke(this.ChangeType<Nullable<T>>(parameter), new Nullable<T>(literal));

				case ExpressionType.NotEqual:
					return delegates[1].Invoke(this.ChangeType<Nullable<T>>(parameter), new Nullable<T>(literal));

				default:
					// An ordering comparison with a null token is false, and any operator not
					// listed also ends in false.
					if (this.IsNullTokenType(parameter))
					{
						return false;
					}

					T variable = this.ChangeType<T>(parameter);

					switch (expressionType)
					{
						case ExpressionType.LessThan:
							return delegates[2](variable, literal);

						case ExpressionType.LessThanOrEqual:
							return delegates[3](variable, literal);

						case ExpressionType.GreaterThan:
							return delegates[4](variable, literal);

						case ExpressionType.GreaterThanOrEqual:
							return delegates[5](variable, literal);
					}
					break;
			}

			return false;
		}

		#endregion NULLABLE - equality

		#region TYPE - equality

		public Boolean TypeEquality<T>(ExpressionType expressionType, T parameter, T literal)
			where T : class, IComparable
		{
			switch (expressionType)
			{
				case ExpressionType.Equal:
					// A null parameter is equal only to a null literal, and ordering comparisons
					// with a null parameter give false.
					return parameter == null ? parameter == literal : parameter.Equals(literal);

				case ExpressionType.NotEqual:
					return parameter == null ? parameter != literal : parameter.Equals(literal) == false;

				default:
					if (parameter == null)
					{
						return false;
					}

					switch (expressionType)
					{
						case ExpressionType.LessThan:
							return parameter.CompareTo(literal) < 0;

						case ExpressionType.LessThanOrEqual:
							return parameter.CompareTo(literal) <= 0;

						case ExpressionType.GreaterThan:
							return parameter.CompareTo(literal) > 0;

						case ExpressionType.GreaterThanOrEqual:
							return parameter.CompareTo(literal) >= 0;
					}
					break;
			}

			return false;
		}

		#endregion TYPE - equality

		#endregion json member operation

		#region json array member operation

		#region any

		public Boolean WhereAll(
			TNode jsonVariables,
			String[] hierarchy,
			Func<TNode, Boolean> lambda)
		{
			// At each level this selects the next key on every item and recurses with the
			// remaining path, and the predicate runs only once the path is used up, e.g. path
			// ["a","b"] on [{a:{b:1}},{a:{b:2}}] with x > 0 gives true.
			Func<TNode, Boolean> boolean =
				jToken =>
				{
					if (hierarchy.Length > 0)
					{
						return this.WhereAll(this.SelectNode(jToken, hierarchy[0]), hierarchy.Skip(1).ToArray(), lambda);
					}

					return lambda.Invoke(jToken);
				};

			// An array node is walked item by item; any other node counts as one item.
			TArray jarray = this.CreateArray(jsonVariables);
			// All over an empty array is true, so an empty level passes.
			Boolean actual = jarray.All(boolean);
			return actual;
		}

		#endregion any

		#region each

		public Boolean WhereAny(
			TNode jsonVariables,
			String[] hierarchy,
			Func<TNode, Boolean> lambda)
		{
			// This mirrors WhereAll with Any at every level, so an empty array gives false and one
			// matching leaf on any branch gives true.
			return this.CreateArray(jsonVariables).Any(obj =>
			{
				if (hierarchy.Length > 0)
				{
					return this.WhereAny(this.SelectNode(obj, hierarchy[0]), hierarchy.Skip(1).ToArray(), lambda);
				}

				return lambda.Invoke(obj);
			});
		}

		#endregion each
		#endregion
	}
}
