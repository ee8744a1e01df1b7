namespace Intel.Ccs.ClientCollector
{
	/// <summary>
	/// Constant definitions.
	/// </summary>
	internal class Constants
	{
		internal class Collector
		{
			internal const string UnmanagedDllName = "collector.dll";

			/// <summary>
			/// Collector DataBuffer default size.
			/// </summary>
			internal const int DefaultBufferSize = 100000;
		}
	}
}
