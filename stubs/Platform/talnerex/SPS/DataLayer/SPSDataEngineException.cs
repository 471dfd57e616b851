// Stand-in for the application platform: an error of the data engine (unknown class, missing fragment, ...).
using System;

namespace talnerex.SPS.DataLayer
{
    public class SPSDataEngineException : Exception
    {
        public SPSDataEngineException(string message) : base(message)
        {
        }

        public SPSDataEngineException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
