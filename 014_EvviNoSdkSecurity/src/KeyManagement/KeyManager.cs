/*
 * Keeps a per-user encrypted key store on disk: named key sets are encrypted under a random master
 * key, and the master key is wrapped once per authentication method under a PBKDF2 key derived
 * from that method's key material. On first use ReadFromFile takes one of two paths. It either
 * unprotects and deserializes the existing file and recovers the master key with a device-derived
 * key, or it creates a new store, generates the master key and IV, and wraps the master key for
 * the device. Every public operation except GenerateKey and DeleteKeyManagementFileAsync first
 * calls ValidateKeyManagementFileAsync, so the load happens once. Changes to the in-memory
 * dictionary are followed by SaveFileAsync, which serializes the store to JSON, protects it with
 * DataProtectionProvider and overwrites the file; one shared symmetric algorithm instance is
 * rekeyed before each encrypt or decrypt under CryptographyLock.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using EvviNo.Sdk.Security.Cryptography;
using EvviNo.Sdk.Security.Helper.Platforms.UWP;
using EvviNo.Sdk.Security.KeyDerivation;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Security.Cryptography;
using System.Threading;
using Windows.Security.Cryptography.DataProtection;

namespace EvviNo.Sdk.Security.KeyManagement
{
	/// <summary>
	/// The store's dictionary holds four kinds of entries. A method name maps to the master key set
	/// encrypted under that method's derived key, and method name plus KnownStringKey maps to
	/// KnownString encrypted under the same key. Method name plus Salt maps to that method's Base64
	/// salt, and any other name maps to a key set encrypted under the master key.
	/// </summary>
	public class KeyManager : IKeyManager2
	{
		/// <summary>
		/// Held by SaveFileAsync and DeleteKeyManagementFileAsync so a write and a delete of the
		/// store file never overlap; an initial and maximum count of 1 makes it a mutex.
		/// </summary>
		private SemaphoreSlim FileSemaphoreSlim { get; } = new SemaphoreSlim(1, 1);

		/// <summary>
		/// Held by ReadFromFile so concurrent first calls load or create the store only once. It is
		/// separate from FileSemaphoreSlim because creating a new store saves the file while this
		/// one is still held, and SemaphoreSlim is not reentrant.
		/// </summary>
		private SemaphoreSlim KeyManagerInitSemaphoreSlim { get; } = new SemaphoreSlim(1, 1);

		/// <summary>
		/// Serializes setting the shared algorithm key and using it.
		/// </summary>
		private object CryptographyLock { get; } = new object();

		/// <summary>
		/// Read without any lock by ValidateKeyManagementFileAsync; volatile so the true written
		/// after loading is seen by other threads. Reset to false when the file is deleted, so the
		/// next call reloads or recreates the store.
		/// </summary>
		private volatile bool keyStoreLoaded;

		/// <summary>
		/// Only stores dependencies and asks the provider for the A256CBC algorithm instance; the
		/// store file is not read or created until the first public call that validates it.
		/// </summary>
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
				Cryptography = CryptographicProvider.GetSymmetricAlgorithm(SymmetricAlgorithms.A256CBC);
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
		/// DPAPI protection descriptor passed to DataProtectionProvider; "LOCAL=user" ties the
		/// protected file to the current Windows user account.
		/// </summary>
		private string DpapiDescriptor { get { return "LOCAL=user"; } }

		private KeyDerivationAlgorithms KeyDerivationAlgorithm { get { return KeyDerivationAlgorithms.Pbkdf2; } }

		private IKeyDerivationProvider KeyProvider { get; set; }

		private KeyStore KeyStore { get; set; }

		private string KeyStoreFileName { get; set; }

		/// <summary>
		/// Fixed plaintext encrypted per method at registration; decrypting it back to the same
		/// text is how ValidKeyAsync tells a correct derived key from a wrong one.
		/// </summary>
		private string KnownString { get { return "164EFA91-7264-4893-A489-38C140F6F12A"; } }

		/// <summary>
		/// Suffix appended to a method name to form the dictionary key of that method's
		/// verification entry.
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

		/// <summary>
		/// Random IV created by InitializeKeyStoreAsync, persisted as Base64 in KeyStore.IV and
		/// restored on load; every encryption in this class passes it.
		/// </summary>
		private IBuffer MasterIv { get; set; }

		/// <summary>
		/// Master key that encrypts named key sets. On disk it exists only wrapped per
		/// authentication method; after an existing file is loaded it stays null until
		/// RetrieveMasterKey or ValidateAuthenticationAsync unwraps it.
		/// </summary>
		private IBuffer MasterKey { get; set; }

		/// <summary>
		/// Suffix appended to a method name to form the dictionary key of that method's Base64
		/// salt.
		/// </summary>
		private string Salt { get { return "Salt"; } }

		/// <summary>
		/// Registers a new method by wrapping the in-memory master key under a key derived from
		/// keyMaterial. None is rejected here because that entry holds the device-bound wrapping
		/// written when a new store is created.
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
		/// Decrypt a Base64 encrypted Json Serialization of a KeySetKeySet.
		/// </summary>
		/// <param name="data">Base64 encoded and encrytped Json serializationn od KeySet.</param>
		/// <returns>IKeySet instance.</returns>
		public async Task<IKeySet> DecryptKeySetAsync(string data)
		{
			await ValidateKeyManagementFileAsync().ConfigureAwait(false);
			ValidString(data, nameof(data));
			try
			{
				// The shared algorithm's Key is set and used inside one lock, so a concurrent call
				// cannot swap in another key between the two steps.
				lock (CryptographyLock)
				{
					Cryptography.Key = MasterKey?.ToArray();
					// Inverse of EncryptKeySetAsync: Base64-decode, decrypt with master key and
					// IV, then read the plaintext as UTF-8 text for KeySetExt.
					var result = new KeySetExt(CryptographicBuffer.ConvertBinaryToString(BinaryStringEncoding.Utf8, Cryptography.Decrypt(CryptographicBuffer.DecodeFromBase64String(data)?.ToArray(), MasterIv?.ToArray())?.AsBuffer()));
					return result;
				}
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
				throw;
			}
		}

		/// <summary>
		/// Removes the method's wrapped master key, verification entry and salt, then saves.
		/// Missing entries are ignored, so it returns true even for a method that was never added.
		/// </summary>
		public async Task<bool> DeleteAuthenticationMethodAsync(AuthenticationMethod method)
		{
			try
			{
				await ValidateKeyManagementFileAsync().ConfigureAwait(false);
				string result;
				KeyStore.Keys.TryRemove(method.ToString(), out result);
				KeyStore.Keys.TryRemove(method.ToString() + KnownStringKey, out result);
				KeyStore.Keys.TryRemove(method.ToString() + Salt, out result);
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
		/// Deletes a KeyStore KeySet if it exists.
		/// </summary>
		/// <param name="name">Name of the KeySet to delete.</param>
		/// <returns>void.</returns>
		public async Task DeleteKeyAsync(string name)
		{
			ValidString(name, nameof(name));
			try
			{
				await ValidateKeyManagementFileAsync().ConfigureAwait(false);
				string result;
				// The file is only rewritten when an entry was actually removed.
				if (KeyStore.Keys.TryRemove(name, out result))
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
		/// Delets the current KeyStore file.
		/// </summary>
		/// <returns>Success or Failure.</returns>
		public async Task<Boolean> DeleteKeyManagementFileAsync()
		{
			// Records whether the semaphore was taken so finally never releases it when an earlier
			// step, such as resolving the folder, threw.
			var acquired = false;
			try
			{
				Logger.LogInformation("Initiated to delete {fileName}", KeyStoreFileName);
				var folder = await GetLocalFolderAsync().ConfigureAwait(false);

				await FileSemaphoreSlim.WaitAsync().ConfigureAwait(false);
				acquired = true;
				var fileName = System.IO.Path.Combine(folder.Path, KeyStoreFileName);
				// If no file exists, the in-memory store is kept and true is still returned.
				if (FileSystemHelper.IsFileExists(fileName))
				{
					FileSystemHelper.DeleteFile(fileName);
					// Clearing both makes the next ValidateKeyManagementFileAsync run
					// ReadFromFile, which then finds no file data and creates a new store with a
					// new master key.
					keyStoreLoaded = false;
					KeyStore = null;
					Logger.LogInformation("{fileName} is successfully deleted", KeyStoreFileName);
				}
				return true;
			}
			catch (Exception ex)
			{
				// Errors here are logged and reported as false rather than thrown.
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
		/// Encrpyts a IKeySet for a KeyStore.
		/// </summary>
		/// <param name="data">IKeySet instance to encrypt.</param>
		/// <returns>Base64 encoded encrypted Json serialization of a KeySet instance.</returns>
		public async Task<string> EncryptKeySetAsync(IKeySet data)
		{
			ValidObject(data, nameof(data));
			try
			{
				await ValidateKeyManagementFileAsync().ConfigureAwait(false);
				var keyset = new KeySetExt(data);
				lock (CryptographyLock)
				{
					Cryptography.Key = MasterKey?.ToArray();
					// Same encryption as StoreKeyAsync, but the Base64 text goes back to the
					// caller instead of into the store.
					var result = CryptographicBuffer.EncodeToBase64String(Cryptography.Encrypt(keyset?.ToByteArray(), MasterIv?.ToArray())?.AsBuffer());
					return result;
				}
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
				throw;
			}
		}

		/// <summary>
		/// keySize is a byte count for CryptographicBuffer.GenerateRandom; this class always asks
		/// for 32 bytes (256 bits) for master key, IV and salts.
		/// </summary>
		public byte[] GenerateKey(uint keySize)
		{
			try
			{
				return CryptographicBuffer.GenerateRandom(keySize)?.ToArray();
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
				throw;
			}
		}

		/// <summary>
		/// Deserializes and Decrypts a KeySet stored in a KeyStore.
		/// </summary>
		/// <param name="name">Name of a KeySet instance.</param>
		public async Task<IKeySet> RetrieveKeySetAsync(string name)
		{
			ValidString(name, nameof(name));
			try
			{
				await ValidateKeyManagementFileAsync().ConfigureAwait(false);
				var result = string.Empty;
				// An unknown name returns null rather than throwing.
				if (KeyStore.Keys.TryGetValue(name, out result))
				{
					lock (CryptographyLock)
					{
						Cryptography.Key = MasterKey?.ToArray();
						// The stored value is handed to KeySetExt as raw decrypted bytes, whereas
						// DecryptKeySetAsync converts the plaintext to UTF-8 text first.
						var clear = Cryptography.Decrypt(CryptographicBuffer.DecodeFromBase64String(result)?.ToArray(),  MasterIv?.ToArray());
						IKeySet key = new KeySetExt(clear);
						return key;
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
		/// Encrypts and stores a KeySet in a datastore.
		/// </summary>
		/// <param name="name">Name of a KeySet instance.</param>
		/// <param name="value">KeySet instance.</param>
		/// <returns>void.</returns>
		public async Task StoreKeyAsync(string name, IKeySet value)
		{
			ValidString(name, nameof(name));
			ValidObject(value, nameof(value));
			try
			{
				await ValidateKeyManagementFileAsync().ConfigureAwait(false);
				var keyset = new KeySetExt(value);
				string encryptedKey;
				// Only the encryption is under the lock; the dictionary update and the file write
				// follow outside it, so the write does not block other cryptographic calls.
				lock (CryptographyLock)
				{
					Cryptography.Key = MasterKey?.ToArray();
					encryptedKey = CryptographicBuffer.EncodeToBase64String(Cryptography.Encrypt(keyset?.ToByteArray(),  MasterIv?.ToArray())?.AsBuffer());
				}
				// AddOrUpdate replaces any existing key set of the same name.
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
		/// Delete then add. Because the delete also removes the method's salt, the add generates a
		/// fresh 32-byte salt. The master key must already be in memory, as it is wrapped again by
		/// the add.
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
		/// Derives a key from userAuth with the method's stored salt, checks it against the
		/// verification entry and, on a match, unwraps the master key into memory. An unregistered
		/// method (no salt), a wrong key or any exception yields false.
		/// </summary>
		public async Task<bool> ValidateAuthenticationAsync(AuthenticationMethod method, byte[] userAuth)
		{
			ValidObject(userAuth, nameof(userAuth));
			Logger.LogInformation("AuthenticationMethod : {method}", method);
			try
			{
				await ValidateKeyManagementFileAsync().ConfigureAwait(false);
				IBuffer salt = await GetMethodSaltAsync(method).ConfigureAwait(false);
				if (salt == null)
				{
					return false;
				}
				var authenticationKey = await DeriveKeyAsync(userAuth.AsBuffer(), salt).ConfigureAwait(false);
				var validKeyResult = await ValidKeyAsync(method, authenticationKey).ConfigureAwait(false);
				if (validKeyResult)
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
		/// Validate the KeyStore is loaded into memory.
		/// </summary>
		/// <returns>Success or Failure.</returns>
		public async Task<bool> ValidateKeyManagementFileAsync()
		{
			try
			{
				var result = false;
				if (!keyStoreLoaded)
				{
					await ReadFromFile().ConfigureAwait(false);
				}
				result = true;

				return result;
			}
			catch (System.Security.Cryptography.CryptographicException ex)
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

		/// <summary>
		/// Wrapping every unprotect failure in CryptographicException is what makes
		/// ValidateKeyManagementFileAsync rethrow it instead of returning false.
		/// </summary>
		private async Task<IBuffer> DecryptData(IBuffer data, DataProtectionProvider dpp)
		{
			try
			{
				return await dpp.UnprotectAsync(data);
			}
			catch (Exception e)
			{
				throw new System.Security.Cryptography.CryptographicException("Decryption failed", e);
			}
		}

		/// <summary>
		/// Skips ValidateKeyManagementFileAsync because InitializeKeyStoreAsync calls this while
		/// ReadFromFile holds the init semaphore and keyStoreLoaded is still false. Validating here
		/// would try to load again and wait on that semaphore forever.
		/// </summary>
		private async Task<bool> AddAuthenticationMethodInternalAsync(AuthenticationMethod method, byte[] keyMaterial)
		{
			ValidObject(keyMaterial, nameof(keyMaterial));
			Logger.LogInformation("AddAuthenticationMethodInternalAsync");
			// Only the wrapped-key entry decides whether the method exists; a leftover salt entry
			// is reused below.
			if (KeyStore.Keys.ContainsKey(method.ToString()))
			{
				var ex = new ArgumentException($"Can only have a single AuthenticationMethod of type {method}", nameof(method));
				Logger.LogCritical(ex, "Exception");
				throw ex;
			}
			try
			{
				var salt = await GetMethodSaltAsync(method).ConfigureAwait(false);
				if (salt == null)
				{
					salt = GenerateKey(32)?.AsBuffer();
					await StoreMethodSaltAsync(method, salt).ConfigureAwait(false);
				}

				var key = await DeriveKeyAsync(keyMaterial?.AsBuffer(), salt).ConfigureAwait(false);
				lock (CryptographyLock)
				{
					// The algorithm is keyed with the method-derived key, not the master key, so
					// both entries written below can be read only with this method's key material.
					Cryptography.Key = key?.ToArray();
					// Master key and IV are packed into one key set and encrypted;
					// DecryptMasterKey later takes only its Key back.
					var keyset = new KeySetExt(MasterKey?.ToArray(), MasterIv?.ToArray());
					var content = CryptographicBuffer.EncodeToBase64String(Cryptography.Encrypt(keyset.ToByteArray(), MasterIv?.ToArray())?.AsBuffer());
					// TryAdd leaves an existing entry under the same dictionary key unchanged.
					KeyStore.Keys.TryAdd(method.ToString(), content);
					var data = CryptographicBuffer.EncodeToBase64String(Cryptography.Encrypt(CryptographicBuffer.ConvertStringToBinary(KnownString, BinaryStringEncoding.Utf8)?.ToArray(),   MasterIv?.ToArray())?.AsBuffer());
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

		/// <summary>
		/// Decrypts the method's wrapped key set with keyMaterial and replaces MasterKey with its
		/// key. A missing entry or a bad decryption throws inside and is logged and returned as
		/// false; MasterIv keeps the value loaded from the file.
		/// </summary>
		private bool DecryptMasterKey(AuthenticationMethod method, IBuffer keyMaterial)
		{
			Logger.LogInformation("DecryptMasterKey");
			if (keyMaterial != null)
			{
				try
				{
					var result = KeyStore.Keys[method.ToString()];
					IBuffer value;
					lock (CryptographyLock)
					{
						Cryptography.Key = keyMaterial?.ToArray();
						value = Cryptography.Decrypt(CryptographicBuffer.DecodeFromBase64String(result)?.ToArray(), MasterIv?.ToArray())?.AsBuffer();
					}
					var keyset = new KeySetExt(CryptographicBuffer.ConvertBinaryToString(BinaryStringEncoding.Utf8, value));
					MasterKey = keyset.Key?.AsBuffer();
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
		/// PBKDF2 with 51991 iterations and a 32-byte output, using the options object the provider
		/// returns. Returns null on any failure, which ValidKeyAsync and DecryptMasterKey treat as
		/// an invalid key.
		/// </summary>
		private async Task<IBuffer> DeriveKeyAsync(IBuffer keyMaterial, IBuffer salt)
		{
			try
			{
				var keyAlgorithm = KeyProvider.GetKeyDerivationAlgorithm(KeyDerivationAlgorithm);
				var keyOptions = KeyProvider.GetKeyDerivationAlgorithmOptions(KeyDerivationAlgorithm) as Pbkdf2KeyDerivationOptions;
				keyOptions.IterationCount = 51991;
				keyOptions.Salt = salt?.ToArray();
				var result = await keyAlgorithm.DeriveKeyAsync(keyMaterial?.ToArray(), 32, keyOptions).ConfigureAwait(false);
				return result?.AsBuffer();
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
				return null;
			}
		}


		/// <summary>
		/// Returns null when the method has no salt entry, which callers take to mean the method
		/// was never registered.
		/// </summary>
		private Task<IBuffer> GetMethodSaltAsync(AuthenticationMethod method)
		{
			try
			{
				return Task.Run(() =>
				{
					var result = string.Empty;
					if (KeyStore.Keys.TryGetValue(method.ToString() + Salt, out result))
					{
						return CryptographicBuffer.DecodeFromBase64String(result);
					}

					return null;
				});
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
				throw;
			}
		}

		/// <summary>
		/// Runs only for a store with no file data, after ReadFromFile has set KeyStore. It creates
		/// master key and IV, records the IV, and wraps the master key as method None under the
		/// device identity, which also writes the file.
		/// </summary>
		private async Task InitializeKeyStoreAsync()
		{
			try
			{
				MasterIv = GenerateKey(32)?.AsBuffer();
				MasterKey = GenerateKey(32)?.AsBuffer();
				KeyStore.IV = Convert.ToBase64String(MasterIv?.ToArray());
				var id = GetEasDeviceInfo();
				await AddAuthenticationMethodInternalAsync(AuthenticationMethod.None, id?.ToArray()).ConfigureAwait(false);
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
			var folder = await GetLocalFolderAsync().ConfigureAwait(false);

			try
			{
				await KeyManagerInitSemaphoreSlim.WaitAsync().ConfigureAwait(false);
				// Re-checked after waiting, so a caller queued behind a finished load skips
				// straight to marking it loaded.
				if (KeyStore == null)
				{
                    //This Code ensures the existance of the key store file if it was not already on the files system and then checks if the file is empty(had no data in it)
					var file = await folder.CreateFileAsync(KeyStoreFileName, CreationCollisionOption.OpenIfExists);

					var buffer = await FileIO.ReadBufferAsync(file);
					// A new or empty file means a fresh store. Otherwise the data must be
					// unprotected and deserialized, and its IV restored, before the master key can
					// be unwrapped.
					if (buffer != null && buffer.Length > 0)
					{
						var dpp = new DataProtectionProvider(DpapiDescriptor);
						var databuffer = await DecryptData(buffer, dpp);
						var data = CryptographicBuffer.ConvertBinaryToString(BinaryStringEncoding.Utf8, databuffer);
						KeyStore = JsonConvert.DeserializeObject<KeyStore>(data);
						MasterIv = CryptographicBuffer.DecodeFromBase64String(KeyStore.IV);
						// If recovery fails, the store is still marked loaded, with MasterKey left
						// null.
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
		/// Derives the None method's key from the device identity and its salt, verifies it against
		/// the known-string entry, then unwraps the master key. Every failure is logged and
		/// swallowed, leaving MasterKey unchanged.
		/// </summary>
		private async Task RetrieveMasterKey()
		{
			try
			{
				Logger.LogInformation("RetrieveMasterKey");
				var clientDeviceId = GetEasDeviceInfo();
				var salt = await GetMethodSaltAsync(AuthenticationMethod.None).ConfigureAwait(false);
				if (salt == null)
				{
					Logger.LogCritical("Salt is null.");
					return;
				}
				var derivedMaterial = await DeriveKeyAsync(clientDeviceId, salt).ConfigureAwait(false);
				var validKeyResult = await ValidKeyAsync(AuthenticationMethod.None, derivedMaterial).ConfigureAwait(false);
				if (validKeyResult)
				{
					DecryptMasterKey(AuthenticationMethod.None, derivedMaterial);
				}
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
			}
		}

		/// <summary>
		/// Serializes the whole store together with the current IV, protects it for the current
		/// user and overwrites the file, retrying a failed write.
		/// </summary>
		private async Task SaveFileAsync()
		{
			try
			{
				await FileSemaphoreSlim.WaitAsync().ConfigureAwait(false);
				Logger.LogInformation("SaveFileAysnc");
				var folder = await GetLocalFolderAsync().ConfigureAwait(false);

				var file = await folder.CreateFileAsync(KeyStoreFileName, CreationCollisionOption.OpenIfExists);
				KeyStore.IV = CryptographicBuffer.EncodeToBase64String(MasterIv);
				var data = JsonConvert.SerializeObject(KeyStore);
				var dpp = new DataProtectionProvider(DpapiDescriptor);
				var databuffer = CryptographicBuffer.ConvertStringToBinary(data, BinaryStringEncoding.Utf8);
				var buffer = await dpp.ProtectAsync(databuffer);
				var saved = false;
				var numberOfTries = 0;
				do
				{
					try
					{
						await FileIO.WriteBufferAsync(file, buffer);
						saved = true;
					}
					catch (Exception ex)
					{
						Logger.LogCritical(ex, "Exception");
						// Post-increment: failures one to six see 0 to 5 and wait 100 ms each; the
						// seventh sees 6 and rethrows. So at most seven write attempts are made.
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

		/// <summary>
		/// Stores the salt Base64-encoded, replacing any existing one. It does not save the file;
		/// the caller's later SaveFileAsync does.
		/// </summary>
		private Task StoreMethodSaltAsync(AuthenticationMethod method, IBuffer salt)
		{
			try
			{
				return Task.Run(() =>
				{
					KeyStore.Keys.AddOrUpdate(method.ToString() + Salt, CryptographicBuffer.EncodeToBase64String(salt), (key, original) => CryptographicBuffer.EncodeToBase64String(salt));
				});
			}
			catch (Exception ex)
			{
				Logger.LogCritical(ex, "Exception");
				throw;
			}
		}

		/// <summary>
		/// Decrypts the method's verification entry with keyMaterial and compares it to
		/// KnownString. A null key gives false; a missing entry or a decryption error is rethrown
		/// through the returned task.
		/// </summary>
		private Task<bool> ValidKeyAsync(AuthenticationMethod method, IBuffer keyMaterial)
		{
			return Task.Run(() =>
			{
				try
				{
					if (keyMaterial != null)
					{
						var result = KeyStore.Keys[method.ToString() + KnownStringKey];
						var data = CryptographicBuffer.DecodeFromBase64String(result);
						string validString;
						lock (CryptographyLock)
						{
							Cryptography.Key = keyMaterial?.ToArray();
							validString = CryptographicBuffer.ConvertBinaryToString(BinaryStringEncoding.Utf8, Cryptography.Decrypt(data?.ToArray(), MasterIv?.ToArray())?.AsBuffer());
						}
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

		/// <summary>
		/// Uses Logger?. because the constructor checks logger before Logger is assigned.
		/// </summary>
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
		/// Resolves FolderPath again on every call rather than caching the StorageFolder.
		/// </summary>
		private async Task<StorageFolder> GetLocalFolderAsync() => await StorageFolder.GetFolderFromPathAsync(FolderPath).AsTask();

		/// <summary>
		/// Key material for method None: the device's EAS identifier GUID as bytes, or the friendly
		/// name as UTF-8 under unit tests. This lets the store open on the same device without user
		/// input.
		/// </summary>
		private IBuffer GetEasDeviceInfo()
		{
			var deviceInfo = new Windows.Security.ExchangeActiveSyncProvisioning.EasClientDeviceInformation();
			if (UnitTestHelper.IsUnitTest)
			{
				return CryptographicBuffer.ConvertStringToBinary(deviceInfo.FriendlyName, BinaryStringEncoding.Utf8);
			}
			return deviceInfo.Id.ToByteArray()?.AsBuffer();
		}
	}
}
