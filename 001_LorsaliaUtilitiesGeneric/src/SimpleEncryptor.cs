/*
 * Encrypts and decrypts byte arrays and strings with AES-256, deriving both key and IV once per
 * instance from a passphrase and an 8-byte salt through Rfc2898DeriveBytes. Decrypt only recovers
 * data produced by an instance built from the same passphrase and salt. The string methods wrap
 * the byte methods with UTF-8 and Base64.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Lorsalia.Utilities.Generic {
    public class SimpleEncryptor {
        private static int AES_KEY_SIZE_BITS = 256;
        private byte[] m_Key;
        private byte[] m_Iv;
        public SimpleEncryptor(string passPhrase, byte[] salt) {
            Debugging.AlwaysAssert(UtilityError.SaltShouldBe8Bytes,salt.Length == 8);
            using(var key = new Rfc2898DeriveBytes(passPhrase,salt,1982)) {
                // Key (32 bytes) and IV (16 bytes) are taken one after the other from the same
                // derived stream, so swapping these two calls changes both values.
                m_Key = key.GetBytes(AES_KEY_SIZE_BITS / 8);
                m_Iv = key.GetBytes(16);
            }
        }
        public byte[] Decrypt(byte[] data) {
            DebuggingNoTranslate.AlwaysAssert(m_Iv != null && m_Key != null,"Not initialized");
            using(MemoryStream encryptedStream = new MemoryStream(data)) {
                using(var aesAlg = new AesCryptoServiceProvider()) {
                    aesAlg.KeySize = AES_KEY_SIZE_BITS;
                    aesAlg.Key = m_Key;
                    aesAlg.IV = m_Iv;
                    ICryptoTransform decryptor = aesAlg.CreateDecryptor();
                    using(CryptoStream decryptStream = new CryptoStream(encryptedStream,decryptor,CryptoStreamMode.Read)) {
                        using(MemoryStream output = new MemoryStream()) {
                            // With the provider's default padding, a wrong key or damaged input
                            // usually surfaces as a CryptographicException while this copy reads
                            // the final block.
                            decryptStream.CopyTo(output);
                            return output.ToArray();
                        }
                    }
                }
            }
        }
        public byte[] Encrypt(byte[] data) {
            DebuggingNoTranslate.AlwaysAssert(m_Iv != null && m_Key != null,"Not initialized");
            using(MemoryStream ms = new MemoryStream()) {
                using(var aesAlg = new AesCryptoServiceProvider()) {
                    aesAlg.KeySize = AES_KEY_SIZE_BITS;
                    aesAlg.Key = m_Key;
                    aesAlg.IV = m_Iv;
                    ICryptoTransform encryptor = aesAlg.CreateEncryptor();
                    using(CryptoStream encryptStream = new CryptoStream(ms,encryptor,CryptoStreamMode.Write)) {
                        encryptStream.Write(data,0,data.Length);
                    }
                    // Read only after the CryptoStream is disposed, which writes the final padded
                    // block. Output grows to the next multiple of 16, e.g. 20 bytes become 32 and
                    // 16 bytes become 32.
                    return ms.ToArray();
                }
            }
        }
        public string EncryptString(string plainText) {
            var data = Encoding.UTF8.GetBytes(plainText);

            return Convert.ToBase64String(Encrypt(data));
        }

        public string DecryptString(string base64Encoded) {
            var decoded = Convert.FromBase64String(base64Encoded);
            return Encoding.UTF8.GetString(Decrypt(decoded));
        }
    }
}
