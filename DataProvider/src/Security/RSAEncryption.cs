/*
 * Holds one process-wide RSA key pair as XML strings and uses it to encrypt and decrypt UTF-8 text
 * with OAEP padding, turning the ciphertext into Base64. The pair is created on the first read of
 * either key, unless both have been set. Text longer than one RSA block is handled in fixed-size
 * chunks, and the ciphertext blocks are joined into one byte string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Helpers.Extensions;

namespace DataProvider.Security
{
    public static class RSAEncryption
    {
        /// <summary>
        /// Used for generated pairs and as the starting size of each provider; the key imported
        /// afterwards sets the block size.
        /// </summary>
        private static int _keySize = 2048;
        private static string _RSAPublicKey = null;
        private static string _RSAPrivateKey = null;

        /// <summary>
        /// Reading either key while its field is null generates a new pair and replaces both
        /// fields, including a key set earlier through a setter.
        /// </summary>
        public static string RSAPublicKey
        {
            get 
            {
                if (_RSAPublicKey == null)
                    GenerateRSAKeys();
                return _RSAPublicKey;
            }
            set { _RSAPublicKey = value; }
        }

        public static string RSAPrivateKey
        {
            get
            {
                if (_RSAPrivateKey == null)
                    GenerateRSAKeys();
                return _RSAPrivateKey;
            }
            set { _RSAPrivateKey = value; }
        }

        public static void GenerateRSAKeys()
        {
            using (RSACryptoServiceProvider RSA =
                                    new RSACryptoServiceProvider(_keySize))
            {
                _RSAPrivateKey = RSA.ToXmlString(true);
                _RSAPublicKey = RSA.ToXmlString(false);                
            }
        }

        public static string Encrypt(string input)
        {
            return Encrypt(input, RSAPublicKey);
        }

        public static string Encrypt(string input, string publicKey)
        {
            if (input.IsNullOrEmpty()) return null;
            if (publicKey.IsNullOrEmpty()) return null;

            var data = Encoding.UTF8.GetBytes(input);
            using (var RSA = new RSACryptoServiceProvider(_keySize))
            {
                RSA.FromXmlString(publicKey);
                // OAEP takes at most KeySize / 8 - 42 bytes at a time, so longer input is
                // encrypted block by block; input that fits one block gives the same single block.
                var blockSize = RSA.KeySize / 8 - 42;
                var cypher = new List<byte>();
                // With a 2048-bit key the block size is 214 bytes: a 500-byte input is encrypted
                // as blocks of 214, 214 and 72 bytes, giving 3 blocks of 256 bytes, or 768 bytes
                // in total.
                for (var index = 0; index < data.Length; index += blockSize)
                    cypher.AddRange(RSA.Encrypt(data.Skip(index).Take(blockSize).ToArray(), true));
                return Convert.ToBase64String(cypher.ToArray());
            }
        }

        public static string Decrypt(string input)
        {
            return Decrypt(input, RSAPrivateKey);
        }

        /// <summary>
        /// Null or empty input, or an empty key, returns null. The decoded bytes must be a whole
        /// number of ciphertext blocks that were made with the matching public key.
        /// </summary>
        public static string Decrypt(string input, string privateKey)
        {
            if (input.IsNullOrEmpty()) return null;
            if (privateKey.IsNullOrEmpty()) return null;

            var data = Convert.FromBase64String(input);
            using (var RSA = new RSACryptoServiceProvider(_keySize))
            {
                RSA.FromXmlString(privateKey);
                // Each encrypted block is KeySize / 8 bytes long.
                var blockSize = RSA.KeySize / 8;
                var plain = new List<byte>();
                // With a 2048-bit key, 768 decoded bytes are split into 3 blocks of 256 bytes.
                // Their plaintexts are joined before the UTF-8 decoding, so a character split
                // across two blocks is put back together.
                for (var index = 0; index < data.Length; index += blockSize)
                    plain.AddRange(RSA.Decrypt(data.Skip(index).Take(blockSize).ToArray(), true));
                return Encoding.UTF8.GetString(plain.ToArray());
            }
        }
    }
}
