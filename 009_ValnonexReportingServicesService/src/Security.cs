namespace Valnonex.ReportingServices.Services
{
  /// <summary>
  /// How a data source obtains the credentials of its connection (the Report Server's CredentialRetrieval).
  /// </summary>
  public enum Security
  {
    Prompt,
    Store,
    Integrated,
    None
  }
}
