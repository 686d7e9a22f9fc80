/*
 * Fills a file list control with display rows built from FileInfo entries. addItems copies each
 * file's name, full path, length and last-write time into a FileArray and passes it to addItem,
 * which wraps it in a FileItem and appends it to fileList; clear empties the list. FileItem's
 * read-only properties format those stored values for display.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DirCleaner.arrays;
using DirCleaner.utils;


namespace DirCleaner.ui;

public partial class FileListSheetUserControl
{
    public FileListSheetUserControl()
    {
        InitializeComponent();
    }

    public void initView()
    {
    }

    public void addItem(FileArray fileArray)
    {
        var fileItem = new FileItem(fileArray);
        fileList.Items.Add(fileItem);
    }

    public void clear()
    {
        fileList.Items.Clear();
    }

    public void addItems(IEnumerable<FileInfo> fileInfos)
    {
        var count = 0;
        foreach (var fileInfo  in fileInfos)
        {
            count += 1;
            // The count goes up before the check, so at most 2000 files are added; the 2001st
            // entry ends the method and any later entries are never enumerated.
            if (count > 2000)
            {
                return;
            }
            var fileArray = new FileArray();
            fileArray.name = fileInfo.Name;
            fileArray.path = fileInfo.FullName;
            fileArray.size = fileInfo.Length;
            // Milliseconds since 1970-01-01 measured from the local last-write time, so a write at
            // 1970-01-01 00:00:01 local gives 1000.
            fileArray.lastModified= (long)(fileInfo.LastWriteTime - new DateTime(1970, 1, 1)).TotalMilliseconds;
            addItem(fileArray);
        }
       
    }
    
    public class FileItem
    {
        private FileArray fileArray;

        public FileItem(FileArray fileArray)
        {
            this.fileArray = fileArray;
        }

        /// <summary>
        /// This constructor leaves fileArray null, so every property getter would dereference null.
        /// </summary>
        public FileItem()
        {
        }

        /// <summary>
        /// Each setter discards its value; all four properties only read the wrapped FileArray.
        /// </summary>
        public string name
        {
            get { return this.fileArray.name; }
            set { }
        }
        public string date
        {
            // The stored millisecond count is turned into a string before DateConvert.getDate
            // formats it.
            get { return DateConvert.getDate(this.fileArray.lastModified.ToString()); }
            set { }
        }
        public string sizeText
        {
            get { return FileSize.FileSizeConvertString(this.fileArray.size); }
            set { }
        }

        public string path
        {
            get { return this.fileArray.path; }
            set { }
        }
        
    }
}
