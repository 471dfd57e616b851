// Stand-in for the application platform: a licence file without a valid signature.
using System;

namespace talnerex.SPS.Licensing
{
    public class FileNotSignedException : Exception
    {
        public FileNotSignedException(string filePath) : base("File not signed: " + filePath)
        {
        }
    }
}
