using System;
using System.IO;

namespace DirCleaner.utils
{
    public class FileDelete
    {
        /// <summary>
        /// Deletes a file, or a folder with all inside; false when something could not be deleted.
        /// </summary>
        public bool deleteFile(string path)
        {
            try
            {
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
                else
                    File.Delete(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
