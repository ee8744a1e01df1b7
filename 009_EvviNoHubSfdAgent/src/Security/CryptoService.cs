namespace EvviNo.Hub.SfdAgent.Security
{
	using System.Security.Cryptography;
	using System.Linq;

	/// <summary>
	/// This class contains methods to hash and verify.
	/// For more information and examples of how to use the .NET System.Security.Cryptography API,
	/// see: https://msdn.microsoft.com/en-us/library/91y5016z.aspx
	/// </summary>
	public static class CryptoService
	{
		/// <summary>
		/// Verifies a hash against another hash.
		/// </summary>
		/// <param name="algorithmName">The name of the algorithm to use for hashing.</param>
		/// <param name="data">The data used to verify.</param>
		/// <param name="hash">The has to verify.</param>
		/// <returns>Return true when it matches or false when it does not.</returns>
		public static bool VerifyHash(string algorithmName, byte[] data, byte[] hash)
		{
			using (var algorithm = CreateHashAlgorithm(algorithmName))
			{
				var hashOfInput = algorithm.ComputeHash(data);
				return hashOfInput.SequenceEqual(hash);
			}
		}

		/// <summary>
		/// Compute the hash of a array of data. 
		/// </summary>
		/// <param name="algorithmName">The name of the algorithm to use for hashing.</param>
		/// <param name="data">The data used to verify.</param>
		/// <returns>Return the computed hash of the data.</returns>
		public static byte[] ComputeHash(string algorithmName, byte[] data)
		{
			using (var alg = CreateHashAlgorithm(algorithmName))
			{
				return alg.ComputeHash(data);
			}
		}

		/// <summary>
		/// Creates a hash algorithm.
		/// </summary>
		/// <param name="hashName">The name of the hash algorithm.</param>
		/// <returns>Returns the hash algorithm.</returns>
		static HashAlgorithm CreateHashAlgorithm(string hashName)
		{
			return HashAlgorithm.Create(hashName);
		}
	}
}
