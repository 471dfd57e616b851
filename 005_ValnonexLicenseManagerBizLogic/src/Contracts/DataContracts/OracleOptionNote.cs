namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// One decision of the analysis of an Oracle option.
    /// </summary>
    public class OracleOptionNote
    {
        public string Entity { get; set; }
        public string Result { get; set; }
        public string Note { get; set; }
    }
}
