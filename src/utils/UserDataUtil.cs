/*
 * Returns true only when the saved tradeCode setting is longer than ten characters; null gives
 * false.
 */
using DirCleaner.Properties;

namespace DirCleaner.utils
{
    public class UserDataUtil
    {
        public bool checkProVersion()
        {
            if (Settings.Default.tradeCode!=null && Settings.Default.tradeCode.Length >10)
            {
                return true;
            }
            return false;
        }
    }
}
