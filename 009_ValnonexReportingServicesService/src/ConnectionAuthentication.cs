namespace Valnonex.ReportingServices.Services
{
  /// <summary>
  /// Kind of the credentials a data source stores for its database: Windows or SQL Server accounts.
  /// </summary>
  public enum ConnectionAuthentication
  {
    WinWin,
    SqlSql
  }
}
