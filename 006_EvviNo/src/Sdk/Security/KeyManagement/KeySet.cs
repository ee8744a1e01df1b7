namespace EvviNo.Sdk.Security.KeyManagement
{
    using System;

    /// <summary>
    /// A class that represents a KeySet
    /// </summary>
    public class KeySet : IKeySet
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KeySet"/> class.
        /// </summary>
        public KeySet()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeySet"/> class.
        /// </summary>
        /// <param name="key">The encryption key.</param>
        /// <param name="iv">The initialization vector/tweak key.</param>
        public KeySet(byte[] key, byte[] iv)
        {
            // Both arrays are stored by reference, so later changes to the caller's arrays show
            // through this instance.
            this.Key = key;
            this.IV = iv;
        }

        /// <summary>
        /// Gets or sets the crypto key.
        /// </summary>
        public byte[] Key { get; set; }

        /// <summary>
        /// Gets or sets the key as a string object.
        /// </summary>
        public string KeyAsString
        {
            get
            {
                if (this.Key == null)
                {
                    // A null key reads back as an empty string, so callers cannot tell a missing
                    // key from a zero-length one.
                    return string.Empty;
                }

                return Convert.ToBase64String(this.Key);
            }

            // A null value becomes an empty string and decodes to a zero-length array, not null;
            // text that is not valid Base64 throws FormatException.
            set => this.Key = Convert.FromBase64String(value ?? string.Empty);
        }

        /// <summary>
        /// Gets or sets the crypto key initialization vector/tweak key.
        /// </summary>
        public byte[] IV { get; set; }

        /// <summary>
        /// Gets or sets the initialization vector/tweak key as a string object.
        /// </summary>
        public string IvAsString
        {
            get
            {
                if (this.IV == null)
                {
                    return string.Empty;
                }

                return Convert.ToBase64String(this.IV);
            }

            // As with KeyAsString, null gives an empty IV array and text that is not Base64 throws
            // FormatException.
            set => this.IV = Convert.FromBase64String(value ?? string.Empty);
        }
    }
}
