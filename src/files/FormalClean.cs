/*
 * A lazily created single instance; getInstance is its only member.
 */
namespace DirCleaner.files
{
    public class FormalClean
    {
        private static FormalClean _formalClean;

        public static FormalClean getInstance()
        {
            return _formalClean ??= new FormalClean();
        }
    }
}
