/*
 * Supplies the database name, license key, folder and encryption keys, with a re-keying flag, its
 * new key and async key-set get and set.
 */
using EvviNo.Sdk.Security.KeyManagement;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Storage.Contract
{
	public interface IDbConfiguration
	{
		string DbName { get; }
		string LicenseKey { get; }
		string FolderLocation { get; }
		byte[] Key { get; }
		bool NeedsReKeying { get; }
		byte[] ReKey { get; }

		string GetDBEncryptionKey();

		Task<IKeySet> GetDbKeySet();

		Task SetDbKeySet(IKeySet keyset);
	}
}
