// Stand-in for the application platform: symmetric encryption of stored secrets (AES, key derived from the given key text).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace talnerex.SPS.Security.Cryptography
{
    public class SymmetricCryptographer
    {
        private readonly byte[] _key;

        public SymmetricCryptographer(string key)
        {
            using (var sha = SHA256.Create()) _key = sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? string.Empty));
        }

        /// <summary>Base64 of a random IV followed by the AES-CBC cipher text of the UTF-8 value.</summary>
        public string Encrypt(string value)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plain = Encoding.UTF8.GetBytes(value ?? string.Empty);
                        crypto.Write(plain, 0, plain.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        public string Decrypt(string value)
        {
            byte[] data = Convert.FromBase64String(value);
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var crypto = new CryptoStream(new MemoryStream(data, iv.Length, data.Length - iv.Length), aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var reader = new StreamReader(crypto, Encoding.UTF8))
                    return reader.ReadToEnd();
            }
        }
    }
}
