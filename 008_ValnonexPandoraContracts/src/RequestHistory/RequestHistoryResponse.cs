/*
 * Pairs one recorded request value with the date it was made.
 */
using System;

namespace Valnonex.Pandora.Contracts.RequestHistory
{
    public class RequestHistoryResponse
    {
        public string Value { get; set; }
        public DateTime RequestDate { get; set; }
    }
}
