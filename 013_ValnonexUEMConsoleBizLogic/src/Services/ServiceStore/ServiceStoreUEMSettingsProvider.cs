/*
 * Converts a DateTime into the configured Empirum server time zone, using settings fetched through
 * a service that Init must store before any other member is used. Each read of UEMSettings calls
 * the service's Get again, and the time zone is rebuilt on every conversion.
 */
using System;

using Valnonex.UEMConsole.Contracts.Services.ServiceStore;
using Valnonex.UEMConsole.Domain.Models;



namespace Valnonex.UEMConsole.BizLogic.Services.ServiceStore
{
  public static class ServiceStoreUEMSettingsProvider
  {
    /// <summary>
    /// Stays null until Init runs, so UEMSettings and the conversion throw before then.
    /// </summary>
    private static IServiceStoreUEMSettingsService _uemSettingsService;

    public static UEMSettingsDomain UEMSettings
    {
      get
      {
        return _uemSettingsService.Get();
      }
    }

    public static void Init(IServiceStoreUEMSettingsService uemSettingsService)
    {
      _uemSettingsService = uemSettingsService;
    }

    public static DateTime ConvertDateTimeToEmpirumLocalDateTime(DateTime dateTime)
    {
      DateTime dateTimeUtc;
      // Unspecified values are taken as already UTC, so a 10:00 Unspecified input is read as 10:00
      // UTC and not shifted.
      switch (dateTime.Kind)
      {
        case DateTimeKind.Utc:
        case DateTimeKind.Unspecified:
          dateTimeUtc = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
          break;
        default:
          // Only Local reaches here; the machine's own zone is used to reach UTC.
          dateTimeUtc = TimeZoneInfo.ConvertTimeToUtc(dateTime);
          break;
      }

      TimeZoneInfo ValnonexTimeZone = GetEmpirumServerTimeZone();
      return TimeZoneInfo.ConvertTimeFromUtc(dateTimeUtc, ValnonexTimeZone);
    }

    private static TimeZoneInfo GetEmpirumServerTimeZone()
    {
      // Reads UEMSettings twice here and once below, and each read queries the service again.
      TimeZoneInfo timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(UEMSettings.EmpirumSettings.EmpirumServerTimeZoneId);
      if (timeZoneInfo.SupportsDaylightSavingTime)
      {
        // The last argument disables daylight saving when EmpirumServerDST is false, so the zone
        // then uses only BaseUtcOffset all year, ignoring the copied adjustment rules.
        return TimeZoneInfo.CreateCustomTimeZone("Empirum Server Standart Time", timeZoneInfo.BaseUtcOffset,
                                          timeZoneInfo.DisplayName, timeZoneInfo.StandardName, timeZoneInfo.DaylightName,
                                          timeZoneInfo.GetAdjustmentRules(), !UEMSettings.EmpirumSettings.EmpirumServerDST);
      }
      else
        return timeZoneInfo;

    }
  }
}
