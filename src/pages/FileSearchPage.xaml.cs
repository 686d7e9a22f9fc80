/*
 * Searches for files matching fileName on a worker thread and shows each result as it arrives.
 * SearchFile calls onFile for each result and onEnd when it is done; both marshal their work to
 * the UI thread. Right-clicking a row rebinds the context menu's first item so that it opens
 * Explorer at that file.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DirCleaner.arrays;
using DirCleaner.utils;

namespace DirCleaner.pages;

public partial class FileSearchPage : Page, FileCallBack
{
    public string fileName;

    private RoutedEventHandler? openLocationHandler;
    
    public FileSearchPage(string fileName)
    {
        this.fileName = fileName;
        InitializeComponent();
        initData();
    }

    public void initData()
    {
        ProgressBarUserControl.Visibility = Visibility.Visible;
        System.Threading.Thread thread = new System.Threading.Thread(searchFile);
        thread.Start();
    }

    public void searchFile()
    {
        SearchFile searchFile = new SearchFile();
        searchFile.getFiles(fileName, this);
    }

    public void onFile(CuteFile cuteFile)
    {
        this.Dispatcher.Invoke(new Action(() => { fileList.Items.Add(cuteFile); }));
    }

    public void onEnd(object data)
    {
        this.Dispatcher.Invoke(
            new Action(() => { ProgressBarUserControl.Visibility = Visibility.Collapsed; }));
    }

    /// <summary>
    /// 右键事件得操作
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void listItemRightClick(object sender, MouseButtonEventArgs e)
    {
        var menuItem = (MenuItem)fileList.ContextMenu.Items[0]; //打开文件位置
        var listViewItem = (ListViewItem)(sender);
        var fileItem = (CuteFile)listViewItem.Content;
        // The previous handler is removed first, so the menu item opens only the last
        // right-clicked file and not every file clicked before it.
        if (openLocationHandler != null)
        {
            menuItem.Click -= openLocationHandler;
        }

        openLocationHandler = (s, r) =>
        {
            var path = fileItem.Path;
            // The /select argument makes Explorer open the containing folder with the file
            // highlighted.
            ProcessStartInfo startInfo = new ProcessStartInfo("explorer.exe")
            {
                Arguments = "/select,\"" + path + "\""
            };
            System.Diagnostics.Process.Start(startInfo);
        };
        menuItem.Click += openLocationHandler;
    }
}
