using System;
using System.Collections.Generic;
using System.Linq;

namespace VELVEREN.Win32.Utilities.Extensions
{
	public static class EnumerableExtension
	{
		public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
		{
			if (source != null)
			{
				foreach (T item in source)
				{
					action(item);
				}
			}

			return source;
		}

		/// <summary>
		/// To return if list null or empty.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="enumerable"></param>
		/// <returns></returns>
		public static bool IsNullOrEmpty<T>(this IEnumerable<T> enumerable)
		{
			return enumerable == null || !enumerable.Any();
		}
	}
}
