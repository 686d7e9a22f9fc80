namespace DirCleaner.utils
{
    public class FileSize
    {
        /// <summary>
        /// Bytes as text in the largest unit that keeps the number at 1 or more: 1536 gives "1.50 KB".
        /// </summary>
        public static string FileSizeConvertString(long size)
        {
            if (size < 1024) return size + " B";
            if (size < 1024L * 1024) return (size / 1024.0).ToString("0.00") + " KB";
            if (size < 1024L * 1024 * 1024) return (size / (1024.0 * 1024)).ToString("0.00") + " MB";
            return (size / (1024.0 * 1024 * 1024)).ToString("0.00") + " GB";
        }
    }
}
