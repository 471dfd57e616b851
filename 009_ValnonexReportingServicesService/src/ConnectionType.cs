namespace Valnonex.ReportingServices.Services
{
  /// <summary>
  /// Database type of a Report Server data source connection.
  /// </summary>
  public enum ConnectionType
  {
    SqlServer,
    OleDb,
    Oracle,
    Odbc,
    Xml
  }
}
