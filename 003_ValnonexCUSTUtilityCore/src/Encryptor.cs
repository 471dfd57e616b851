/*
 * Protects strings with the Windows data protection API (ProtectedData), defaulting to the
 * current-user scope and passing no extra entropy. EncryptString turns a string into UTF-8 bytes,
 * protects them through a MemoryStream and returns Base64 text. DecryptString reverses these
 * steps, so it only decrypts text from EncryptString made with the same scope, and for CurrentUser
 * by the same user. The String methods report failures through a GenericResult built from the
 * exception and a message, while the stream helpers throw. The Encrypt and Decrypt overloads are
 * marked obsolete as errors and repeat the same steps without the error wrapping.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Valnonex.CUSTUtility.Core
{
    public static class Encryptor
    {
        [Obsolete("Please use EncryptString(string)", true)]
        public static string Encrypt(string str)
        {
            return Encrypt(str, DataProtectionScope.CurrentUser);
        }

        public static GenericResult<string> EncryptString(string str)
        {
            return EncryptString(str, DataProtectionScope.CurrentUser);
        }

        [Obsolete("Please use EncryptString(string, DataProtectionScope)", true)]
        public static string Encrypt(string str, DataProtectionScope protectionScope)
        {
            if (string.IsNullOrWhiteSpace(str))return "";

            using (MemoryStream ms = new MemoryStream())
            {
                EncryptDataToStream(Encoding.UTF8.GetBytes(str), protectionScope, ms);
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                var buffer = new byte[ms.Length];
                ms.Read(buffer, 0, (int)ms.Length);
                return Convert.ToBase64String(buffer);
            }
        }

        public static GenericResult<string> EncryptString(string str, DataProtectionScope protectionScope)
        {
            // Null, empty or whitespace-only text yields an empty successful result without
            // touching ProtectedData, which also keeps the empty-buffer check in
            // EncryptDataToStream from firing. Whitespace-only input therefore round-trips to "".
            if (string.IsNullOrWhiteSpace(str)) return new GenericResult<string>("");

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    EncryptDataToStream(Encoding.UTF8.GetBytes(str), protectionScope, ms);
                    // The stream must be rewound before the bytes just written can be read back.
                    ms.Seek(0, System.IO.SeekOrigin.Begin);
                    var buffer = new byte[ms.Length];
                    ms.Read(buffer, 0, (int)ms.Length);
                    return new GenericResult<string>(Convert.ToBase64String(buffer));
                }
            }
            catch (Exception ex)
            {
                return new GenericResult<string>(ex, "String value could not be encrypted for scope '" + protectionScope + "'.");
            }
        }

        [Obsolete("Please use DecryptString(string)", true)]
        public static string Decrypt(string str)
        {
            return Decrypt(str, DataProtectionScope.CurrentUser);
        }

        public static GenericResult<string> DecryptString(string str)
        {
            return DecryptString(str, DataProtectionScope.CurrentUser);
        }

        [Obsolete("Please use DecryptString(string, DataProtectionScope)", true)]
        public static string Decrypt(string str, DataProtectionScope protectionScope)
        {
            if (string.IsNullOrWhiteSpace(str))return "";

            using (MemoryStream ms = new MemoryStream())
            {
                var array = Convert.FromBase64String(str);
                ms.Write(array, 0, array.Length);
                ms.Seek(0, SeekOrigin.Begin);
                var data = DecryptDataFromStream(protectionScope, ms);
                return Encoding.UTF8.GetString(data);
            }
        }

        public static GenericResult<string> DecryptString(string str, DataProtectionScope protectionScope)
        {
            // Mirrors EncryptString: blank input gives an empty result rather than an error.
            if (string.IsNullOrWhiteSpace(str)) return new GenericResult<string>("");

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // Text that is not valid Base64 throws here and becomes the failure result
                    // below, as does protected data made by another user or scope.
                    var array = Convert.FromBase64String(str);
                    ms.Write(array, 0, array.Length);
                    // DecryptDataFromStream reads Length bytes from the current position, so the
                    // stream is rewound first.
                    ms.Seek(0, SeekOrigin.Begin);
                    var data = DecryptDataFromStream(protectionScope, ms);
                    return new GenericResult<string>(Encoding.UTF8.GetString(data));
                }
            }
            catch (Exception ex)
            {
                return new GenericResult<string>(ex, "String value could not be decrypted for scope '" + protectionScope + "'.");
            }
        }

        /// <summary>
        /// Protects Buffer and writes the result to S, returning the number of bytes written. A
        /// stream that cannot be written to gets nothing, and the method returns 0.
        /// </summary>
        public static int EncryptDataToStream(byte[] Buffer, DataProtectionScope Scope, Stream S)
        {
            if (Buffer == null) throw new ArgumentNullException("Buffer");

            if (Buffer.Length == 0) throw new ArgumentException("Buffer");

            if (S == null) throw new ArgumentNullException("S");

            var num = 0;

            var numArray = ProtectedData.Protect(Buffer, null, Scope);

            if (S.CanWrite && numArray != null)
            {
                S.Write(numArray, 0, numArray.Length);
                num = numArray.Length;
            }
            return num;
        }

        public static byte[] DecryptDataFromStream(DataProtectionScope Scope, Stream S)
        {
            if (S == null) throw new ArgumentNullException("S");

            // The whole stream length is taken as the size of the protected blob, while reading
            // starts at the current position.
            var length = (int)S.Length;

            if (length <= 0) throw new ArgumentException("Length");

            var inBuffer = new byte[length];

            byte[] outBuffer;
            if (S.CanRead)
            {
                S.Read(inBuffer, 0, length);
                outBuffer = ProtectedData.Unprotect(inBuffer, null, Scope);
            }
            else
            {
                throw new IOException("Could not read the stream.");
            }
            return outBuffer;
        }
    }
}
