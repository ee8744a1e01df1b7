using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Storage.Contract;
using EvviNo.IntelligentHub.Storage.Contract.Enums;
using EvviNo.IntelligentHub.Storage.Contract.Models;
using EvviNo.IntelligentHub.Storage.LiteDb;
using EvviNo.IntelligentHub.Storage.LiteDb.Wrapper;
using EvviNo.Sdk.Security.KeyManagement;
using LiteDB;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Hub.Tests.Storage.LiteDb
{
    public class LiteDbStorageTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "hubdb-" + Guid.NewGuid().ToString("N"));
        private readonly FileKeyManager keyManager;

        public LiteDbStorageTests()
        {
            Directory.CreateDirectory(folder);
            keyManager = new FileKeyManager(folder);
        }

        public void Dispose() => Directory.Delete(folder, true);

        private string DbPath => Path.Combine(folder, "IntelligentHub.litedb");

        // Built as the Hub app's DbConfigurationModule builds it, with the key store in the same folder.
        private IIntelligentHubDbContext Open()
        {
            var fileSystem = new FileSystemWrapper();
            var configuration = new LiteDbConfiguration(keyManager, NullLogger<LiteDbConfiguration>.Instance, folder, fileSystem, "IntelligentHub.litedb");
            return new IntelligentHubLiteDbContextFactory(NullLogger<IntelligentHubLiteDbContextFactory>.Instance, NullLoggerFactory.Instance, configuration, keyManager, fileSystem).CreateDbContext();
        }

        [Fact]
        public async Task Repositories_StoreToTheEncryptedMigratedFile_AndReadBackAfterReopen()
        {
            var installed = new DateTimeOffset(2024, 3, 1, 2, 0, 0, TimeSpan.FromHours(1));
            using (var db = Open())
            {
                Assert.Equal(1, await db.EntitlementsRepository.InsertAsync(new Entitlement { AppId = "a1", Name = "App", Status = ApplicationInstallStatus.Installed, InstallDate = installed, MdmAdditionalInfo = new Dictionary<string, object> { ["k"] = "v" } }));
                Assert.True(db.SettingsRepository.Set("theme", "dark"));
                Assert.Equal(1, await db.BrandingRepository.InsertAsync(new BrandedResource { Name = "logo", ResourceType = ResourceType.Image, ImagePath = "logo.png" }));
            }

            Assert.Throws<LiteException>(() => new LiteDatabase($"Filename={DbPath}").Dispose());
            using (var raw = new LiteDatabase($"Filename={DbPath};Password={(await keyManager.RetrieveKeySetAsync("ws1db")).KeyAsString}"))
            {
                Assert.Equal(1, raw.UserVersion);
            }

            using (var db = Open())
            {
                var app = Assert.Single(db.EntitlementsRepository.Get());
                Assert.Equal(ApplicationInstallStatus.Installed, app.Status);
                Assert.Equal(installed, app.InstallDate);
                Assert.Equal(installed.Offset, app.InstallDate.Offset);
                Assert.Equal("v", app.MdmAdditionalInfo["k"]);
                Assert.Equal("dark", db.SettingsRepository.Get("theme").Value);
                Assert.Equal(ResourceType.Image, db.BrandingRepository.Get("logo").ResourceType);
                Assert.Null(db.BrandingRepository.Get("banner"));
            }
        }

        [Fact]
        public async Task Repositories_KeyDocumentsByTheirMappedIds_AndClearEmptiesThemAll()
        {
            using var db = Open();
            Assert.True(db.SettingsRepository.Set("theme", "dark"));
            Assert.True(db.SettingsRepository.Set("theme", "light"));
            Assert.Equal("light", Assert.Single(db.SettingsRepository.Get()).Value);

            var app = new Entitlement { AppId = "a1", Name = "App" };
            await db.EntitlementsRepository.InsertAsync(app);
            await Assert.ThrowsAsync<LiteException>(() => db.EntitlementsRepository.InsertAsync(new Entitlement { AppId = "a1" }));
            Assert.Equal(1, await db.EntitlementsRepository.UpdateAsync(new Entitlement { AppId = "a1", Name = "Renamed" }));
            Assert.Equal("Renamed", Assert.Single(db.EntitlementsRepository.Get()).Name);
            Assert.Equal(1, await db.EntitlementsRepository.DeleteAsync(app));
            Assert.Equal(0, await db.EntitlementsRepository.DeleteAsync(app));

            Assert.Equal(2, await db.MissingEntitlementsRepository.InsertAllAsync(new[] { new MissingEntitlement { FamilyNameId = "f1" }, null, new MissingEntitlement { FamilyNameId = "f2" } }));
            await db.ClearRepositoriesAsync();
            Assert.Empty(db.MissingEntitlementsRepository.Get());
            Assert.Empty(db.SettingsRepository.Get());
        }

        [Fact]
        public async Task LostOrUnreadableKeyStore_StartsAnEmptyDatabaseUnderANewKey()
        {
            using (var db = Open())
            {
                db.SettingsRepository.Set("theme", "dark");
            }
            var firstKey = (await keyManager.RetrieveKeySetAsync("ws1db")).KeyAsString;

            File.Delete(Path.Combine(folder, "KSAFJLEF"));
            using (var db = Open())
            {
                Assert.Empty(db.SettingsRepository.Get());
                db.SettingsRepository.Set("theme", "dark");
            }
            Assert.NotEqual(firstKey, (await keyManager.RetrieveKeySetAsync("ws1db")).KeyAsString);

            keyManager.UnreadableReads = 1;
            using (var db = Open())
            {
                Assert.Empty(db.SettingsRepository.Get());
            }
            Assert.Equal(0, keyManager.UnreadableReads);
        }

        // Test double of the key store: the real KeyManager protects its file with DPAPI, which .NET has on
        // Windows only. Keeps the key sets in the same file name the Hub app's KeyManager uses.
        private sealed class FileKeyManager : IKeyManager2
        {
            private readonly string file;

            public FileKeyManager(string folder) => file = Path.Combine(folder, "KSAFJLEF");

            public int UnreadableReads { get; set; }

            public async Task<IKeySet> RetrieveKeySetAsync(string name)
            {
                if (UnreadableReads > 0)
                {
                    UnreadableReads--;
                    throw new CryptographicException("key store cannot be decrypted");
                }

                var fields = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split(' ')).FirstOrDefault(f => f[0] == name) : null;
                return fields == null ? null : new KeySet { KeyAsString = fields[1], IvAsString = fields[2] };
            }

            public async Task StoreKeyAsync(string name, IKeySet value) => File.AppendAllLines(file, new[] { $"{name} {value.KeyAsString} {value.IvAsString}" });

            public byte[] GenerateKey(uint keySize) => RandomNumberGenerator.GetBytes((int)keySize);

            public async Task<bool> DeleteKeyManagementFileAsync()
            {
                File.Delete(file);
                return true;
            }

            public Task<bool> ValidateKeyManagementFileAsync() => throw new NotSupportedException();

            public Task<bool> AddAuthenticationMethodAsync(AuthenticationMethod method, byte[] keyMaterial) => throw new NotSupportedException();

            public Task<IKeySet> DecryptKeySetAsync(string data) => throw new NotSupportedException();

            public Task<bool> DeleteAuthenticationMethodAsync(AuthenticationMethod method) => throw new NotSupportedException();

            public Task DeleteKeyAsync(string name) => throw new NotSupportedException();

            public Task<string> EncryptKeySetAsync(IKeySet data) => throw new NotSupportedException();

            public Task<bool> UpdateAuthenticationMethodAsync(AuthenticationMethod method, byte[] newKeyMaterial) => throw new NotSupportedException();

            public Task<bool> ValidateAuthenticationAsync(AuthenticationMethod method, byte[] userAuth) => throw new NotSupportedException();
        }
    }
}
