/*
 * StartAnalysis returns a string operation id of the kind GetAnalysisResult takes, and the cancel
 * flag is passed along with that id.
 */
namespace Valnonex.Pandora.Contracts.DataQuery
{
    public interface IDataQueryAnalysisService
    {
        string StartAnalysis(DataQueryAnalysisInfo info);

        DataQueryAnalysisResult GetAnalysisResult(string operationId, bool cancel);
    }
}
