using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Storage;
using EvviNo.Sdk.Security.Cryptography;
using EvviNo.Sdk.Security.Helper.Platforms.UWP;
using EvviNo.Sdk.Security.KeyDerivation;
using EvviNo.Sdk.Security.KeyManagement;
using EvviNo.Sdk.Security.Storage;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Agent.Tests.Security
{
    public class KeyManagementTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "keys-" + Guid.NewGuid().ToString("N"));

        public KeyManagementTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        // Built as the Hub app's DbConfigurationModule builds it.
        private KeyManager NewKeyManager() =>
            new KeyManager(NullLogger.Instance, new CryptographicProvider(NullLogger.Instance), new KeyDerivationProvider(NullLogger.Instance), new FileSystemHelper(), folder, "KSAFJLEF");

        [Fact]
        public async Task TokenVault_KeepsTokensEncryptedAndReadsThemBackAfterRestart()
        {
            var storage = new MemoryStorage();
            var vault = new SecureTokenVault(NullLogger.Instance, storage, NewKeyManager(), new CryptographicProvider(NullLogger.Instance));

            Assert.True(await vault.InsertAsync("token", "secret value"));
            Assert.DoesNotContain("secret", storage.Values["token"]);

            var restarted = new SecureTokenVault(NullLogger.Instance, storage, NewKeyManager(), new CryptographicProvider(NullLogger.Instance));
            Assert.Equal("secret value", await restarted.GetAsync("token"));

            Assert.True(await restarted.RemoveAsync("token"));
            Assert.Equal(string.Empty, await restarted.GetAsync("token"));
        }

        [Fact]
        public async Task AuthenticationMethod_OnlyItsOwnSecretValidates()
        {
            var keyManager = NewKeyManager();
            Assert.True(await keyManager.AddAuthenticationMethodAsync(AuthenticationMethod.Password, Encoding.UTF8.GetBytes("right")));

            Assert.True(await keyManager.ValidateAuthenticationAsync(AuthenticationMethod.Password, Encoding.UTF8.GetBytes("right")));
            Assert.False(await keyManager.ValidateAuthenticationAsync(AuthenticationMethod.Password, Encoding.UTF8.GetBytes("wrong")));
            Assert.False(await keyManager.ValidateAuthenticationAsync(AuthenticationMethod.Passcode, Encoding.UTF8.GetBytes("right")));
            await Assert.ThrowsAsync<ArgumentException>(() => keyManager.AddAuthenticationMethodAsync(AuthenticationMethod.None, new byte[] { 1 }));
            await Assert.ThrowsAsync<ArgumentException>(() => keyManager.AddAuthenticationMethodAsync(AuthenticationMethod.Password, new byte[] { 1 }));
        }

        [Fact]
        public async Task KeyStoreFile_NotProtectedForThisUser_ThrowsCryptographicException()
        {
            File.WriteAllBytes(Path.Combine(folder, "KSAFJLEF"), new byte[] { 1, 2, 3, 4 });

            await Assert.ThrowsAsync<CryptographicException>(() => NewKeyManager().ValidateKeyManagementFileAsync());
        }

        [Fact]
        public async Task KeySet_EncryptsToTextAndBack_AndMissingNameGivesNull()
        {
            var keyManager = NewKeyManager();
            var keySet = new KeySet(keyManager.GenerateKey(32), keyManager.GenerateKey(16));

            var decrypted = await keyManager.DecryptKeySetAsync(await keyManager.EncryptKeySetAsync(keySet));

            Assert.Equal(keySet.Key, decrypted.Key);
            Assert.Equal(keySet.IV, decrypted.IV);
            Assert.Null(await keyManager.RetrieveKeySetAsync("missing"));
        }

        [Fact]
        public async Task UpdatingTheDeviceMethod_IsRefused_AndTheStoreStillOpensAfterRestart()
        {
            var keyManager = NewKeyManager();
            var keySet = new KeySet(keyManager.GenerateKey(32), keyManager.GenerateKey(16));
            await keyManager.StoreKeyAsync("kept", keySet);

            await Assert.ThrowsAsync<ArgumentException>(() => keyManager.UpdateAuthenticationMethodAsync(AuthenticationMethod.None, new byte[] { 1 }));

            Assert.Equal(keySet.Key, (await NewKeyManager().RetrieveKeySetAsync("kept")).Key);
        }

        [Fact]
        public async Task DeletedKeyStoreFile_KeepsItsKeysOutOfTheNextSave()
        {
            var keyManager = NewKeyManager();
            await keyManager.StoreKeyAsync("old", new KeySet(keyManager.GenerateKey(32), keyManager.GenerateKey(16)));

            Assert.True(await keyManager.DeleteKeyManagementFileAsync());
            await keyManager.StoreKeyAsync("new", new KeySet(keyManager.GenerateKey(32), keyManager.GenerateKey(16)));

            Assert.Null(await NewKeyManager().RetrieveKeySetAsync("old"));
        }

        private class MemoryStorage : IIsolatedStorage
        {
            public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();

            public string Get(string key) => Values.TryGetValue(key, out var value) ? value : string.Empty;

            public T Get<T>(string key) => throw new NotSupportedException();

            public bool Remove(string key) => Values.Remove(key);

            public bool Set<T>(string key, T value) => throw new NotSupportedException();

            public bool Set(string key, string value)
            {
                Values[key] = value;
                return true;
            }
        }
    }
}
