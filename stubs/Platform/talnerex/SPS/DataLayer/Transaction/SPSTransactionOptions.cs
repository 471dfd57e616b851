// Stand-in for the application platform: options of a transaction scope.
using System;
using System.Data;

namespace talnerex.SPS.DataLayer.Transaction
{
    public class SPSTransactionOptions
    {
        public SPSTransactionOptions()
        {
        }

        public SPSTransactionOptions(IsolationLevel isolationLevel)
        {
            IsolationLevel = isolationLevel;
        }

        public IsolationLevel IsolationLevel { get; set; } = IsolationLevel.ReadCommitted;
        public TimeSpan Timeout { get; set; }
    }
}
