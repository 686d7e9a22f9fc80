using System;

namespace DirCleaner.utils
{
    public class DateConvert
    {
        /// <summary>
        /// Milliseconds since 1970-01-01 as text, as the pages store them, to a date and time text;
        /// "" for text that is no such number.
        /// </summary>
        public static string getDate(string milliseconds)
        {
            if (!double.TryParse(milliseconds, out var ms)) return "";
            try
            {
                return new DateTime(1970, 1, 1).AddMilliseconds(ms).ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch (ArgumentOutOfRangeException)
            {
                return "";
            }
        }
    }
}
