using System;
using System.Globalization;

namespace QUATEVIA.API.PP.COMMUN
{
    /// <summary>
    /// Shared defaults and conversions of the HAD file readers.
    /// </summary>
    public static class Utils
    {
        // Dates of the files are written JJMMAAAA.
        public const string DATE_FORMAT = "ddMMyyyy";

        public static readonly IFormatProvider DATE_PROVIDER = CultureInfo.InvariantCulture;

        // Default of an unreadable start date.
        public static readonly DateTime DATE_DEB_DEFAUT = new DateTime(1900, 1, 1);

        // Default of an unreadable end date; the sequence walks add a day to it.
        public static readonly DateTime DATE_FIN_DEFAUT = new DateTime(2999, 12, 31);

        // Stands for a blank exit mode, and is blank itself.
        public const string MODSOR_DEST_DEFAUT = "";

        public static DateTime Parse2DateTimeOrDefault(this string value, DateTime defaultValue)
        {
            DateTime date;
            if (DateTime.TryParseExact(value, DATE_FORMAT, DATE_PROVIDER, DateTimeStyles.None, out date))
                return date;
            return defaultValue;
        }

        public static T SafeConvert<T>(string value, T defaultValue)
        {
            try
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Last day of month <paramref name="period"/> of <paramref name="year"/>.
        /// </summary>
        public static DateTime LastDayOfPeriod(int period, int year)
        {
            return new DateTime(year, period, DateTime.DaysInMonth(year, period));
        }
    }
}
