using Intel.Ccs.ClientCollector.Enums;

namespace Intel.Ccs.ClientCollector.Interfaces
{
	/// <summary>
	/// Helper to wrap return codes.
	/// </summary>
	internal interface IReturnCodesHelper
	{
		/// <summary>
		/// Check if the status code is set given the status.
		/// </summary>
		/// <param name="status">Status to be evaluated.</param>
		/// <param name="statusCode">Return code.</param>
		/// <returns>True if set. False otherwise.</returns>
		bool IsCodeSet(int status, CollectorReturnCode statusCode);

		/// <summary>
		/// Get the description of a given return code in a string format.
		/// </summary>
		/// <param name="returnCode">Return code in numeric format.</param>
		/// <returns>String representation of the return code.</returns>
		string GetCodeDescription(int returnCode);

		/// <summary>
		/// Represents whether the returnCode is an error code.
		/// </summary>
		/// <param name="returnCode">Return code to analyze.</param>
		/// <returns>True is it is an error code, false otherwise.</returns>
		bool IsErrorCode(int returnCode);
	}
}
