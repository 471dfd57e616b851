/*
 * Declares making a report token string from an expiry in minutes and the applications it covers.
 */
namespace Valnonex.Pandora.Contracts.Reports
{
    public interface IReportService
    {
        string CreateReportToken(int expirationMinutes, ApplicationItem[] applications);
    }
}
