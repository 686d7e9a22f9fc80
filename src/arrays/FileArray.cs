/*
 * Holds a file's name, path, byte size and last-modified value as a long, in public fields.
 */
namespace DirCleaner.arrays
{
    public class FileArray
    {
        public string name;
        public string path;
        public long size;
        public long lastModified;
    }
}
