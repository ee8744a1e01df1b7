/*
 * Hashes a byte array with one SHA384 instance created at construction. The 48-byte digest is
 * returned as a 64-character Base64 string.
 */
using C2CClientModule.Interfaces;
using System;
using System.Security.Cryptography;


namespace C2CClientModule.wrappers
{
    internal class Sha384Wrapper : ISha384Wrapper
    {
        private readonly SHA384 _sha384;

        public Sha384Wrapper()
        {
            _sha384 = SHA384.Create();
        }

        public string ComputeHash(byte[] bytes)
        {
            return Convert.ToBase64String(_sha384.ComputeHash(bytes));
        }
    }
}
