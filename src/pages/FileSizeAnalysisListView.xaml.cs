/*
 * Lists the files and folders directly inside one folder, largest first, each with a bar whose
 * width shows its share of the total size. sortDirs fills fileItems on a worker thread and ends
 * with code 0; on that code handleMessage tells pageNavigate the sort is done and binds the list
 * on the UI thread. Right-clicking a row wires the context menu's first item to delete that entry.
 * Left-clicking a folder asks pageNavigate to open it, and left-clicking a file starts it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using DirCleaner.handler;
using DirCleaner.utils;
using Microsoft.VisualBasic.FileIO;
using Button = Wpf.Ui.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;
using FileSystem = Microsoft.VisualBasic.FileIO.FileSystem;
using MenuItem = System.Windows.Controls.MenuItem;

namespace DirCleaner.pages;

/// <summary>
/// FileSizeAnalysisListView.xaml 的交互逻辑
/// </summary>
public partial class FileSizeAnalysisListView : AbstractPage
{
    /// <summary>
    /// Binding wrapper over one FileArray; the empty setters let two-way bindings write without
    /// changing anything.
    /// </summary>
    public class FileItem
    {
        private arrays.FileArray fileArray;

        /// <summary>
        /// Bar length in pixels, set by sortDirs from the entry's share of 800.
        /// </summary>
        public int width { set; get; }

        public string name
        {
            get => fileArray.name;
            set { }
        }

        public string icon
        {
            // Checks the disk on each read, so an entry whose folder no longer exists shows the
            // document icon.
            get
            {
                if (Directory.Exists(path))
                    return "/icons/ic_folder.png";
                return "/icons/ic_document.png";
            }
        }

        public string date
        {
            // lastModified is passed to DateConvert.getDate as its decimal string.
            get => DateConvert.getDate(fileArray.lastModified.ToString());

            set { }
        }

        public string sizeText
        {
            get => FileSize.FileSizeConvertString(fileArray.size);
            set { }
        }

        public long size => fileArray.size;

        public string path
        {
            get => fileArray.path;
            set { }
        }

        public FileItem()
        {
        }

        public FileItem(arrays.FileArray fileArray)
        {
            this.fileArray = fileArray;
        }
    }

    /// <summary>
    /// Set by the owning page; handleMessage calls sortFinish on it, and left clicks act only when
    /// it is set.
    /// </summary>
    public PageNavigate pageNavigate;

    /// <summary>
    /// Code 0 is the only one handled; sortDirs sends it both after a normal sort and after a
    /// failed enumeration.
    /// </summary>
    public override void handleMessage(Message message)
    {
        if (message.what == 0)
        {
            Dispatcher.Invoke(() =>
            {
                pageNavigate.sortFinish();
                fileList.ItemsSource = fileItems;
            });
        }
    }

    public interface PageNavigate
    {
        void navigate(String path);

        void sortFinish();
    }

    private List<FileItem> fileItems = new List<FileItem>();

    private RoutedEventHandler deleteClickHandler;

    public FileSizeAnalysisListView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Runs on a worker thread. It lists the files and folders directly under dirPath, sorts them
    /// by size and scales their bars. If enumeration fails, the user sees a message and the empty
    /// list is sent.
    /// </summary>
    public void sortDirs(string dirPath)
    {
        Console.WriteLine("begin");
        var dirInfo = new DirectoryInfo(dirPath);
        IEnumerable<FileInfo> files = null;
        IEnumerable<DirectoryInfo> dirs = null;
        try
        {
            files = dirInfo.EnumerateFiles();
            dirs = dirInfo.EnumerateDirectories();
        }
        catch (Exception e)
        {
            MessageBox.Show("访问被拒绝");
            sendEmptyMessage(0);
            return;
        }

        long totalsizes = 0;
        foreach (FileInfo file in files)
        {
            totalsizes += file.Length;
            var fileArray = new arrays.FileArray();
            fileArray.name = file.Name;
            fileArray.path = file.FullName;
            // Milliseconds between 1970-01-01 and the local last-write time, the value
            // FileItem.date later formats.
            fileArray.lastModified = (long)file.LastWriteTime.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
            fileArray.size = file.Length;
            fileItems.Add(new FileItem(fileArray));
        }

        foreach (DirectoryInfo dir in dirs)
        {
            // A folder's size comes from FileProvider.getDirSpaceMTF and counts toward the same
            // total as the files.
            long dirMTF = new FileProvider().getDirSpaceMTF(dir.FullName);
            totalsizes += dirMTF;
            var fileArray = new arrays.FileArray
            {
                name = dir.Name,
                path = dir.FullName,
                lastModified = (long)dir.LastWriteTime.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds,
                size = dirMTF
            };
            fileItems.Add(new FileItem(fileArray));
        }

        // Descending by size, so the largest entry comes first.
        fileItems.Sort((x, y) => y.size.CompareTo(x.size));
        foreach (FileItem fileItem in fileItems)
        {
            // Example: sizes 600, 300 and 300 give a total of 1200 and widths 400, 200 and 200;
            // the integer cast drops any fraction.
            fileItem.width = (int)(800 * ((double)fileItem.size / totalsizes));
        }

        Console.WriteLine("finish");
        sendEmptyMessage(0);
    }

    private void listItemRightClick(object sender, MouseButtonEventArgs e) {
        // Only the first context menu item is used, as the delete action.
        MenuItem menuItem = (MenuItem)fileList.ContextMenu.Items[0];
        System.Windows.Controls.ListViewItem item = (System.Windows.Controls.ListViewItem)sender;
        FileItem fileItem = (FileItem)item.Content;
        if (deleteClickHandler != null)
        {
            // Dropping the previous handler leaves one delete action on the item, so a click
            // deletes only the row right-clicked last.
            menuItem.Click -= deleteClickHandler;
        }

        deleteClickHandler = (s, r) =>
        {
            try
            {
                if (Directory.Exists(fileItem.path))
                {
                    // Folders go to the recycle bin with the system dialogs shown, while files
                    // take the File.Delete path.
                    FileSystem.DeleteDirectory(fileItem.path, UIOption.AllDialogs, RecycleOption.SendToRecycleBin,
                        UICancelOption.DoNothing);
                }
                else
                {
                    System.IO.File.Delete(fileItem.path);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // A locked or denied file keeps its row.
                MessageBox.Show(ex.Message);
                return;
            }
            // The row leaves the list once the delete has run.
            fileItems.Remove(fileItem);
            // Refresh redraws the bound rows, since a List does not notify the view of removals.
            fileList.Items.Refresh();
        };
        menuItem.Click += deleteClickHandler;
    }

    private void listItemLeftClick(object sender, MouseButtonEventArgs e)
    {
        if (pageNavigate != null)
        {
            System.Windows.Controls.ListViewItem item = (System.Windows.Controls.ListViewItem)sender;
            FileItem fileItem = (FileItem)item.Content;
            // Folders open inside the analysis through navigate; anything else is handed to
            // Process.Start.
            if (Directory.Exists(fileItem.path))
            {
                pageNavigate.navigate(fileItem.path);
            }
            else
            {
                // A file that no program is associated with fails to start; the user is told.
                try
                {
                    Process.Start(fileItem.path);
                }
                catch (System.ComponentModel.Win32Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }
    }
}
