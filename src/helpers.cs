using System;
using System.Globalization;

namespace MyWorkTimer
{
    class helpers
    {
        public static int getUnixTimestamp()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// In UTC and to the second, so that no two start times give the same text.
        /// </summary>
        public static string unixTimestampToSane(int timestamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
