/*
 * Scans the file system on a background thread for files of at least 200 MB and lists them in a
 * page where the user can sort, select, reveal or delete them. startSearch resets the totals and
 * runs getFiles on a new thread. getFiles sends one addFile message per match and then scanDone,
 * and handleMessage applies both to the UI through Dispatcher.Invoke. The totals all_size and
 * all_count are written by the scan thread and reset only by startSearch.
 */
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

namespace DirCleaner.pages
{
    public partial class BigFilePage : AbstractPage
    {
        private FileProvider fileProvider = new FileProvider();
        /// <summary>
        /// Running totals for the current scan, zeroed in startSearch before the worker thread
        /// starts.
        /// </summary>
        private long all_size;
        private long all_count;

        public FastCleanCallBack _fastCleanCallBack;
        /// <summary>
        /// Created on the first getInstance call; the constructor is public, so other instances can
        /// still be made.
        /// </summary>
        private static BigFilePage _bigFileCleanPage;
        public BigFilePage()
        {
            InitializeComponent();
            initView();
        }

        public override void handleMessage(Message message)
        {
            // Messages can arrive from the scan thread, so each branch marshals to the UI thread;
            // other Status values are ignored.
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

        public static BigFilePage getInstance()
        {
            if (_bigFileCleanPage == null) _bigFileCleanPage = new BigFilePage();
            return _bigFileCleanPage;
        }

        private void getFiles()
        {
            // getFiles runs on a worker thread, so UI changes go through the Dispatcher.
            Dispatcher.Invoke(delegate { workPanel.progressBarVisible(Visibility.Visible); });

            var fileScanner = new FileScanner();
            fileScanner.initFileSystem();
          foreach (var items in FileScanner.fileString.Values)
            foreach (var item in items)
            {
                var cuteFile = new CuteFile();
                var file = new FileInfo(item);
                // The threshold is 200 × 1024 × 1024 = 209,715,200 bytes; paths that no longer
                // exist are skipped.
                if (file.Exists && file.Length >= 200 * 1024 * 1024)
                {
                    cuteFile.Name = file.Name;
                    cuteFile.Path = item;
                    // Stored as local last-write time in milliseconds since 1970-01-01, as a
                    // string; a write time one day after that gives "86400000".
                    cuteFile.Date = file.LastWriteTime.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds.ToString();
                    cuteFile.Size = file.Length;
                    all_size += file.Length;
                    all_count ++;
                
                    var message = new Message();
                    message.what = (int)Status.addFile;
                    message.data = cuteFile;
                    sendMessage(message);
                }
            }
            sendEmptyMessage((int)Status.scanDone);
            // Runs after scanDone is queued and reports only the match count, not the size.
            if (_fastCleanCallBack != null) _fastCleanCallBack.onFinish((int)IndexType.bigFile, all_count);
        }
        
        private void itemRightClick(object sender, MouseButtonEventArgs e)
        {
            var cuteFile = ((ListViewItem)sender).Content as CuteFile;
            var path = cuteFile.Path;
            // /select opens the containing folder with the file highlighted; the quotes keep paths
            // with spaces intact.
            System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + path + "\"");
        }

        private void start_bu_click(object sender, RoutedEventArgs e)
        {
            startSearch();
        }

        public void startSearch()
        {
            fileList.Items.Clear();
            all_size = 0;
            all_count = 0;
            workPanel.startButtonVisible(Visibility.Collapsed);
            new Thread(getFiles).Start();
        }

        private void delete_bu_click(object sender, RoutedEventArgs e)
        {
            // Copied first because removing items from the list changes SelectedItems during the
            // loop.
            var items = new ArrayList(fileList.SelectedItems);
            var fileDelete = new FileDelete();
            foreach (CuteFile item in items)
                if (fileDelete.deleteFile(item.Path))
                {
                    fileList.Items.Remove(item);
                }
                else
                {
                    var fileLockWindow = FileLockWindow.getInstance();
                    // A file that fails to delete stays in the list, and its locking programs are
                    // looked up on a separate thread.
                    new Thread(() => { fileLockWindow.getPrograms(item.Path); }).Start();
                }
        }

        private void FileList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected.
            if (fileList.SelectedIndex == -1)
                workPanel.deleteButtonVisible(Visibility.Collapsed);
            else
                workPanel.deleteButtonVisible(Visibility.Visible);
        }

        private void start_bu_right_click(object sender, MouseButtonEventArgs e)
        {
            if (fileList.Items.Count > 0)
            {
                // The first item's isSelected decides whether to select or clear every item.
                if (!((CuteFile)fileList.Items[0]).isSelected)
                    fileList.SelectAll();
                else
                    fileList.UnselectAll();
            }
        }

        private void sort_button_click(object sender, RoutedEventArgs e)
        {
            // The list is filled through Items directly, so sorting rebuilds it largest first;
            // clearing also drops the current selection.
            var sortList = fileList.Items.OfType<CuteFile>().OrderByDescending(f => f.Size).ToList();
            fileList.Items.Clear();
            foreach (var file in sortList) fileList.Items.Add(file);
        }
    }
}
