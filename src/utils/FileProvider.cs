using System;
using System.IO;

namespace DirCleaner.utils
{
    public class FileProvider
    {
        /// <summary>
        /// Walks the folder on disk and sums its files' lengths, skipping what can't be read.
        /// </summary>
        public long getDirSpace(string path)
        {
            long size = 0;
            try
            {
                var folder = new DirectoryInfo(path);
                foreach (var file in folder.EnumerateFiles()) size += file.Length;
                foreach (var child in folder.EnumerateDirectories())
                {
                    if ((child.Attributes & FileAttributes.ReparsePoint) == 0) size += getDirSpace(child.FullName);
                }
            }
            catch (Exception)
            {
            }
            return size;
        }

        /// <summary>
        /// The same sum taken from the last scan; 0 for a folder the scan doesn't hold.
        /// </summary>
        public long getDirSpaceMTF(string path)
        {
            var fileMap = FileStoreSystem.fileMap;
            return fileMap != null && fileMap.TryGetValue(path, out var node) ? node.size : 0;
        }
    }
}
