using System.Threading;
using System.Windows;
using DirCleaner.ui;
using DirCleaner.utils;

namespace DirCleaner.pages;

public partial class SettingPage : AbstractPage
{
    private static SettingPage _settingPage;

    public static SettingPage getInstance()
    {
        return _settingPage ??= new SettingPage();
    }

    public SettingPage()
    {
        InitializeComponent();
        locateDirPreference.PreferenceClick(locate_dir_click);
    }

    /// <summary>
    /// Locates the rules saved without a path, off the UI thread, and says when it is done.
    /// </summary>
    private void locate_dir_click(object sender, RoutedEventArgs e)
    {
        new Thread(() =>
        {
            new TaskLoad().LocateDir();
            Dispatcher.Invoke(() => new ToolTipWindow("规则路径匹配完成").Show());
        }).Start();
    }
}
