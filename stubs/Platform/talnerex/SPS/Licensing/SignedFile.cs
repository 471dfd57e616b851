// Stand-in for the application platform: reads a signed licence file. The licensing stand-in verifies no signature: every file counts as not signed.
using System.Security.Cryptography;

namespace talnerex.SPS.Licensing
{
    public static class SignedFile
    {
        /// <summary>Always throws <see cref="FileNotSignedException"/> (licence files are refused here).</summary>
        public static string GetData(string filePath, DSA publicKey) => throw new FileNotSignedException(filePath);
    }
}
