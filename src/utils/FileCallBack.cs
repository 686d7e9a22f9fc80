/*
 * Receives each found CuteFile, then one onEnd call; the tests pass it the list of found files.
 */
using DirCleaner.arrays;

namespace DirCleaner.utils
{
    public interface FileCallBack
    {
        void onFile(CuteFile cuteFile);

        void onEnd(object data);
    }
}
