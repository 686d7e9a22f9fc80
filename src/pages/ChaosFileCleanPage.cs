/*
 * Finds files ending in .log, .tmp or .temp among the paths the file scanner collects, lists them,
 * and deletes the ones the user selects. startSearch clears the list and counters, then starts
 * getFiles on a worker thread. getFiles posts one addFile message per existing matching file and a
 * final scanDone, and handleMessage applies them on the UI thread. When _fastCleanCallBack is set,
 * it receives the number of files found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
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

public partial class ChaosFileCleanPage
{
    
    // 所有文件的总大小
    private long all_size;
    private long all_count;

    /// <summary>
    /// Optional listener that receives the file count once a scan ends.
    /// </summary>
    public FastCleanCallBack _fastCleanCallBack;

    private static ChaosFileCleanPage _chaosFileCleanPage;

    public override void handleMessage(Message message)
    {
        if (message.what == (int)Status.addFile)
        {
            Dispatcher.Invoke(() => { fileList.Items.Add(message.data); });
        }
        else if (message.what == (int)Status.scanDone)
        {
            Dispatcher.Invoke(() =>
            {
                workPanel.progressBarVisible(Visibility.Collapsed);
                workPanel.toolPanelVisible(Visibility.Visible);
            });
        }
    }

    public static ChaosFileCleanPage getInstance()
    {
        if (_chaosFileCleanPage == null)
        {
            _chaosFileCleanPage = new ChaosFileCleanPage();
        }

        return _chaosFileCleanPage;
    }

    public ChaosFileCleanPage()
    {
        InitializeComponent();
        initView();
    }

    private void initView()
    {
        workPanel.startClick(start_bu_click);
        workPanel.deleteClick(delete_bu_click);
        workPanel.bindListView(fileList);
    }

    /// <summary>
    /// Reads every path list in FileScanner.fileString, after initFileSystem has run on the same
    /// scanner.
    /// </summary>
    private void getFiles()
    {
        Dispatcher.Invoke(() =>
        {
            workPanel.progressBarVisible(Visibility.Visible);
        });

        FileScanner fileScanner = new FileScanner();
        fileScanner.initFileSystem();

        foreach (IEnumerable<string> files in FileScanner.fileString.Values)
        {
            foreach (var path in files)
            {
                // The suffix match is case-sensitive, so only lowercase extensions pass: app.log
                // matches, APP.LOG does not.
                if (!path.EndsWith(".log") && !path.EndsWith(".tmp") && !path.EndsWith(".temp")) continue;

                CuteFile cuteFile = new CuteFile();
                FileInfo fileInfo = new FileInfo(path);
                // Paths that no longer exist are skipped and not counted.
                if (fileInfo.Exists)
                {
                    cuteFile.Name = fileInfo.Name;
                    cuteFile.Path = path;
                    // Date holds the milliseconds between the last write time and 1970-01-01, as
                    // text; a write at 1970-01-02 00:00 gives 86400000.
                    cuteFile.Date = fileInfo.LastWriteTime.Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds
                                        .ToString();
                    cuteFile.Size = fileInfo.Length;

                    // Both totals grow here, but only all_count is passed to the callback.
                    all_size += fileInfo.Length;
                    all_count++;
                    Message message = new Message();
                    message.what = (int)Status.addFile;
                    message.data = cuteFile;
                    sendMessage(message);
                }
            }
        }


        sendEmptyMessage((int)Status.scanDone);
        
        if (_fastCleanCallBack != null)
        {
            this._fastCleanCallBack.onFinish(0, all_count);
        }
    }

    private void itemRightClick(object sender, MouseButtonEventArgs e)
    {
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
        // Resetting the list and both counters before the thread starts keeps an earlier scan's
        // results out of this one.
        fileList.Items.Clear();
        all_size = 0;
        all_count = 0;

        workPanel.startButtonVisible(Visibility.Collapsed);
        Thread thread = new Thread(getFiles);
        thread.Start();
    }

    private void delete_bu_click(object sender, RoutedEventArgs e)
    {
        // The selection is copied so that removing rows inside the loop does not change the
        // collection being enumerated.
        ArrayList? copyList = new ArrayList(fileList.SelectedItems);

        var fileDelete = new FileDelete(); //删除文件工具

        foreach (CuteFile cuteFile in copyList)
        {
            // A row stays when deletion fails; the lock window then looks up the programs holding
            // the file, here on the UI thread.
            if (fileDelete.deleteFile(cuteFile.Path))
            {
                fileList.Items.Remove(cuteFile);
            }
            else
            {
                var fileLockWindow = FileLockWindow.getInstance();
                fileLockWindow.getPrograms(cuteFile.Path);
            }
        }
    }

    // 列表选择发生改变
    private void FileList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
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
            CuteFile? cuteFile = (CuteFile)fileList.Items[0];
            if (!cuteFile.isSelected)
                fileList.SelectAll();
            else
                fileList.UnselectAll();
        }
    }
}
