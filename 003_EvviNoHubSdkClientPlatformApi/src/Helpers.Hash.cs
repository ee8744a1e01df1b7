using System;
using System.Security.Cryptography;
using Google.Protobuf;

namespace EvviNo.Hub.Sdk.ClientPlatform.Api
{
    public static partial class Helpers
    {
        /// <summary>
        /// Hash of a content as the cache keeps it for a record (SHA256 of its bytes, as hex digits);
        /// null for no content.
        /// </summary>
        public static string CreateHash(HubData data)
        {
            if (data == null)
                return null;
            using (var sha256 = SHA256.Create())
                return BitConverter.ToString(sha256.ComputeHash(data.ToByteArray())).Replace("-", "");
        }
    }
}
