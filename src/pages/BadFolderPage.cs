/*
 * Scans the file scanner's folder tree for folders whose names look like update, cache, log, temp
 * or crash-report folders, lists them with their sizes, and lets the user sort, open and delete
 * them. startSearch resets the list and total, then starts getFiles on a worker thread. getFiles
 * walks each root with getFolders, which posts one addFile message per match, and finishes with
 * one scanDone message. handleMessage applies these messages to the list on the UI thread. The
 * summed size in all_size goes to the optional _fastCleanCallBack once the walk ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DirCleaner.arrays;
using DirCleaner.handler;
using DirCleaner.utils;
using DirCleaner.windows;
using Message = DirCleaner.handler.Message;

namespace DirCleaner.pages;

/// <summary>
/// 坏文件清理
/// </summary>
public partial class BadFolderPage
{
    // 所有文件的总大小
    private long all_size;
    private long all_count;

    // 获取文件类
    private readonly FileProvider fileProvider = new FileProvider();

    /// <summary>
    /// Optional listener; when set, getFiles passes it the summed size of all found folders after
    /// the scan finishes.
    /// </summary>
    public FastCleanCallBack _fastCleanCallBack;

    /// <summary>
    /// Shared instance returned by getInstance, created on the first request and reused afterwards.
    /// </summary>
    private static BadFolderPage _badFolderCleanPage;

    /// <summary>
    /// One row of the result list: a matched folder with its name, full path, category label, icon
    /// and total size in bytes.
    /// </summary>
    public class BadFolderArray
    {
        public string name { get; set; }
        public string path { get; set; }
        public string description { get; set; }
        public string icon { get; set; }
        public long size;

        /// <summary>
        /// Formatted from size each time it is read, so it always follows the current value of
        /// size.
        /// </summary>
        public string sizeText
        {
            get { return FileSize.FileSizeConvertString(size); }
        }
    }

    public BadFolderPage()
    {
        InitializeComponent();
        initView();
    }

    /// <summary>
    /// 消息处理
    /// </summary>
    /// <param name="message"></param>
    public override void handleMessage(Message message)
    {
        // List changes are wrapped in Dispatcher.Invoke so they run on the page's UI thread,
        // whichever thread delivers the message.
        if (message.what == (int)Status.addFile)
        {
            Dispatcher.Invoke(() => { fileList.Items.Add(message.data); });
        }
        else if (message.what == (int)Status.scanDone)
        {
            // Once the walk is over, the progress bar is hidden and the tool panel is shown.
            Dispatcher.Invoke(() =>
            {
                workPanel.progressBarVisible(Visibility.Collapsed);
                workPanel.toolPanelVisible(Visibility.Visible);
            });
        }
    }

    private void initView()
    {
        // Binds the shared work panel to fileList and wires its start, delete and sort buttons to
        // this page's handlers.
        workPanel.bindListView(fileList);
        workPanel.startClick(start_bu_click);
        workPanel.deleteClick(delete_bu_click);
        workPanel.sortClick(sort_button_click);
    }

    public static BadFolderPage getInstance()
    {
        if (_badFolderCleanPage == null)
        {
            _badFolderCleanPage = new BadFolderPage();
        }

        return _badFolderCleanPage;
    }

    /// <summary>
    /// Recursive walk: builds this node's full path from parentPath, then either reports the node
    /// as a match or descends into its children. A null parentPath marks a root, whose name alone
    /// is the path; otherwise the name is appended after a backslash, e.g. parent D:\Games and node
    /// cache give D:\Games\cache.
    /// </summary>
    private void getFolders(FileTreeNode fileTreeNode, string? parentPath)
    {
        string path;
        if (parentPath == null)
        {
            path = fileTreeNode.nodeName;
        }
        else
        {
            path = parentPath + "\\" + fileTreeNode.nodeName;
        }

        string lower = fileTreeNode.nodeName.ToLower();
        // The test runs on the lowercased folder name. A matching node is reported as one entry and
        // its children are not visited.
        if (lower.EndsWith("update") || lower.EndsWith("cache") ||
            lower.EndsWith("updater") || lower.Equals("log") || lower.Equals("logs") ||
            lower.Contains("temp") || lower.StartsWith("crashreport") || lower.StartsWith("squirreltemp") ||
            lower.Equals("crashdump"))
        {
            // A node whose path is not an existing directory is dropped, neither reported nor
            // descended into.
            if (!Directory.Exists(path))
            {
                return;
            }

            DirectoryInfo directoryInfo = new DirectoryInfo(path);
            var badFolderArray = new BadFolderArray();
            badFolderArray.name = directoryInfo.Name;
            badFolderArray.path = path;
            // The size is computed here on the worker thread, so each large folder delays the walk
            // before its row is sent.
            badFolderArray.size = fileProvider.getDirSpaceMTF(path);
            badFolderArray.icon = ProgramUtil.getFolderProgramIcon(path);

            // The checks below are not exclusive, and a later match overwrites an earlier label.
            // For example, TempCache first gets 缓存文件 from the cache check and then 临时文件 from the
            // temp check. Folders that matched through Equals("log") or "logs" get their label
            // from the Contains("log") check.
            string lowerName = badFolderArray.name.ToLower();
            if (lowerName.EndsWith("update") || lowerName.EndsWith("updater"))
            {
                badFolderArray.description = "更新文件";
            }

            if (lowerName.EndsWith("cache"))
            {
                badFolderArray.description = "缓存文件";
            }

            if (lowerName.Contains("log"))
            {
                badFolderArray.description = "日志文件";
            }

            if (lowerName.Contains("temp"))
            {
                badFolderArray.description = "临时文件";
            }

            if (lowerName.StartsWith("crashreport"))
            {
                badFolderArray.description = "崩溃记录";
            }

            if (lowerName.Equals("crashdump"))
            {
                badFolderArray.description = "崩溃记录";
            }

            if (lowerName.StartsWith("squirreltemp"))
            {
                badFolderArray.description = "临时文件";
            }

            // The size is added before the message is sent, so the total covers every reported
            // folder; startSearch resets it for each scan.
            all_size += badFolderArray.size;

            Message message = new Message();
            message.what = (int)Status.addFile;
            message.data = badFolderArray;
            sendMessage(message);
        }
        else
        {
            // Children are copied to a list first, so the loop walks a snapshot of the node's
            // children.
            foreach (FileTreeNode childNode in fileTreeNode.childNodes.Values.ToList())
                getFolders(childNode, path);
        }
    }


    /// <summary>
    /// Worker-thread body started by startSearch. initFileSystem runs before the walk over
    /// FileStoreSystem.rootNodes, and scanDone is sent only after every root has been walked, so
    /// the progress bar stays visible for the whole scan.
    /// </summary>
    private void getFiles()
    {
        Dispatcher.Invoke(() =>
        {
            workPanel.progressBarVisible(Visibility.Visible);
        });
        FileScanner fileScanner = new FileScanner();
        fileScanner.initFileSystem();

        foreach (FileTreeNode value in FileStoreSystem.rootNodes.Values)
        {
            getFolders(value, null);
        }

        sendEmptyMessage((int)Status.scanDone);
        if (_fastCleanCallBack != null)
        {
            // Reports all_size, the byte total of all reported folders, rather than a folder
            // count.
            _fastCleanCallBack.onFinish(12, this.all_size);
        }
    }

    /// <summary>
    /// Starts a process whose file name is the right-clicked row's folder path.
    /// </summary>
    private void itemRightClick(object sender, MouseButtonEventArgs e)
    {
        var listViewItem = (ListViewItem)(sender);
        var folderArray = (BadFolderArray)listViewItem.Content;

        ProcessStartInfo startInfo = new ProcessStartInfo();
        startInfo.FileName = folderArray.path;
        Process.Start(startInfo);
    }

    private void start_bu_click(object sender, RoutedEventArgs e)
    {
        startSearch();
    }

    /// <summary>
    /// 开始扫描
    /// </summary>
    public void startSearch()
    {
        // Clearing the list and zeroing all_size before the thread starts keeps the rows and
        // totals of an earlier scan out of this one.
        fileList.Items.Clear();
        all_size = 0;

        workPanel.startButtonVisible(Visibility.Collapsed);
        // The scan runs on its own thread so the page stays responsive; results arrive through
        // messages.
        Thread thread = new Thread(getFiles);
        thread.Start();
    }
    

    private void delete_bu_click(object sender, RoutedEventArgs e)
    {
        // The selection is copied first because removing rows from Items changes SelectedItems
        // while the loop runs.
        ArrayList? copyList = new ArrayList(fileList.SelectedItems);

        var fileDelete = new FileDelete(); //删除文件工具

        foreach (BadFolderArray folderArray in copyList)
        {
            // A row is removed only when its folder was deleted; otherwise the folder path goes to
            // the lock window on a separate thread, which looks up the programs holding it.
            if (fileDelete.deleteFile(folderArray.path))
            {
                fileList.Items.Remove(folderArray);
            }
            else
            {
                var fileLockWindow = FileLockWindow.getInstance();
                new Thread(() => { fileLockWindow.getPrograms(folderArray.path); }).Start();
            }
        }
    }

    // 列表选择发生改变
    private void FileList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // SelectedIndex is -1 when nothing is selected, so the delete button shows only while at
        // least one row is selected.
        if (fileList.SelectedIndex == -1)
        {
            workPanel.deleteButtonVisible(Visibility.Collapsed);
        }
        else
        {
            workPanel.deleteButtonVisible(Visibility.Visible);
        }
    }


    private void start_bu_right_click(object sender, MouseButtonEventArgs e)
    {
        if (fileList.Items.Count > 0)
        {
            var cuteFile = (CuteFile)fileList.Items[0];
            if (!cuteFile.isSelected)
                fileList.SelectAll();
            else
                fileList.UnselectAll();
        }
    }

    /// <summary>
    /// 根据文件的总数量进行排序操作
    /// </summary>
    private void sort_button_click(object sender, RoutedEventArgs e)
    {
        // Sorts by size, largest first, e.g. 5 MB, 20 MB and 1 MB become 20 MB, 5 MB and 1 MB.
        // Items that are not BadFolderArray are left out of the rebuilt list.
        var sortList = fileList.Items.OfType<BadFolderArray>().OrderByDescending(f => f.size).ToList();
        fileList.Items.Clear();
        foreach (var file in sortList)
        {
            fileList.Items.Add(file);
        }
    }
}
