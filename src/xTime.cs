using System;
using System.Diagnostics;
using System.Globalization;

namespace AlsaVik
{
    public class xTime
    {
        static readonly Stopwatch sClock = Stopwatch.StartNew();

        /// <summary>
        /// Seconds since the process first asked, from a monotonic clock; safe on any thread.
        /// </summary>
        public static double Now()
        {
            return sClock.Elapsed.TotalSeconds;
        }

        public static string NowToStringM()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        public static string GmtNowToString()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static string DateToString(DateTime Time)
        {
            return Time.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The form of an SQL literal, which Convert.ToDateTime reads back.
        /// </summary>
        public static string TimeToString(DateTime Time)
        {
            return Time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
