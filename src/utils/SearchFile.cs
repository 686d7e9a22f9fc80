/*
 * Finds files whose names contain a given text by checking every path in the index filled by
 * FileScanner.initFileSystem, passing each hit to an optional callback as found and the whole list
 * once at the end.
 */
using DirCleaner.arrays;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirCleaner.utils
{
    public class SearchFile
    {

        public List<CuteFile> getFiles(String fileName,FileCallBack fileCallBack)
        {
            List<CuteFile> list = new List<CuteFile>();
            FileScanner scanner = new FileScanner();
            scanner.initFileSystem();
            foreach (var filePaths in FileScanner.fileString.Values)
            {
                foreach (var filePath in filePaths)
                {
                    CuteFile fileStructure = new CuteFile();
                    System.IO.FileInfo file = new System.IO.FileInfo(filePath);
                    if (file.Exists)
                    {
                        fileStructure.Name = file.Name;
                        fileStructure.Path = filePath;
                        // Milliseconds from 1970-01-01 to the local last-write time, with no time
                        // zone conversion, e.g. a write at 1970-01-02 00:00 gives "86400000".
                        fileStructure.Date = file.LastWriteTime.Subtract(DateTime.Parse("1970-1-1")).TotalMilliseconds.ToString();
                        fileStructure.Size = file.Length;
                        // Case-sensitive substring test; an empty fileName matches every file.
                        if (fileStructure.Name.Contains(fileName))
                        {
                            if (fileCallBack != null) {
                                fileCallBack.onFile(fileStructure);
                            }
                            list.Add(fileStructure);
                        }
                    }
                }
            }
            if (fileCallBack != null)
            {
                fileCallBack.onEnd(list);
            }
            return list;
        }

    }
}
