namespace Valnonex.LicenseManager.BizLogic.Common
{
    /// <summary>
    /// Names of the input arguments of the reconciliation workflow.
    /// </summary>
    public static class WorkflowInputParameterNames
    {
        public const string QueueName = "QueueName";
        public const string PackageName = "PackageName";
        public const string BackgroundProcessId = "BackgroundProcessId";
        public const string IsBatchProcessing = "IsBatchProcessing";
    }
}
