using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DirCleaner.arrays;
using DirCleaner.handler;
using DirCleaner.ui;
using DirCleaner.utils;
using DirCleaner.windows;
using Prompt = System.Windows.Forms.MessageBox;

namespace DirCleaner.pages
{
    public partial class BadFolderPage : AbstractPage
    {
        private FileProvider fileProvider = new FileProvider();
        private long all_size;
        private long all_count;

        public FastCleanCallBack _fastCleanCallBack;
        private static BadFolderPage _badFolderCleanPage;

        public BadFolderPage()
        {
            InitializeComponent();
            initView();
        }

        public override void handleMessage(Message message)
        {
            if (message.what == (int)Status.addFile)
                Dispatcher.Invoke(() => fileList.Items.Add(message.data));
            else if (message.what == (int)Status.scanDone)
                Dispatcher.Invoke(delegate
                {
                    workPanel.progressBarVisible(Visibility.Collapsed);
                    workPanel.toolPanelVisible(Visibility.Visible);
                });
        }

        private void initView()
        {
            workPanel.bindListView(fileList);
            workPanel.startClick(start_bu_click);
            workPanel.deleteClick(delete_bu_click);
            workPanel.sortClick(sort_button_click);
        }

        public static BadFolderPage getInstance()
        {
            if (_badFolderCleanPage == null) _badFolderCleanPage = new BadFolderPage();
            return _badFolderCleanPage;
        }

        /// <summary>
        /// Walks the tree depth-first and joins names into a full path. A node whose lowercased
        /// full path matches a junk pattern is reported as one entry, and its children are not
        /// visited. Otherwise every child is searched.
        /// </summary>
        private void getFolders(FileTreeNode fileTreeNode, string parentPath)
        {
            // Root nodes are passed a null parent, so their name starts the path. For example,
            // parent "a\b" and node "c" give "a\b\c".
            var text = parentPath == null ? fileTreeNode.nodeName : parentPath + "\\" + fileTreeNode.nodeName;
            var s = text.ToLower();
            if (s.EndsWith("update") || s.EndsWith("cache")
                                     || s.EndsWith("cache")
                                     || s.EndsWith("updater")
                                     || s.Equals("log")
                                     || s.Equals("logs")
                                     || s.Contains("temp")
                                     || s.StartsWith("crashreport")
                                     || s.StartsWith("squirreltemp")
                                     || s.Equals("crashdump"))
            {
                // Only existing directories are listed. A matching path that is missing or is a
                // file ends this branch without looking at its children.
                if (!Directory.Exists(s))
                {
                    return;
                }

                var folderInfo = new DirectoryInfo(text);
                var folderArray = new BadFolderArray();
                folderArray.name = folderInfo.Name;
                folderArray.path = text;
                folderArray.icon = "/icons/ic_folder.png";
                folderArray.size = fileProvider.getDirSpaceMTF(text);
                // The program icon replaces the default folder icon set just above.
                folderArray.icon = ProgramUtil.getFolderProgramIcon(text);
                var name = folderArray.name.ToLower();
                // These checks all run in order, so the last one that matches sets the
                // description. For example, "templogs" gets the temp text because that check runs
                // after the log check.
                if (name.EndsWith("update") || name.EndsWith("updater")) folderArray.description = "更新文件";
                if (name.EndsWith("cache")) folderArray.description = "缓存文件";
                if (name.Contains("log")) folderArray.description = "日志文件";
                if (name.Contains("temp")) folderArray.description = "临时文件";
                if (name.StartsWith("crashreport")) folderArray.description = "崩溃记录";
                if (name.Equals("crashdump")) folderArray.description = "崩溃记录";
                if (name.StartsWith("squirreltemp")) folderArray.description = "临时文件";
                // Grows on the scanning thread and is reset to 0 by startSearch before each run.
                all_size = all_size + folderArray.size;

                // This runs on a worker thread, so the row is posted as a message and added to the
                // list by handleMessage through the Dispatcher.
                var message = new Message();
                message.what = (int)Status.addFile;
                message.data = folderArray;
                sendMessage(message);
            }
            else
            {
                foreach (var node in fileTreeNode.childNodes.Values.ToList())
                    getFolders(node, text);
            }
        }

        /// <summary>
        /// Runs on the thread started by startSearch. It touches the UI only through Dispatcher
        /// calls or messages.
        /// </summary>
        private void getFiles()
        {
            Dispatcher.Invoke(delegate { workPanel.progressBarVisible(Visibility.Visible); });

            var fileScanner = new FileScanner();
            fileScanner.initFileSystem();
            foreach (var fileTreeNode in FileStoreSystem.rootNodes.Values)
                getFolders(fileTreeNode, null);

            sendEmptyMessage((int)Status.scanDone);
            // Unlike the big-file page, this callback gets the total size in bytes, not a count.
            if (_fastCleanCallBack != null) _fastCleanCallBack.onFinish((int)IndexType.badFolder, all_size);
        }

        private void itemRightClick(object sender, MouseButtonEventArgs e)
        {
            var cuteFile = ((ListViewItem)sender).Content as BadFolderArray;
            var path = cuteFile.path;
            // Starting a folder path opens it through the shell.
            System.Diagnostics.Process.Start(path);
        }

        private void start_bu_click(object sender, RoutedEventArgs e)
        {
            startSearch();
        }

        public void startSearch()
        {
            fileList.Items.Clear();
            all_size = 0;
            workPanel.startButtonVisible(Visibility.Collapsed);
            new Thread(getFiles).Start();
        }

        private void delete_bu_click(object sender, RoutedEventArgs e)
        {
            // Copied because removing items from the list changes SelectedItems during the loop.
            var items = new ArrayList(fileList.SelectedItems);
            var fileNewDelete = new FileDelete();
            foreach (BadFolderArray item in items)
                if (fileNewDelete.deleteFile(item.path))
                {
                    fileList.Items.Remove(item);
                }
                else
                {
                    // A row that fails to delete stays in the list. The lookup of programs that
                    // lock it runs on its own thread.
                    var fileLockWindow = FileLockWindow.getInstance();
                    new Thread(() => { fileLockWindow.getPrograms(item.path); }).Start();
                }
        }

        private void FileList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (fileList.SelectedIndex == -1)
                workPanel.deleteButtonVisible(Visibility.Collapsed);
            else
                workPanel.deleteButtonVisible(Visibility.Visible);
        }

        private void start_bu_right_click(object sender, MouseButtonEventArgs e)
        {
            if (fileList.Items.Count > 0)
            {
                if (!((CuteFile)fileList.Items[0]).isSelected)
                    fileList.SelectAll();
                else
                    fileList.UnselectAll();
            }
        }

        private void sort_button_click(object sender, RoutedEventArgs e)
        {
            // Items are filled directly rather than through an ItemsSource, so sorting means
            // rebuilding the list largest first.
            var warnings = fileList.Items.OfType<BadFolderArray>().ToList().OrderByDescending(f => f.size)
                .ToList();
            fileList.Items.Clear();
            foreach (var warn in warnings) fileList.Items.Add(warn);
        }

        /// <summary>
        /// A row in the folder list. size is a field, and WPF bindings can only target properties,
        /// so sizeText exposes it in formatted form.
        /// </summary>
        public class BadFolderArray
        {
            public string name { get; set; }
            public string path { get; set; }
            public string description { get; set; }
            public string icon { get; set; }
            public long size;

            public string sizeText
            {
                get { return FileSize.FileSizeConvertString(size); }
            }
        }
    }
}
