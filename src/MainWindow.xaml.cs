/*
 * Hosts the main window as a frame with a side menu. The constructor wires up the search box,
 * loads stored settings and the paid-tier state, and starts a background thread that checks for
 * updates. It then shows the quick-start page, or the welcome window on first use. Menu buttons
 * arrive at NavigationView_OnnavigationItemClick, which creates each page on first use and keeps
 * it in a field so the page's state survives later visits. The update check runs at most once a
 * day. It compares VersionCode with the server's number, downloads two executables, verifies their
 * signatures, starts the updater and exits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DirCleaner.datas;
using DirCleaner.handler;
using DirCleaner.pages;
using DirCleaner.utils;
using Window = System.Windows.Window;
using Newtonsoft.Json;
using Wpf.Ui.Controls;


namespace DirCleaner
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, ProVersionPage.callBack
    {

        /// <summary>
        /// Compared with the "app_version" number in the server's reply. If the server reports 7,
        /// then 6 &lt; 7 and the download path runs. If it reports 6 or less, only the check time
        /// is saved.
        /// </summary>
        private readonly int VersionCode = 6;

        /// <summary>
        /// These page fields start null and are filled lazily by the navigation handler. Later
        /// clicks reuse the same instance instead of building a new page.
        /// </summary>
        private FastCleanPage fastCleanPage;
        private FormalCleanPage formalCleanPage;
        private TaskManagePage taskManagePage;
        private FileSizeAnalysisPage fileSizeAnalysisPage;
        private ChaosFileCleanPage chaosFileCleanPage;
        private UnlockFilePage unlockFilePage;
        private BadFolderPage badFolderPage;
        private SettingPage settingPage;
        
        private ProVersionPage proVersionPage;
        
        private BootManagePage bootManagePage;
        
        private RightMenuPage rightMenuPage;

        public MainWindow()
        {
            // This has to come first, because initView touches search_box and peom, which the XAML
            // creates.
            InitializeComponent();
            // Registered before any other setup, so an exception thrown by the init steps below is
            // still reported in a message box.
            AppDomain.CurrentDomain.UnhandledException += Application_ThreadException;
            initView();
            initData();
            fastCleanPage = new FastCleanPage();
            // The quick-start page can request navigation itself by raising this event. It goes
            // through the same handler as the side menu buttons.
            fastCleanPage.navigatePageClick += NavigationView_OnnavigationItemClick;
            FrameWork.Navigate(fastCleanPage);
            
            // On first use the welcome window is shown and the main window is hidden. The welcome
            // window does not bring the main window back in the code here.
            if ((bool)SharedPreferenceData.GetDirCleanerData("firstUse", true))
            {
                WelcomeWindow welcomeWindow = new WelcomeWindow();
                welcomeWindow.Show();
                this.Hide();
            }
        }

        private void initView()
        {
            this.setSummary(new Peom().PeomGet());
            search_box.KeyDown += sb_keyDown;
        }

        private void initData()
        {
            SharedPreferenceData.InitData();
            // CheckProVersion runs here on the UI thread because it may hide proButton. The update
            // check goes to its own thread because it blocks on network calls.
            new ProgramUtil().initIconsHash();
            CheckProVersion();
            Thread checkVersionThread = new Thread(CheckVersionUpdate);
            checkVersionThread.Start();
        }

        private void sb_keyDown(object sender, KeyEventArgs s)
        {
            // Only the Enter key starts a search. The page is rebuilt for every search, unlike the
            // menu pages.
            if (s.Key == Key.Return)
            {
                var fileSearchPage = new FileSearchPage(search_box.Text);
                FrameWork.Navigate(fileSearchPage);
                funTitle.Text = "文件搜索";
            }
        }

        private void setSummary(string sum)
        {
            peom.Text = sum;
        }
        
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // DragMove is only valid while the left button is down, which is why the button is
                // checked first.
                DragMove();
            }
        }
        
        private void Application_ThreadException(object sender, UnhandledExceptionEventArgs e)
        {
            // This casts the exception object directly; every error ends up in a message box
            // containing the type, the message and the stack trace.
            Exception exception = (Exception)e.ExceptionObject;
            System.Windows.MessageBox.Show($"捕获到未处理异常：{exception.GetType()}\r\n异常信息：{exception.Message}\r\n异常堆栈：{exception.StackTrace}");
        }
        
        // 最小化
        private void min_window(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
        // 最大化
        private void max_window(object sender, RoutedEventArgs e)
        {
        }
        // 关闭按钮
        private void close_window(object sender, RoutedEventArgs e)
        {
                // Drops the static references the file store holds, so the collections below can
                // reclaim that memory before the process ends.
                FileStoreSystem.files = null;
                FileStoreSystem.fileMap = null;
                FileStoreSystem.rootNodes = null;
                // The first collection queues finalizers, the wait lets them run, and the second
                // collection frees whatever they released.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                // This ends the whole process, including the background update thread, rather than
                // only closing this window.
                Environment.Exit(Environment.ExitCode);
        }

        //搜索文本框的动画控制
        private void Search_stack_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Animates the width from its current value to 100 over 200 ms. Starting from
            // search_box.Width lets a half-finished animation continue smoothly instead of
            // jumping.
            DoubleAnimation moveAni = new DoubleAnimation(search_box.Width,100,new Duration(TimeSpan.FromMilliseconds(200)));
            var moveTrans = new TranslateTransform();
            search_box.RenderTransform = moveTrans;
            search_box.BeginAnimation(WidthProperty, moveAni);
        }
        private void Search_stack_OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Collapses the box back to zero width, so it is only visible while the mouse is over
            // it.
            DoubleAnimation moveAni = new DoubleAnimation(search_box.Width, 0, new Duration(TimeSpan.FromMilliseconds(200)));
            var moveTrans = new TranslateTransform();
            search_box.RenderTransform = moveTrans;
            search_box.BeginAnimation(WidthProperty, moveAni);
        }

        /*
         * 切换页面
         */
        private void NavigationView_OnnavigationItemClick(object sender, EventArgs e)
        {
            // 菜单选项的标识
            var button = (System.Windows.Controls.Button)sender;
            // The button's Tag chooses the page. A Tag that matches none of the branches leaves
            // the current page and title unchanged.
            var tag = button.Tag.ToString();

            if (tag.Equals("formalClean"))
            {
                if (formalCleanPage == null)
                {
                    // Some pages are fetched through getInstance and others are built with new.
                    // Either way the field keeps the instance for the next click.
                    formalCleanPage = FormalCleanPage.getInstance();
                }
                FrameWork.Navigate(formalCleanPage);
                funTitle.Text = "常规清理";
            }
            else if (tag.Equals("fastClean"))
            {
                if (fastCleanPage == null)
                {
                    fastCleanPage = new FastCleanPage();
                }
                FrameWork.Navigate(fastCleanPage);
                funTitle.Text = "快速开始";
            }
            else if (tag.Equals("taskManage"))
            {
                if (taskManagePage == null)
                {
                    taskManagePage = new TaskManagePage();
                }
                FrameWork.Navigate(taskManagePage);
                funTitle.Text = "规则管理";
            }
            else if (tag.Equals("filesizeAnalysis"))
            {
                if (fileSizeAnalysisPage == null)
                {
                    fileSizeAnalysisPage = new FileSizeAnalysisPage();
                }
                FrameWork.Navigate(fileSizeAnalysisPage);
                funTitle.Text = "文件大小分析";
            }
            else if (tag.Equals("chaosClean"))
            {
                if (chaosFileCleanPage == null)
                {
                    chaosFileCleanPage = ChaosFileCleanPage.getInstance();
                }
                FrameWork.Navigate(chaosFileCleanPage);
                funTitle.Text = "闲杂文件清理";
            }
            else if (tag.Equals("unlockFile"))
            {
                if (unlockFilePage == null)
                {
                    unlockFilePage = new UnlockFilePage();
                }
                FrameWork.Navigate(unlockFilePage);
                funTitle.Text = "文件占用";
            }
            else if (tag.Equals("badFolder"))
            {
                if (badFolderPage == null)
                {
                    badFolderPage = BadFolderPage.getInstance();
                }
                FrameWork.Navigate(badFolderPage);
                funTitle.Text = "常规文件夹清理";
            }else if (tag.Equals("setting"))
            {
                if (settingPage == null)
                {
                    settingPage = SettingPage.getInstance();
                }
                FrameWork.Navigate(settingPage);
                funTitle.Text = "设置";
            }else if (tag.Equals("bootManage"))
            {
                if (bootManagePage == null)
                {
                    bootManagePage = BootManagePage.getInstance();
                }
                FrameWork.Navigate(bootManagePage);
                funTitle.Text = "启动项管理";
            }else if (tag.Equals("rightMenu"))
            {
                if (rightMenuPage == null)
                {
                    rightMenuPage = RightMenuPage.getInstance();
                }
                FrameWork.Navigate(rightMenuPage);
                funTitle.Text = "右键菜单管理";
            }
        }


        //跳转到高级版入口页
        private void proVersionClick(object sender, RoutedEventArgs e)
        {
            if (proVersionPage == null)
            {
                proVersionPage = new ProVersionPage();
            }
            FrameWork.Navigate(proVersionPage);
            // The callback is set on every visit, not only at creation, so the page always reports
            // back to this window.
            this.proVersionPage.proCallBack = this;
            funTitle.Text = "高级版";
        }

        public void onCallBack(Message message)
        {
            // Only message code 0 is acted on, and its data must be a dictionary that holds a
            // "trade_code" key. Any other code is ignored.
            if (message.what == 0)
            {
                Dictionary<string, string> map = (Dictionary<string, string>) message.data;
                // The code is stored both in the shared preference data and in the application
                // settings. The settings are saved and then reloaded, so later reads see the
                // stored value.
                SharedPreferenceData.SaveDirCleanerData("trade_code", map["trade_code"]);
                Properties.Settings.Default.tradeCode = map["trade_code"];
                Properties.Settings.Default.Save();
                Properties.Settings.Default.Reload();
                // Run again so that proButton is hidden now that the code is saved. Afterwards
                // GoBack leaves the paid-tier page.
                CheckProVersion();
                this.setSummary("桃花潭水深千尺，不及汪伦送我情。");
                FrameWork.GoBack();
            }
        }

        private void CheckProVersion()
        {
            if (new UserDataUtil().checkProVersion())
            {
                proButton.Visibility = Visibility.Collapsed;
            }
        }

        private void CheckVersionUpdate()
        {
            //检查上次检查更新的时间
            long unixTime = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
            // Skips the check if fewer than 86400 seconds have passed since the last one. For
            // example, a last check at 1000 and a current time of 50000 gives 49000 < 86400, so
            // the method returns.
            if ((unixTime - (long)(SharedPreferenceData.GetDirCleanerData("lastCheckUpdate", 0L))) < 24 * 60 * 60)
            {
                return;
            }
            
            var request = (HttpWebRequest)WebRequest.Create(@"http://data.updates.example:9090/getPCVersion");
            request.Method = "GET";
            HttpWebResponse response = null;
            try
            {
                 // A network failure ends the check quietly. lastCheckUpdate is not written, so
                 // the next start tries again.
                 response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                return;
            }
            if (response.StatusCode == HttpStatusCode.OK) {
                Stream resultStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(resultStream, Encoding.GetEncoding("utf-8"));
                string result = reader.ReadToEnd();
                reader.Close();
                resultStream.Close();
                dynamic data;
                try
                {
                    data = JsonConvert.DeserializeObject(result);
                }
                catch (JsonException)
                {
                    return;
                }
                // A reply that is not JSON, or that has no "app_version", also ends the check
                // without saving the time.
                if (data == null || data["app_version"] == null)
                {
                    return;
                }
                if (VersionCode < (int)data["app_version"])
                {
                    try
                    {
                        //检查升级器的exe是否存在，不存在就下载
                        if (!File.Exists("./DirCleanerUpdater.exe"))
                        {
                            // The updater is fetched only when it is missing from the working
                            // directory. The new program file is downloaded on every update.
                            using (WebClient client = new WebClient())
                            {
                                client.DownloadFile("http://data.updates.example:9090/getPCUpdater?name=updater", "./DirCleanerUpdater.exe");
                            }
                        }
                        //下载新的exe文件
                        using (WebClient client = new WebClient())
                        {
                            client.DownloadFile("http://data.updates.example:9090/getPCUpdateExeFile?name=exeFile", "./temp.exe");
                        }
                    }
                    catch (WebException)
                    {
                        return;
                    }
                    // The downloads come over plain HTTP, so neither is run or moved in unless it
                    // carries a valid signature from the publisher that signed this program.
                    if (!SignedLikeThisProgram("./DirCleanerUpdater.exe") || !SignedLikeThisProgram("./temp.exe"))
                    {
                        // Both files are removed when either one fails the check, so a rejected
                        // download never stays in place.
                        File.Delete("./DirCleanerUpdater.exe");
                        File.Delete("./temp.exe");
                        return;
                    }
                    //启动转移旧程序文件的exe
                    new Process {StartInfo = {FileName = "DirCleanerUpdater.exe"}}.Start();
                    Console.WriteLine("Update Finished");
                    // The process exits right after starting the updater, so the time below is not
                    // saved on this path.
                    Environment.Exit(Environment.ExitCode);
                }
                // Reached only when the server's version is not newer, so the 24-hour window
                // starts only after a check that found no update.
                SharedPreferenceData.SaveDirCleanerData("lastCheckUpdate", unixTime);
            }
        }

        private static bool SignedLikeThisProgram(string path)
        {
            // The full path is passed because WinVerifyTrust needs a complete file path. cbStruct
            // must hold the struct's own size.
            var fileInfo = new WinTrustFileInfo { cbStruct = Marshal.SizeOf(typeof(WinTrustFileInfo)), pcwszFilePath = Path.GetFullPath(path) };
            // The file info is copied into unmanaged memory, because WinTrustData refers to it
            // through a raw pointer.
            IntPtr filePointer = Marshal.AllocHGlobal(fileInfo.cbStruct);
            try
            {
                Marshal.StructureToPtr(fileInfo, filePointer, false);
                // No UI, no revocation lookup, one file, no state kept after the call.
                var trustData = new WinTrustData { cbStruct = Marshal.SizeOf(typeof(WinTrustData)), dwUIChoice = 2, dwUnionChoice = 1, pFile = filePointer };
                // WinVerifyTrust returns 0 only for a file whose signature verifies. Any other
                // value rejects the file before its certificate is read.
                if (WinVerifyTrust(new IntPtr(-1), new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE"), ref trustData) != 0)
                {
                    return false;
                }
                // Even a valid signature from a different signer is rejected: the signer subject
                // must equal the subject on the running executable.
                return X509Certificate.CreateFromSignedFile(path).Subject
                    == X509Certificate.CreateFromSignedFile(System.Windows.Forms.Application.ExecutablePath).Subject;
            }
            catch (CryptographicException)
            {
                // CreateFromSignedFile throws this for a file with no signature, which is treated
                // as a failure.
                return false;
            }
            finally
            {
                // StructureToPtr made an unmanaged copy of the path string. DestroyStructure frees
                // that copy before the block itself is freed.
                Marshal.DestroyStructure(filePointer, typeof(WinTrustFileInfo));
                Marshal.FreeHGlobal(filePointer);
            }
        }

        [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
        private static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid actionId, ref WinTrustData data);

        /// <summary>
        /// The fields follow the native order and layout, with strings marshalled as UTF-16. Fields
        /// that are not set stay zero.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustFileInfo
        {
            public int cbStruct;
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        /// <summary>
        /// The field order must match the native structure exactly. cbStruct carries its size, and
        /// fields left at zero take their default behaviour.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            public int cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public int dwUIChoice;
            public int fdwRevocationChecks;
            public int dwUnionChoice;
            public IntPtr pFile;
            public int dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public int dwProvFlags;
            public int dwUIContext;
            public IntPtr pSignatureSettings;
        }
        
    }
}
