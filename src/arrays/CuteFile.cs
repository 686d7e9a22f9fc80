/*
 * A plain file record with name, path, date text, byte size and selection flag, handed to
 * FileCallBack.onFile.
 */
namespace DirCleaner.arrays
{
    public class CuteFile
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string Date { get; set; }
        public long Size { get; set; }
        public bool isSelected { get; set; }
    }
}
