/*
 * Loads monthly metering statistics from a JSON file; read or parse errors come back as a failed
 * GenericResult. Each row derives a mid-month timestamp and a month index from Year and Month on
 * first request and caches both.
 */
namespace Valnonex.CUSTUtility.Core.MplApi
{
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public class MeteringStatRoot
    {
        [JsonProperty("table", NullValueHandling = NullValueHandling.Ignore)]
        public string Table { get; set; }

        [JsonProperty("rows", NullValueHandling = NullValueHandling.Ignore)]
        public List<MeteringStatRow> Rows { get; set; }

        public static GenericResult<MeteringStatRoot> FromFile(string path)
        {
            try
            {
                var json        = System.IO.File.ReadAllText(path);
                var meteringRow = JsonConvert.DeserializeObject<MeteringStatRoot>(json);
                return new GenericResult<MeteringStatRoot>(meteringRow, null);
            }
            catch (Exception ex)
            {
                return new GenericResult<MeteringStatRoot>(ex, "Metering Stats could not be read or parsed.");
            }
        }
    }

    public class MeteringStatRow
    {
        private DateTime? _time = null;

        private int? _offset = null;

        [JsonProperty("ProductVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string ProductVersion { get; set; }

        /// <summary>
        /// Ignoring nulls leaves the value at 0 for a JSON null, and Month 0 later makes Time
        /// throw.
        /// </summary>
        [JsonProperty("Year", NullValueHandling = NullValueHandling.Ignore)]
        public int Year { get; set; }

        [JsonProperty("Month", NullValueHandling = NullValueHandling.Ignore)]
        public int Month { get; set; }

        [JsonProperty("Occurrence", NullValueHandling = NullValueHandling.Ignore)]
        public int Occurrence { get; set; }

        public DateTime Time()
        {
            // Cached on first call, so later changes to Year or Month are not reflected; a Month
            // outside 1 to 12 makes the DateTime constructor throw.
            return (DateTime)(_time ?? (_time = new DateTime(Year, Month, 15, 12, 0, 0)));
        }

        public int Offset()
        {
            // Counts months so consecutive months differ by one across a year boundary: Year Y
            // with Month 12 gives 12Y+11, and the next January gives 12Y+12.
            return (int)(_offset ?? (_offset = (Year * 12) + (Month-1)));
        }
    }
}
