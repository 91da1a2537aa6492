/*
 * Encrypts strings as UTF-16 bytes with AES, using a key shared by all instances and a fresh
 * random 16-byte IV per call. It returns base64 of the IV followed by the ciphertext, and Decrypt
 * reverses each step. Null or empty input is returned unchanged by both public methods.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace CALVAREN.Common.License
{
    public sealed class Crypter : IDisposable
    {
        private static byte[] _key;
        private readonly AesCryptoServiceProvider _acsp;
        private readonly UnicodeEncoding _ue;
        private readonly RandomNumberGenerator _rand;

        public Crypter()
        {
            _key = Convert.FromBase64String("S0VZX1BMQUNFSE9MREVSX0tFWV9QTEFD");
            _rand = RandomNumberGenerator.Create();
            _acsp = new AesCryptoServiceProvider();
            _ue = new UnicodeEncoding();
        }

        public string Encrypt(string unencrypted)
        {
            if (!string.IsNullOrEmpty(unencrypted))
            {
                var processed = Convert.ToBase64String(Encrypt(_ue.GetBytes(unencrypted)));
                return processed;
            }
            else
            {
                return unencrypted;
            }
        }

        public string Decrypt(string encrypted)
        {
            if (!string.IsNullOrEmpty(encrypted))
            {
                var processed = _ue.GetString(Decrypt(Convert.FromBase64String(encrypted)));
                return processed;
            }
            else
            {
                return encrypted;
            }
        }

        private byte[] Encrypt(byte[] buffer)
        {
            var iv = GenRandomIv();
            // The provider's default CBC mode and PKCS7 padding apply: 10 characters make 20
            // bytes, padded to 32, and the 16-byte IV brings it to 48 bytes, or 64 base64
            // characters.
            var transformed = _acsp.CreateEncryptor(_key, iv).TransformFinalBlock(buffer, 0, buffer.Length);

            return iv.Concat(transformed).ToArray();
        }

        private byte[] Decrypt(byte[] buffer)
        {
            // Expects the layout Encrypt produces: the first 16 bytes are the IV and the rest is
            // ciphertext.
            var iv = buffer.Take(16).ToArray();
            return _acsp.CreateDecryptor(_key, iv).TransformFinalBlock(buffer, 16, buffer.Length - 16);
        }

        private byte[] GenRandomIv()
        {
            var iv = new byte[16];
            _rand.GetBytes(iv);
            return iv;
        }

        /// <summary>
        /// Releases the AES provider and the random generator; the encoding holds nothing to
        /// release.
        /// </summary>
        public void Dispose()
        {
            _acsp?.Dispose();
            _rand?.Dispose();
        }
    }
}
