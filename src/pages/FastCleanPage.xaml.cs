/*
 * Shows the quick-clean screen: stored file and folder counts, a live strip of coloured squares
 * for file changes on fixed drives, and two progress bars for the searches the start button
 * launches. Search pages report back through onFinish, and FileSystemWatcher events arrive on pool
 * threads through OnChanged. Both wrap their results in Message codes. handleMessage then changes
 * controls inside Dispatcher.Invoke. The constructor runs InitializeComponent before initView and
 * initData, so the named controls exist before counts are written and watchers start.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DirCleaner.datas;
using DirCleaner.files;
using DirCleaner.handler;
using DirCleaner.ui;
using DirCleaner.utils;
using ComboBox = System.Windows.Controls.ComboBox;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;
using MenuItem = System.Windows.Controls.MenuItem;
namespace DirCleaner.pages;

/// <summary>
/// FastCleanPage.xaml 的交互逻辑
/// </summary>
public partial class FastCleanPage : AbstractPage, FastCleanCallBack
{
    /// <summary>
    /// Created in initData after the watchers start; start_clean_click and progressBarVisible both
    /// depend on it being set.
    /// </summary>
    private ViewAnimationUtil viewAnimationUtil;

    public event EventHandler navigatePageClick;

    /// <summary>
    /// Code 0 sets the file count text and 1 adds a change square. Codes 11 and 12 show a cleaned
    /// size and hide the matching progress bar, and 10 is accepted with no action. For 11 and 12
    /// the data must be a boxed long, since unboxing a boxed int throws InvalidCastException.
    /// </summary>
    public override void handleMessage(Message message)
    {
        if (message.what == 0)
        {
            Dispatcher.Invoke(new Action(() => { fileCount_text.Text = message.data?.ToString() ?? ""; }));
        }
        else if (message.what == 1)
        {
            diskFileWatchPanel((int)message.data);
        }
        else if (message.what == 10)
        {
        }
        else if (message.what == 11)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                formalClean_text.Text = FileSize.FileSizeConvertString((long)message.data);
                formalClean_text.Visibility = Visibility.Visible;
                progressBarVisible(formal_clean_progressbar, false);
            }));
        }
        else if (message.what == 12) //错误文件夹
        {
            Dispatcher.Invoke(new Action(() =>
            {
                badFolderClean_text.Text = FileSize.FileSizeConvertString((long)message.data);
                badFolderClean_text.Visibility = Visibility.Visible;
                progressBarVisible(badFolder_clean_progressbar, false);
            }));
        }
    }
    public FastCleanPage()
    {
        InitializeComponent();
        initView();
        initData();
    }

    private void initData()
    {
        FormalClean.getInstance();
        ChaosFileClean.getInstance();
        watch();
        viewAnimationUtil = new ViewAnimationUtil();
    }

    //磁盘文件增加动效
    private void diskFileWatchPanel(int type)
    {
        Dispatcher.Invoke(new Action(() =>
        {
            Border targetBorder = new Border();
            //删除 1 其他 0
            if (type == 1)
            {
                targetBorder.Background = (Brush)new BrushConverter().ConvertFromString("#EF9A9A");
            }
            else
            {
                targetBorder.Background = (Brush)new BrushConverter().ConvertFromString("#A5D6A7");
            }

            targetBorder.Width = 10;
            targetBorder.Height = 10;
            targetBorder.Margin = new Thickness(0.3, 0.3, 0.3, 0.3);
            newFile_panel.Children.Add(targetBorder);
            if (newFile_panel.Children.Count > 100)
            {
                newFile_panel.Children.Clear();
            }
        }));
    }

    private void searchChaosFile()
    {
        var chaosFileCleanPage = ChaosFileCleanPage.getInstance();
        chaosFileCleanPage._fastCleanCallBack = this;
        chaosFileCleanPage.startSearch();
    }

    private void searchFormalClean()
    {
        FormalCleanPage formalCleanPage = FormalCleanPage.getInstance();
        formalCleanPage._fastSearchCallBack = this;
        formalCleanPage.startSearch();
    }

    private void searchBadFolderClean()
    {
        var badFolderPage = BadFolderPage.getInstance();
        badFolderPage._fastCleanCallBack = this;
        badFolderPage.startSearch();
    }

    /// <summary>
    /// Only fixed drives get a watcher, each covering the whole drive recursively. Changed and
    /// Deleted share OnChanged, while Created and Renamed have no handler.
    /// </summary>
    private void watch()
    {
        //监听磁盘文件变化
        foreach (var driveInfo in DriveInfo.GetDrives())
        {
            if (driveInfo.DriveType == DriveType.Fixed)
            {
                var fileSystemWatcher = new FileSystemWatcher
                {
                    Path = driveInfo.Name,
                    NotifyFilter = NotifyFilters.FileName
                                   | NotifyFilters.LastWrite
                                   | NotifyFilters.CreationTime,
                    Filter = "*.*",
                    IncludeSubdirectories = true
                };
                fileSystemWatcher.Changed += OnChanged;
                fileSystemWatcher.Deleted += OnChanged;
                fileSystemWatcher.EnableRaisingEvents = true;
            }
        }
    }

    /// <summary>
    /// Runs on a watcher thread for each change or deletion and maps the change type to 1 (deleted)
    /// or 0 before sending code 1.
    /// </summary>
    private void OnChanged(object source, FileSystemEventArgs e)
    {
        Message message = new Message();
        message.what = 1;
        message.data = e.ChangeType == WatcherChangeTypes.Deleted ? 1 : 0;
        sendMessage(message);
    }

    public void initView()
    {
        // The casts need the stored values to be boxed longs; the 0L defaults give 0 on a first
        // run.
        long fileCount = (long)SharedPreferenceData.GetDirCleanerData("file_count", 0L);
        long folderCount = (long)SharedPreferenceData.GetDirCleanerData("folder_count", 0L);
        fileCount_text.Text = fileCount.ToString();
        folderCount_text.Text = folderCount.ToString();
    }

    private void start_clean_click(object sender, RoutedEventArgs e)
    {
        // Slides the clicked button and shows both bars, then starts the formal and bad-folder
        // searches. Each search registers this page as its callback before startSearch.
        viewAnimationUtil.moveAnimation((ContentControl)sender, 0, 200);
        progressBarVisible(formal_clean_progressbar, true);
        progressBarVisible(badFolder_clean_progressbar, true);
        searchFormalClean();
        searchBadFolderClean();
    }

    /// <summary>
    /// Showing sets Visible first so the slide from x 50 to 0 and the growth to 30x30 can be seen;
    /// hiding starts the reverse animations and then collapses the control at once.
    /// </summary>
    private void progressBarVisible(ProgressBarUserControl progressBarUserControl, bool visible)
    {
        if (visible)
        {
            progressBarUserControl.Visibility = Visibility.Visible;
            viewAnimationUtil.moveXAnimation(progressBarUserControl, 50, 0);
            viewAnimationUtil.widthAnimation(progressBarUserControl, 0, 30);
            viewAnimationUtil.heightAnimation(progressBarUserControl, 0, 30);
        }
        else
        {
            viewAnimationUtil.widthAnimation(progressBarUserControl, 30, 0);
            viewAnimationUtil.heightAnimation(progressBarUserControl, 30, 0);
            viewAnimationUtil.moveXAnimation(progressBarUserControl, 0, 50);
            progressBarUserControl.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Renumbers search results into this page's codes: 0 becomes 10 and 1 becomes 11, and other
    /// codes pass unchanged. For example, onFinish(1, 2048L) is sent as code 11, the code that
    /// fills formalClean_text.
    /// </summary>
    public void onFinish(int what, object data)
    {
        Message message = new Message();
        message.data = data;
        message.what = what;
        if (what == 0)
        {
            message.what = 10;
        }
        else if (what == 1)
        {
            message.what = 11;
        }

        sendMessage(message);
    }

    private void navigate_page_click(object sender, RoutedEventArgs e)
    {
        if (navigatePageClick != null) navigatePageClick.Invoke(sender, e);
    }
}
