using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using EvviNo.Sdk.Security.Cryptography;
using EvviNo.Sdk.Security.Helper.Platforms.UWP;
using EvviNo.Sdk.Security.KeyDerivation;
using System.Threading;

namespace EvviNo.Sdk.Security.KeyManagement
{
	/// <summary>
	/// The netstandard2.0 build of KeyManager (the Windows Runtime one is
	/// src/KeyManagement/KeyManager.cs), with the same store layout and rules: a per-user key store
	/// file protected with DPAPI (ProtectedData, current user). A random master key and IV encrypt
	/// every stored key set. Each authentication method has a salt, a copy of the master key set
	/// encrypted under a PBKDF2 key derived from that method's secret, and a known string encrypted
	/// under the same key, used to check the secret. The None method is keyed by device information
	/// and unlocks the master key on load.
	/// </summary>
	public class KeyManager : IKeyManager2
	{
		/// <summary>
		/// Serializes writes and deletes of the store file so concurrent saves do not interleave on
		/// the same file.
		/// </summary>
		private SemaphoreSlim FileSemaphoreSlim { get; } = new SemaphoreSlim(1, 1);

		/// <summary>
		/// Guards the first load so only one caller reads or creates the store.
		/// </summary>
		private SemaphoreSlim KeyManagerInitSemaphoreSlim { get; } = new SemaphoreSlim(1, 1);

		/// <summary>
		/// Serializes setting the shared algorithm key and using it.
		/// </summary>
		private object CryptographyLock { get; } = new object();

		private volatile bool keyStoreLoaded;

		public KeyManager(
		ILogger logger,
		ICryptographicProvider cryptoProvider,
		IKeyDerivationProvider keyProvider,
		IFileSystemHelper fileSystemHelper,
		string path,
		string fileName = "KLWEFES")
		{
			ValidObject(logger, nameof(logger));
			Logger = logger;
			ValidObject(fileSystemHelper, nameof(fileSystemHelper));
			FileSystemHelper = fileSystemHelper;
			ValidString(path, nameof(path));
			FolderPath = path;
			ValidObject(cryptoProvider, nameof(cryptoProvider));
			ValidObject(keyProvider, nameof(keyProvider));
			try
			{
				CryptographicProvider = cryptoProvider;
				KeyProvider = keyProvider;
				// The Windows Runtime build names A256CBC, which its provider opens as AES-CBC with
				// PKCS #7 padding.
				Cryptography = CryptographicProvider.GetSymmetricAlgorithm(SymmetricAlgorithms.AesCbcPkcs7);
				KeyStoreFileName = fileName;
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
				throw;
			}
		}

		private ICryptographicProvider CryptographicProvider { get; set; }

		private ISymmetricAlgorithm Cryptography { get; set; }

		/// <summary>
		/// The Windows Runtime build names plain PBKDF2; SHA-256 is the hash taken here.
		/// </summary>
		private KeyDerivationAlgorithms KeyDerivationAlgorithm { get { return KeyDerivationAlgorithms.Pbkdf2Sha256; } }

		private IKeyDerivationProvider KeyProvider { get; set; }

		private KeyStore KeyStore { get; set; }

		private string KeyStoreFileName { get; set; }

		/// <summary>
		/// Encrypted under each method's derived key and decrypted again to tell whether a supplied
		/// secret is correct. Changing this value makes every existing method fail validation.
		/// </summary>
		private string KnownString { get { return "164EFA91-7264-4893-A489-38C140F6F12A"; } }

		/// <summary>
		/// Suffix appended to the method name to form the key of that method's known-string entry.
		/// Changing it orphans existing entries.
		/// </summary>
		private string KnownStringKey { get { return "8B043EEB-04D0-4E04-B439-6DD672BAD653"; } }

		private ILogger Logger { get; set; }

		/// <summary>
		/// Gets the FileSystemHelper instance.
		/// </summary>
		public IFileSystemHelper FileSystemHelper { get; }

		/// <summary>
		/// Gets the current KeyManagement storage Folder Path.
		/// </summary>
		public string FolderPath { get; }

		private byte[] MasterIv { get; set; }

		private byte[] MasterKey { get; set; }

		/// <summary>
		/// Suffix for each method's salt entry, for example "PasswordSalt".
		/// </summary>
		private string Salt { get { return "Salt"; } }

		/// <summary>
		/// AuthenticationMethod.None is reserved for the device-bound entry created when the store
		/// is initialized, so callers cannot add it.
		/// </summary>
		public async Task<bool> AddAuthenticationMethodAsync(AuthenticationMethod method, byte[] keyMaterial)
		{
			await ValidateKeyManagementFileAsync().ConfigureAwait(false);
			if (method == AuthenticationMethod.None)
			{
				var ex = new ArgumentException($"{method} is an invalid type for {nameof(method)}");
				Logger.LogCritical(ex, "Exception");
				throw ex;
			}

			return await AddAuthenticationMethodInternalAsync(method, keyMaterial).ConfigureAwait(false);
		}

		/// <summary>
		/// Decrypt a Base64 encrypted Json Serialization of a KeySet.
		/// </summary>
		public async Task<IKeySet> DecryptKeySetAsync(string data)
		{
			await ValidateKeyManagementFileAsync().ConfigureAwait(false);
			ValidString(data, nameof(data));
			try
			{
				lock (CryptographyLock)
				{
					Cryptography.Key = MasterKey;
					return new KeySetExt(Encoding.UTF8.GetString(Cryptography.Decrypt(Convert.FromBase64String(data), MasterIv)));
				}
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
				throw;
			}
		}

		/// <summary>
		/// Removes the wrapped master key, the known-string check and the salt for the method.
		/// Missing entries are ignored, so deleting an absent method still saves and returns true.
		/// </summary>
		public async Task<bool> DeleteAuthenticationMethodAsync(AuthenticationMethod method)
		{
			try
			{
				await ValidateKeyManagementFileAsync().ConfigureAwait(false);
				KeyStore.Keys.TryRemove(method.ToString(), out _);
				KeyStore.Keys.TryRemove(method.ToString() + KnownStringKey, out _);
				KeyStore.Keys.TryRemove(method.ToString() + Salt, out _);
				await SaveFileAsync().ConfigureAwait(false);
				return true;
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
				throw;
			}
		}

		/// <summary>
		/// Deletes a KeyStore KeySet if it exists; the file is rewritten only when an entry was
		/// removed.
		/// </summary>
		public async Task DeleteKeyAsync(string name)
		{
			ValidString(name, nameof(name));
			try
			{
				await ValidateKeyManagementFileAsync().ConfigureAwait(false);
				if (KeyStore.Keys.TryRemove(name, out _))
				{
					await SaveFileAsync().ConfigureAwait(false);
				}
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
				throw;
			}
		}

		/// <summary>
		/// Deletes the current KeyStore file.
		/// </summary>
		public async Task<bool> DeleteKeyManagementFileAsync()
		{
			var acquired = false;
			try
			{
				Logger.LogInformation("Initiated to delete {fileName}", KeyStoreFileName);
				var folder = GetLocalFolder();

				await FileSemaphoreSlim.WaitAsync().ConfigureAwait(false);
				acquired = true;
				var fileName = Path.Combine(folder, KeyStoreFileName);
				if (FileSystemHelper.IsFileExists(fileName))
				{
					FileSystemHelper.DeleteFile(fileName);
					keyStoreLoaded = false;
					KeyStore = null;
					Logger.LogInformation("{fileName} is successfully deleted", KeyStoreFileName);
				}
				return true;
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
			}
			finally
			{
				if (acquired)
				{
					FileSemaphoreSlim.Release();
				}
			}

			return false;
		}

		/// <summary>
		/// Encrypts a IKeySet for a KeyStore, as Base64 text.
		/// </summary>
		public async Task<string> EncryptKeySetAsync(IKeySet data)
		{
			ValidObject(data, nameof(data));
			try
			{
				await ValidateKeyManagementFileAsync().ConfigureAwait(false);
				lock (CryptographyLock)
				{
					Cryptography.Key = MasterKey;
					return Convert.ToBase64String(Cryptography.Encrypt(new KeySetExt(data).ToByteArray(), MasterIv));
				}
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
				throw;
			}
		}

		/// <summary>
		/// keySize is in bytes, so GenerateKey(32) yields 256 bits.
		/// </summary>
		public byte[] GenerateKey(uint keySize)
		{
			try
			{
				var key = new byte[keySize];
				using (var random = RandomNumberGenerator.Create())
				{
					random.GetBytes(key);
				}
				return key;
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
				throw;
			}
		}

		/// <summary>
		/// Decrypts a KeySet stored in the KeyStore; returns null when no key set has this name.
		/// </summary>
		public async Task<IKeySet> RetrieveKeySetAsync(string name)
		{
			ValidString(name, nameof(name));
			try
			{
				await ValidateKeyManagementFileAsync().ConfigureAwait(false);
				if (KeyStore.Keys.TryGetValue(name, out var result))
				{
					lock (CryptographyLock)
					{
						Cryptography.Key = MasterKey;
						return new KeySetExt(Cryptography.Decrypt(Convert.FromBase64String(result), MasterIv));
					}
				}
				return null;
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
				throw;
			}
		}

		/// <summary>
		/// Encrypts and stores a KeySet, overwriting any key set with the same name.
		/// </summary>
		public async Task StoreKeyAsync(string name, IKeySet value)
		{
			ValidString(name, nameof(name));
			ValidObject(value, nameof(value));
			try
			{
				await ValidateKeyManagementFileAsync().ConfigureAwait(false);
				string encryptedKey;
				lock (CryptographyLock)
				{
					Cryptography.Key = MasterKey;
					encryptedKey = Convert.ToBase64String(Cryptography.Encrypt(new KeySetExt(value).ToByteArray(), MasterIv));
				}
				KeyStore.Keys.AddOrUpdate(name, encryptedKey, (key, original) => encryptedKey);
				await SaveFileAsync().ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
				throw;
			}
		}

		/// <summary>
		/// Runs delete then add. If the add fails, the method stays removed.
		/// </summary>
		public async Task<bool> UpdateAuthenticationMethodAsync(AuthenticationMethod method, byte[] newKeyMaterial)
		{
			ValidObject(newKeyMaterial, nameof(newKeyMaterial));
			if (method == AuthenticationMethod.None)
			{
				var ex = new ArgumentException($"{method} is an invalid type for {nameof(method)}");
				Logger.LogCritical(ex, "Exception");
				throw ex;
			}
			try
			{
				await ValidateKeyManagementFileAsync().ConfigureAwait(false);
				var result = await DeleteAuthenticationMethodAsync(method).ConfigureAwait(false);
				if (result)
				{
					return await AddAuthenticationMethodAsync(method, newKeyMaterial).ConfigureAwait(false);
				}
				return false;
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
				throw;
			}
		}

		/// <summary>
		/// Returns false instead of throwing for an unknown method, a wrong secret or any failure.
		/// On success the master key is replaced with the copy unwrapped by this method.
		/// </summary>
		public async Task<bool> ValidateAuthenticationAsync(AuthenticationMethod method, byte[] userAuth)
		{
			ValidObject(userAuth, nameof(userAuth));
			Logger.LogInformation("AuthenticationMethod : {method}", method);
			try
			{
				await ValidateKeyManagementFileAsync().ConfigureAwait(false);
				var salt = GetMethodSalt(method);
				if (salt == null)
				{
					return false;
				}
				var authenticationKey = await DeriveKeyAsync(userAuth, salt).ConfigureAwait(false);
				if (await ValidKeyAsync(method, authenticationKey).ConfigureAwait(false))
				{
					return DecryptMasterKey(method, authenticationKey);
				}
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
			}
			return false;
		}

		/// <summary>
		/// Loads the KeyStore into memory once per instance; a store that cannot be unprotected
		/// throws CryptographicException, any other failure gives false.
		/// </summary>
		public async Task<bool> ValidateKeyManagementFileAsync()
		{
			try
			{
				if (!keyStoreLoaded)
				{
					await ReadFromFile().ConfigureAwait(false);
				}

				return true;
			}
			catch (CryptographicException ex)
			{
				Logger.LogCritical(ex, "Exception");
				throw;
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
			}
			return false;
		}

		private async Task<bool> AddAuthenticationMethodInternalAsync(AuthenticationMethod method, byte[] keyMaterial)
		{
			ValidObject(keyMaterial, nameof(keyMaterial));
			Logger.LogInformation("AddAuthenticationMethodInternalAsync");
			// Each method may be registered at most once, keyed by its enum name.
			if (KeyStore.Keys.ContainsKey(method.ToString()))
			{
				var ex = new ArgumentException($"Can only have a single AuthenticationMethod of type {method}", nameof(method));
				Logger.LogCritical(ex, "Exception");
				throw ex;
			}
			try
			{
				// A salt left by an earlier registration is reused; otherwise a 32-byte random
				// salt is created.
				var salt = GetMethodSalt(method);
				if (salt == null)
				{
					salt = GenerateKey(32);
					StoreMethodSalt(method, salt);
				}

				var key = await DeriveKeyAsync(keyMaterial, salt).ConfigureAwait(false);
				lock (CryptographyLock)
				{
					Cryptography.Key = key;
					// Wraps the master key and IV as a key set encrypted with the method's derived
					// key, so any registered method can recover the master key.
					var keyset = new KeySetExt(MasterKey, MasterIv);
					KeyStore.Keys.TryAdd(method.ToString(), Convert.ToBase64String(Cryptography.Encrypt(keyset.ToByteArray(), MasterIv)));
					// The known string is encrypted under the same derived key to allow validation
					// without unwrapping the master key.
					var data = Convert.ToBase64String(Cryptography.Encrypt(Encoding.UTF8.GetBytes(KnownString), MasterIv));
					KeyStore.Keys.TryAdd(method.ToString() + KnownStringKey, data);
				}
				await SaveFileAsync().ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
				throw;
			}
			return true;
		}

		private bool DecryptMasterKey(AuthenticationMethod method, byte[] keyMaterial)
		{
			Logger.LogInformation("DecryptMasterKey");
			if (keyMaterial != null)
			{
				try
				{
					var result = KeyStore.Keys[method.ToString()];
					byte[] value;
					lock (CryptographyLock)
					{
						Cryptography.Key = keyMaterial;
						value = Cryptography.Decrypt(Convert.FromBase64String(result), MasterIv);
					}
					MasterKey = new KeySetExt(Encoding.UTF8.GetString(value)).Key;
					return true;
				}
				catch (Exception ex)
				{
					Logger.LogCritical(ex, "Exception");
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns null on failure; ValidKeyAsync and DecryptMasterKey then treat the method as
		/// invalid.
		/// </summary>
		private async Task<byte[]> DeriveKeyAsync(byte[] keyMaterial, byte[] salt)
		{
			try
			{
				var keyAlgorithm = KeyProvider.GetKeyDerivationAlgorithm(KeyDerivationAlgorithm);
				var keyOptions = KeyProvider.GetKeyDerivationAlgorithmOptions(KeyDerivationAlgorithm) as Pbkdf2KeyDerivationOptions;
				// The iteration count and the 32-byte output length are part of the stored format.
				keyOptions.IterationCount = 51991;
				keyOptions.Salt = salt;
				return await keyAlgorithm.DeriveKeyAsync(keyMaterial, 32, keyOptions).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
				return null;
			}
		}

		private byte[] GetMethodSalt(AuthenticationMethod method)
		{
			return KeyStore.Keys.TryGetValue(method.ToString() + Salt, out var result) ? Convert.FromBase64String(result) : null;
		}

		private async Task InitializeKeyStoreAsync()
		{
			try
			{
				// The IV must be set before the None method is added, because that registration
				// encrypts with MasterIv.
				MasterIv = GenerateKey(32);
				MasterKey = GenerateKey(32);
				KeyStore.IV = Convert.ToBase64String(MasterIv);
				await AddAuthenticationMethodInternalAsync(AuthenticationMethod.None, GetEasDeviceInfo()).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
				throw;
			}
		}

		private async Task ReadFromFile()
		{
			Logger.LogInformation("ReadFromFile");
			var folder = GetLocalFolder();

			try
			{
				await KeyManagerInitSemaphoreSlim.WaitAsync().ConfigureAwait(false);
				if (KeyStore == null)
				{
					// Opening creates the key store file if it is not there yet; an empty or new file
					// means a fresh store, with a new master key, IV and None method.
					byte[] buffer;
					using (var file = File.Open(Path.Combine(folder, KeyStoreFileName), FileMode.OpenOrCreate, FileAccess.Read))
					using (var content = new MemoryStream())
					{
						file.CopyTo(content);
						buffer = content.ToArray();
					}

					if (buffer.Length > 0)
					{
						var data = Encoding.UTF8.GetString(DecryptData(buffer));
						KeyStore = JsonConvert.DeserializeObject<KeyStore>(data);
						// The IV must be restored before any decryption, since every entry was
						// encrypted with it.
						MasterIv = Convert.FromBase64String(KeyStore.IV);
						await RetrieveMasterKey().ConfigureAwait(false);
					}
					else
					{
						KeyStore = new KeyStore();
						await InitializeKeyStoreAsync().ConfigureAwait(false);
					}
				}
				keyStoreLoaded = true;
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
				throw;
			}
			finally
			{
				KeyManagerInitSemaphoreSlim.Release();
			}
		}

		/// <summary>
		/// Wraps any unprotect failure so it is caught by the CryptographicException handler in
		/// ValidateKeyManagementFileAsync.
		/// </summary>
		private byte[] DecryptData(byte[] data)
		{
			try
			{
				return ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser);
			}
			catch (Exception e)
			{
				throw new CryptographicException("Decryption failed", e);
			}
		}

		private async Task RetrieveMasterKey()
		{
			try
			{
				Logger.LogInformation("RetrieveMasterKey");
				var salt = GetMethodSalt(AuthenticationMethod.None);
				if (salt == null)
				{
					Logger.LogCritical("Salt is null.");
					// Leaves MasterKey null. Later encryption then fails for want of a key.
					return;
				}
				var derivedMaterial = await DeriveKeyAsync(GetEasDeviceInfo(), salt).ConfigureAwait(false);
				if (await ValidKeyAsync(AuthenticationMethod.None, derivedMaterial).ConfigureAwait(false))
				{
					DecryptMasterKey(AuthenticationMethod.None, derivedMaterial);
				}
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
			}
		}

		private async Task SaveFileAsync()
		{
			try
			{
				await FileSemaphoreSlim.WaitAsync().ConfigureAwait(false);
				Logger.LogInformation("SaveFileAysnc");
				var file = Path.Combine(GetLocalFolder(), KeyStoreFileName);
				// Serializes the IV along with the entries so the next load can restore it.
				KeyStore.IV = Convert.ToBase64String(MasterIv);
				var data = JsonConvert.SerializeObject(KeyStore);
				var buffer = ProtectedData.Protect(Encoding.UTF8.GetBytes(data), null, DataProtectionScope.CurrentUser);
				var saved = false;
				var numberOfTries = 0;
				do
				{
					try
					{
						File.WriteAllBytes(file, buffer);
						saved = true;
					}
					catch (Exception ex)
					{
						Logger.LogCritical(ex, "Exception");
						// Post-increment allows eight write attempts, 100 ms apart, before the
						// last exception is rethrown.
						if (numberOfTries++ > 5)
						{
							throw;
						}
						await Task.Delay(100).ConfigureAwait(false);
					}
				} while (saved == false);
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
				throw;
			}
			finally
			{
				FileSemaphoreSlim.Release();
			}
		}

		private void StoreMethodSalt(AuthenticationMethod method, byte[] salt)
		{
			var value = Convert.ToBase64String(salt);
			KeyStore.Keys.AddOrUpdate(method.ToString() + Salt, value, (key, original) => value);
		}

		private Task<bool> ValidKeyAsync(AuthenticationMethod method, byte[] keyMaterial)
		{
			return Task.Run(() =>
			{
				try
				{
					if (keyMaterial != null)
					{
						var result = KeyStore.Keys[method.ToString() + KnownStringKey];
						string validString;
						lock (CryptographyLock)
						{
							Cryptography.Key = keyMaterial;
							validString = Encoding.UTF8.GetString(Cryptography.Decrypt(Convert.FromBase64String(result), MasterIv));
						}
						// A wrong key usually fails with a padding exception, which is rethrown
						// here. A match on this string confirms the key.
						if (KnownString.Equals(validString))
						{
							Logger.LogInformation("Authentication Method : {method} was Valid.", method);
							return true;
						}
					}
					Logger.LogInformation("Authentication Method : {method} was NOT Valid.", method);
					return false;
				}
				catch (Exception ex)
				{
					Logger.LogCritical(ex, "Exception");
					throw;
				}
			});
		}

		private void ValidObject(object obj, string parameter)
		{
			if (obj == null)
			{
				var ex = new ArgumentNullException(parameter + " can not be null.", parameter);
				Logger?.LogCritical(ex, "Exception");
				throw ex;
			}
		}

		private void ValidString(string name, string parameter)
		{
			if (string.IsNullOrEmpty(name))
			{
				var ex = new ArgumentException(parameter + " can not be null or zero length.", parameter);
				Logger.LogCritical(ex, "Exception");
				throw ex;
			}
		}

		/// <summary>
		/// The folder must exist, as the Windows Runtime's StorageFolder lookup requires.
		/// </summary>
		private string GetLocalFolder() => Directory.Exists(FolderPath) ? FolderPath : throw new DirectoryNotFoundException(FolderPath);

		/// <summary>
		/// The device information that keys the None method: the Windows Runtime build takes the
		/// Exchange ActiveSync client id, which stands for this machine and user; here a 16-byte
		/// digest of the machine and user names stands for it. Unit tests use the machine name.
		/// </summary>
		private byte[] GetEasDeviceInfo()
		{
			if (UnitTestHelper.IsUnitTest)
			{
				return Encoding.UTF8.GetBytes(Environment.MachineName);
			}

			using (var md5 = MD5.Create())
			{
				return md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "\\" + Environment.UserDomainName + "\\" + Environment.UserName));
			}
		}
	}
}
