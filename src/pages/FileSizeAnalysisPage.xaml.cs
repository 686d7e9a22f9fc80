/*
 * Drive picker for the size analysis. Choosing a fixed drive scans it with FileScanner on a new
 * thread, then code 1 creates a fresh FileSizeAnalysisListView and sorts the given folder on
 * another thread. When that view calls sortFinish, code 2 hides the progress bar and shows the
 * list in frameContainer. navigate from the list reuses code 1, so each opened subfolder gets its
 * own list view.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using DirCleaner.handler;
using DirCleaner.utils;
using ComboBox = System.Windows.Controls.ComboBox;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;
using MenuItem = System.Windows.Controls.MenuItem;

namespace DirCleaner.pages;

/// <summary>
/// FileSizeAnalysisPage.xaml 的交互逻辑
/// </summary>
public partial class FileSizeAnalysisPage : AbstractPage, FileSizeAnalysisListView.PageNavigate
{
    /// <summary>
    /// Holds only fixed drives, in the same order as cbItems, so a combo index maps straight to a
    /// drive.
    /// </summary>
    private DriveInfo[] driveInfos;

    public ObservableCollection<ComboBoxItem> cbItems { set; get; }

    public ComboBoxItem SelectedcbItem { get; set; }

    FileSizeAnalysisListView fileSizeAnalysisListView;

    public override void handleMessage(Message message)
    {
        if (message.what == 0) //开始查找
        {
            Dispatcher.Invoke(new Action(() => { progressbar.Visibility = Visibility.Visible; }));
            return;
        }

        if (message.what == 1) //查找完成，开始分析
        {
            Dispatcher.Invoke(delegate
            {
                progressbar.Visibility = Visibility.Visible;
                fileSizeAnalysisListView = new FileSizeAnalysisListView();
                // sortDirs runs off the UI thread; the view is shown later by code 2.
                new Thread(() => fileSizeAnalysisListView.sortDirs((string)message.data)).Start();
                fileSizeAnalysisListView.pageNavigate = this;
            });
            return;
        }

        if (message.what == 2) //分析完成,显示列表
        {
            Dispatcher.Invoke(() =>
            {
                progressbar.Visibility = Visibility.Hidden;
                frameContainer.Navigate(fileSizeAnalysisListView);
            });
            return;
        }
    }

    public FileSizeAnalysisPage()
    {
        InitializeComponent();
        initView();
    }

    public void initView()
    {
        driveInfos = DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed).ToArray();
        cbItems = new ObservableCollection<ComboBoxItem>();
        foreach (DriveInfo driveInfo in driveInfos)
        {
            if (driveInfo.DriveType == DriveType.Fixed)
            {
                var cbItem = new ComboBoxItem();
                cbItem.Content = driveInfo.Name + "(" + driveInfo.VolumeLabel + ")";
                cbItems.Add(cbItem);
            }
        }

        dirCombo.ItemsSource = cbItems;
    }

    private void DirCombo_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The selected index picks the drive name, from which initDiskMTF builds a new DriveInfo
        // on a worker thread after code 0 shows the progress bar.
        var diskId = driveInfos[dirCombo.SelectedIndex].Name;
        sendEmptyMessage(0);
        Thread thread = new Thread(() => { initDiskMTF(new DriveInfo(diskId)); });
        thread.Start();
    }

    private void initDiskMTF(DriveInfo driveInfo)
    {
        // The whole scan runs on this worker thread before code 1 is sent with the drive root as
        // the folder to sort.
        new FileScanner().initFileSystem(driveInfo);
        Message message = new Message();
        message.what = 1;
        message.data = driveInfo.Name;
        sendMessage(message);
    }

    public void navigate(string path)
    {
        Message message = new Message();
        message.what = 1;
        message.data = path;
        sendMessage(message);
    }

    public void sortFinish()
    {
        sendEmptyMessage(2);
    }

    private void navigate_back(object sender, RoutedEventArgs e)
    {
        // Goes back only when the navigation journal has an earlier entry.
        if (this.NavigationService.CanGoBack)
        {
            this.NavigationService.GoBack();
        }
    }
}
