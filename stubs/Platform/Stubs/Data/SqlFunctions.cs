// Stand-in for the application platform: SQL Server functions the modules' SQL uses, as SQLite functions.
using System;
using System.Globalization;
using Mono.Data.Sqlite;

namespace Stubs.Data
{
    /// <summary>OBJECT_ID, GETDATE, GETUTCDATE, NEWID, LEN, DATEDIFF, DATEADD, DATEPART, CONVERT and CURRENTUSERID for SQLite.</summary>
    public static class SqlFunctions
    {
        private static bool _registered;

        public static void RegisterAll()
        {
            if (_registered) return;
            _registered = true;
            foreach (Type type in typeof(SqlFunctions).GetNestedTypes())
                if (typeof(SqliteFunction).IsAssignableFrom(type)) SqliteFunction.RegisterFunction(type);
        }

        internal static string Now(bool utc) => (utc ? DateTime.UtcNow : DateTime.Now).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);

        internal static string Text(DateTime value) => value.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);

        internal static bool IsNull(object value) => value == null || value is DBNull;

        internal static DateTime ToDate(object value) => value is DateTime d ? d : DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);

        /// <summary>OBJECT_ID('[dbo].[Name]'): the name when such a table or view exists (see the sysobjects view), else NULL.</summary>
        [SqliteFunction(Name = "OBJECT_ID", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class ObjectId : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                string name = Convert.ToString(args[0], CultureInfo.InvariantCulture) ?? string.Empty;
                // Any schema prefix is dropped, so [any].[Name] finds Name; SQL Server looks only
                // in the named schema.
                name = name.Substring(name.LastIndexOf('.') + 1).Trim('[', ']');
                return SqlDb.TableExists(name) ? (object)name : DBNull.Value;
            }
        }

        [SqliteFunction(Name = "GETDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
        public class GetDate : SqliteFunction
        {
            public override object Invoke(object[] args) => Now(false);
        }

        [SqliteFunction(Name = "GETUTCDATE", Arguments = 0, FuncType = FunctionType.Scalar)]
        public class GetUtcDate : SqliteFunction
        {
            public override object Invoke(object[] args) => Now(true);
        }

        [SqliteFunction(Name = "NEWID", Arguments = 0, FuncType = FunctionType.Scalar)]
        public class NewId : SqliteFunction
        {
            public override object Invoke(object[] args) => Guid.NewGuid().ToString();
        }

        [SqliteFunction(Name = "LEN", Arguments = 1, FuncType = FunctionType.Scalar)]
        public class Len : SqliteFunction
        {
            public override object Invoke(object[] args) => args[0] == null || args[0] is DBNull ? (object)DBNull.Value : Convert.ToString(args[0], CultureInfo.InvariantCulture).TrimEnd().Length;
        }

        /// <summary>The signed-in user's SPSUserClassBase fragment ID: the SpsUserFragmentID setting (NULL when unset).</summary>
        [SqliteFunction(Name = "CURRENTUSERID", Arguments = 0, FuncType = FunctionType.Scalar)]
        public class CurrentUserId : SqliteFunction
        {
            public override object Invoke(object[] args) => (object)StubSettings.Get("SpsUserFragmentID") ?? DBNull.Value;
        }

        /// <summary>DATEDIFF(part, start, end) for year, month, day, hour, minute, second.</summary>
        [SqliteFunction(Name = "DATEDIFF", Arguments = 3, FuncType = FunctionType.Scalar)]
        public class DateDiff : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[1] == null || args[1] is DBNull || args[2] == null || args[2] is DBNull) return DBNull.Value;
                DateTime a = ToDate(args[1]), b = ToDate(args[2]);
                switch (Convert.ToString(args[0]).ToLowerInvariant())
                {
                    case "year": case "yy": case "yyyy": return (long)(b.Year - a.Year);
                    case "month": case "mm": case "m": return (long)((b.Year - a.Year) * 12 + b.Month - a.Month);
                    case "day": case "dd": case "d": return (long)(b.Date - a.Date).TotalDays;
                    // Hours, minutes and seconds count whole elapsed units here, while SQL Server
                    // counts boundaries crossed: 10:59 to 11:01 is 0 hours here and 1 there.
                    case "hour": case "hh": return (long)Math.Floor((b - a).TotalHours);
                    case "minute": case "mi": case "n": return (long)Math.Floor((b - a).TotalMinutes);
                    // Other parts, week and quarter among them, give seconds here, while SQL
                    // Server counts those parts.
                    default: return (long)Math.Floor((b - a).TotalSeconds);
                }
            }
        }

        /// <summary>DATEADD(part, number, date) for year, quarter, month, week, day, hour, minute, second.</summary>
        [SqliteFunction(Name = "DATEADD", Arguments = 3, FuncType = FunctionType.Scalar)]
        public class DateAdd : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (IsNull(args[1]) || IsNull(args[2])) return DBNull.Value;
                DateTime d = ToDate(args[2]);
                int n = Convert.ToInt32(args[1], CultureInfo.InvariantCulture);
                switch (Convert.ToString(args[0]).ToLowerInvariant())
                {
                    case "year": case "yy": case "yyyy": return Text(d.AddYears(n));
                    case "quarter": case "qq": case "q": return Text(d.AddMonths(3 * n));
                    case "month": case "mm": case "m": return Text(d.AddMonths(n));
                    case "week": case "wk": case "ww": return Text(d.AddDays(7 * n));
                    case "hour": case "hh": return Text(d.AddHours(n));
                    case "minute": case "mi": case "n": return Text(d.AddMinutes(n));
                    case "second": case "ss": case "s": return Text(d.AddSeconds(n));
                    // Other parts, millisecond among them, add days here, while SQL Server adds
                    // the named part.
                    default: return Text(d.AddDays(n));
                }
            }
        }

        /// <summary>DATEPART(part, date) for year, quarter, month, dayofyear, day, weekday (Sunday = 1), hour, minute, second.</summary>
        [SqliteFunction(Name = "DATEPART", Arguments = 2, FuncType = FunctionType.Scalar)]
        public class DatePart : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (IsNull(args[1])) return DBNull.Value;
                DateTime d = ToDate(args[1]);
                switch (Convert.ToString(args[0]).ToLowerInvariant())
                {
                    case "year": case "yy": case "yyyy": return (long)d.Year;
                    case "quarter": case "qq": case "q": return (long)(d.Month + 2) / 3;
                    case "month": case "mm": case "m": return (long)d.Month;
                    case "dayofyear": case "dy": case "y": return (long)d.DayOfYear;
                    // Sunday is always 1 here, while in SQL Server the number follows SET
                    // DATEFIRST.
                    case "weekday": case "dw": return (long)d.DayOfWeek + 1;
                    case "hour": case "hh": return (long)d.Hour;
                    case "minute": case "mi": case "n": return (long)d.Minute;
                    case "second": case "ss": case "s": return (long)d.Second;
                    // Other parts, week among them, give the day of the month here, while SQL
                    // Server gives that part.
                    default: return (long)d.Day;
                }
            }
        }

        /// <summary>
        /// CONVERT(type, value[, style]) in its rewritten form CONVERT('type', 'length', value[, style]): character
        /// types give the value's text (cut to the length), integer and bit types a number, date types the date text,
        /// others the value itself; the style is not applied.
        /// </summary>
        [SqliteFunction(Name = "CONVERT", Arguments = -1, FuncType = FunctionType.Scalar)]
        public class ConvertTo : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                object value = args[2];
                if (IsNull(value)) return DBNull.Value;
                string type = Convert.ToString(args[0]).ToLowerInvariant();
                if (type.EndsWith("char"))
                {
                    string text = value is DateTime d ? Text(d) : Convert.ToString(value, CultureInfo.InvariantCulture);
                    // A length that is not a number leaves the text whole, while SQL Server's
                    // CONVERT cuts a char type given without a length to 30 characters.
                    return int.TryParse(Convert.ToString(args[1]), out int length) && text.Length > length ? text.Substring(0, length) : text;
                }
                // Bit keeps any number here (5 stays 5) and fractions round (2.7 gives 3), while
                // SQL Server makes bit 0 or 1 and truncates to int (2.7 gives 2).
                if (type.EndsWith("int") || type == "bit") return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                if (type == "date") return ToDate(value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                if (type.StartsWith("datetime")) return Text(ToDate(value));
                return value;
            }
        }
    }
}
