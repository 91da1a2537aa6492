using System;
using System.Security.Cryptography;
using System.Text;
using System.Linq;

namespace CALVAREN.Service.Base.AES
{
    /// <summary>
    /// Represents the class providing encryption/decryption features.
    /// AES encryption and UTF-16 for encoding are used - values returned are in unencrypted byte or string representation depending on the method. 
    /// Encrypted data is in the form of IV|CIPHER. The IV is 16 bytes long. Padding - PKCS7.
    /// </summary>
    internal sealed class Crypter : IDisposable
    {
        /// <summary>
        /// The key belongs to this instance, so each Crypter keeps the key it was created with.
        /// </summary>
        private readonly byte[] Key;
        private readonly AesCryptoServiceProvider _aesCryptoServiceProvider;
        private readonly Encoding _encoding;
        private readonly RandomNumberGenerator _random;
        /// <summary>
        /// The decoded key must be 16, 24 or 32 bytes, or creating the encryptor fails.
        /// </summary>
        public Crypter(string base64Key)
        {
            Key = Convert.FromBase64String(base64Key);
            _random = RandomNumberGenerator.Create();
            _aesCryptoServiceProvider = new AesCryptoServiceProvider();
            // UTF-16 is used here, so the decrypting side must decode with the same encoding.
            _encoding = new UnicodeEncoding();
        }

        /// <summary>
        /// Encrypts the given string, returns encrypted string.
        /// </summary>
        /// <param name="data2Encrypt">Data to be encrypted.</param>
        /// <returns>Encrypted data in the form of a base64 encoded string.</returns>
        public string Encrypt(string data2Encrypt) => Convert.ToBase64String(Encrypt(_encoding.GetBytes(data2Encrypt)));

        /// <summary>
        /// Decrypts the given string, returns decrypted string.
        /// </summary>
        /// <param name="data2Decrypt">Data to be decrypted.</param>
        public string Decrypt(string data2Decrypt) => _encoding.GetString(Decrypt(Convert.FromBase64String(data2Decrypt)));

        /// <summary>
        /// Overloaded method that encrypts the given byte array, returning the encrypted data as a byte array.
        /// </summary>
        /// <param name="data2Encrypt"></param>
        public byte[] Encrypt(byte[] data2Encrypt)
        {
            // A fresh random IV for each call means equal plaintexts give different ciphertexts.
            // The IV is sent in clear as the first 16 bytes.
            var ivBytes = CreateIV();
            var encryptedData = _aesCryptoServiceProvider.CreateEncryptor(Key, ivBytes).TransformFinalBlock(data2Encrypt, 0, data2Encrypt.Length);
            // Output layout is IV followed by cipher; for example, 10 bytes of input gives 16 + 16
            // = 32 bytes.
            return ivBytes.Concat(encryptedData).ToArray();
        }

        /// <summary>
        /// Overloaded method that decrypts the given byte array, returning the decrypted data as a byte array.
        /// </summary>
        /// <param name="data2Decrypt"></param>
        public byte[] Decrypt(byte[] data2Decrypt)
        {
            // Input shorter than 16 bytes leaves a negative length for the cipher part and makes
            // the transform throw.
            byte[] ivBytes = data2Decrypt.Take(16).ToArray();
            
            return _aesCryptoServiceProvider.CreateDecryptor(Key, ivBytes).TransformFinalBlock(data2Decrypt, 16, data2Decrypt.Length - 16);
        }

        private byte[] CreateIV()
        {
            byte[] ivBytes = new byte[16];
            _random.GetBytes(ivBytes);
            return ivBytes;
        }

        public void Dispose()
        {
            _aesCryptoServiceProvider?.Dispose();
            _random?.Dispose();
        }
    }
}
