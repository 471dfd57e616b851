// Stand-in for the application platform: the identification key of this installation (derived from the machine name).
using System;
using System.Security.Cryptography;
using System.Text;

namespace talnerex.SPS.Licensing
{
    public static class UniqueID
    {
        public static string GetIdentificationKey()
        {
            using (var sha = SHA1.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName))).Replace("-", "");
            }
        }
    }
}
