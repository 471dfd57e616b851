// Stand-in for the application platform: the ratings of one entity (average and count).
namespace Valnonex.Contracts.ServiceManagement.DataContracts
{
    public class RatingSummaryInfo
    {
        public double Average { get; set; }
        public int Count { get; set; }
    }
}
