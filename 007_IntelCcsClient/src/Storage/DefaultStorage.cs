using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Client.Utils;

namespace Intel.Ccs.Client.Storage
{
    internal class DefaultStorage :
        IStorage
    {
        private readonly IStorageRepository _storageRepo;
        private readonly IEncryptionHelper _encryptionHelper;

        /// <summary>
        /// This is an accepted pattern of valid name of client data. The regex pattern is: ^[a-zA-Z0-9_]*$
        /// </summary>
        /// In English: The string must start (^) and will be validated until it ends ($), it can contain any letter in upper and lower case plus numbers from 0-9 and underscore characters.
        private const string KeyPattern = "^[a-zA-Z0-9_]*$";

        public DefaultStorage(IStorageRepository storageRepo, IEncryptionHelper encryptionHelper)
        {
            _storageRepo = storageRepo ?? throw new ArgumentNullException(nameof(storageRepo));
            _encryptionHelper = encryptionHelper ?? throw new ArgumentNullException(nameof(encryptionHelper));
        }

        /// <inheritdoc />
        public bool Contains(string key)
        {
            ValidateKey(key);

            return _storageRepo.Exists(key);
        }

        /// <inheritdoc />
        public Task<T> GetAsync<T>(string key)
        {
            ValidateKey(key);

            if (_storageRepo.Exists(key) == false)
            {
                throw new KeyNotFoundException();
            }

            return GetInternalAsync();

            async Task<T> GetInternalAsync()
            {
                var encryptedContent = await _storageRepo.GetAsync(key);

                var decryptedContent = _encryptionHelper.Decrypt(encryptedContent);

                var deserializedContent = JsonSerializer.Deserialize<T>(decryptedContent);

                return deserializedContent;
            }
        }

        /// <inheritdoc />
        public IEnumerable<string> GetAllKeys()
        {
            return _storageRepo.GetAll();
        }

        /// <inheritdoc />
        public Task UpsertAsync<T>(string key, T value)
        {
            ValidateKey(key);

            return UpsertInternalAsync();

            async Task UpsertInternalAsync()
            {
                var serializedContent = JsonSerializer.Serialize(value);

                var encryptedContent = _encryptionHelper.Encrypt(serializedContent);

                await _storageRepo.CreateAsync(key, encryptedContent);
            }
        }

        /// <inheritdoc />
        public void Remove(string key)
        {
            ValidateKey(key);

            if (_storageRepo.Exists(key) == false)
            {
                throw new KeyNotFoundException();
            }

            _storageRepo.Delete(key);
        }

        /// <summary>
        /// <para>Validated names of <paramref name="key"/> provided for client data storage.<paramref name="key"/> can be any value except an empty string, <see langword="null"/> or <see langword="whitespace"/>.</para>
        /// <para>String is also verified to be acceptable and only letter characters, numbers 0-9 and underscores are allowed. We are using a regex pattern in order to validate the key is accepted.</para>
        /// </summary>
        /// <param name="key">Name of key to be validated.</param>
        /// <remarks>
        /// <para>Valid key examples:</para>
        /// <para>test</para>
        /// <para>test_1</para>
        /// <para>3</para>
        /// <para>test123</para>
        /// <para>123Test</para>
        /// <para>____test___123___456___test____</para>
        /// <para>invalid keys</para>
        /// <para>test$5</para>
        /// <para>[space]</para>
        /// <para>?%#!$~</para>
        /// <para>test-1</para>
        /// <para>test 5</para>
        /// </remarks>
        /// <exception cref="ArgumentException"><paramref name="key"/> is <see langword="null"/>, an empty string or contains only <see langword="whitespace"/> characters.</exception>
        /// <exception cref="FormatException"> The value of <paramref name="key"/> contains unauthorized special characters.</exception>
        private static void ValidateKey(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException("Value cannot be null or whitespace.", nameof(key));
            }
            if (!Regex.IsMatch(key, KeyPattern))
            {
                throw new FormatException("Invalid format of key.");
            }
        }
    }
}
