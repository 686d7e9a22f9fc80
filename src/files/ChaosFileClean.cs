/*
 * A lazily created single instance with no members beyond its getInstance accessor.
 */
namespace DirCleaner.files
{
    public class ChaosFileClean
    {
        private static ChaosFileClean _chaosFileClean;

        public static ChaosFileClean getInstance()
        {
            return _chaosFileClean ??= new ChaosFileClean();
        }
    }
}
