// Stand-in for the application platform: file helpers.
using System.IO;

namespace Valnonex.Common
{
    public static class FileHelper
    {
        /// <summary>Clears the read-only flag of an existing file so it can be overwritten.</summary>
        public static void CheckReadOnly(string filePath)
        {
            if (!File.Exists(filePath)) return;
            FileAttributes attributes = File.GetAttributes(filePath);
            if ((attributes & FileAttributes.ReadOnly) != 0)
                File.SetAttributes(filePath, attributes & ~FileAttributes.ReadOnly);
        }
    }
}
