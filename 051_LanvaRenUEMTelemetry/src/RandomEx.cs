/*
 * Gives each thread its own Random, created on first use and seeded with the managed thread id.
 */
using System;

namespace LanvaRen.UEM.Telemetry
{
	internal static class RandomEx
	{
		[ThreadStatic]
		private static Random perThreadRandom;

		internal static Random Shared
		{
			get
			{
				return perThreadRandom ?? (perThreadRandom = new Random(Environment.CurrentManagedThreadId));
			}
		}
	}
}
