// Stand-in for the application platform: a signed licence file whose content does not match its signature.
using System;

namespace talnerex.SPS.Licensing
{
    public class FileCorruptedException : Exception
    {
        public FileCorruptedException(string message) : base(message)
        {
        }
    }
}
