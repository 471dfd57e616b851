namespace Valnonex.LicenseManager.BizLogic.Services
{
    /// <summary>
    /// The phases of a catalogue (LIS) update.
    /// </summary>
    public enum LisUpdateProgressState
    {
        OnDownload,
        OnUpload,
        OnUploadResult,
        OnProcess,
        OnExportResult,
        Finished,
        Finished_Warning,
    }
}
