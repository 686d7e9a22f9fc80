using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DirCleaner.arrays;
using DirCleaner.handler;
using DirCleaner.utils;
using Wpf.Ui.Common;
using Icon = System.Drawing.Icon;
using MessageBox = Wpf.Ui.Controls.MessageBox;

namespace DirCleaner.pages
{
    public partial class BootManagePage : AbstractPage
    {
        /// <summary>
        /// RegistryType 0 means the Run key under LocalMachine and 1 means the one under
        /// CurrentUser. deleteRegistry uses this value to pick the key.
        /// </summary>
        public class BootProgramArray
        {
            public string Name { get; set; }
            public string Path { get; set; }
            public int RegistryType { get; set; }
            public BitmapSource Icon { get; set; }
        }

        public override void handleMessage(Message message)
        {
            if (message.what == 0) programList.Items.Add((BootProgramArray)message.data);
        }

        private static BootManagePage _bootManagePage;

        public BootManagePage()
        {
            InitializeComponent();
            // Entries are read only once, here. Because the page is shared through getInstance,
            // later changes to the Run keys appear only in what the page itself removes.
            GetAllStartupPrograms();
            initView();
        }

        private void initView()
        {  workPanel.startButtonVisible(Visibility.Collapsed);
            workPanel.deleteButtonVisible(Visibility.Visible);
            workPanel.bindListView(programList);
            workPanel.deleteClick(deleteClick);
        }
        

        public static BootManagePage getInstance()
        {
            if (_bootManagePage == null) _bootManagePage = new BootManagePage();
            return _bootManagePage;
        }


        /// <summary>
        /// Reads both Run keys and posts each entry as a message with what = 0. Opening
        /// LocalMachine for writing needs administrator rights. If that key is missing, the method
        /// returns before the CurrentUser key is read.
        /// </summary>
        public List<string> GetAllStartupPrograms()
        {
            var startupPrograms = new List<string>();
            // 打开自启动项所在的注册表节点
            var rkLocal =
                Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                    @"Software\Microsoft\Windows\CurrentVersion\Run", true);
            if (rkLocal == null) return null;
            var LMValueNames = rkLocal.GetValueNames();
            foreach (var valName in LMValueNames)
            {
                var array = new BootProgramArray();
                array.Name = valName;
                array.RegistryType = 0;
                array.Path = getProgramPath(rkLocal.GetValue(valName) as string);
                // An entry whose parsed path is empty is not listed. This includes entries blanked
                // by deleteRegistry.
                if (array.Path.Length > 0)
                {
                    array.Icon = GetProgramIcon(array.Path);
                    sendMessage(0, array);
                }
            }

            var rkCurUser =
                Microsoft.Win32.Registry.CurrentUser
                    .OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run",
                        true);
            if (rkCurUser == null) return null;
            var CUValueNames = rkCurUser.GetValueNames();
            foreach (var valName in CUValueNames)
            {
                var array = new BootProgramArray();
                array.Name = valName;
                array.RegistryType = 1;
                array.Path = getProgramPath(rkCurUser.GetValue(valName) as string);
                if (array.Path.Length > 0)
                {
                    array.Icon = GetProgramIcon(array.Path);
                    sendMessage(0, array);
                }
            }

            return startupPrograms;
        }

        private string getProgramPath(string path)
        {
            // Keeps the text before the first " --" and removes quotes. For example, "C:\p\a.exe"
            // --hidden gives C:\p\a.exe. Other argument styles are left in place.
            return path.Split(new string[] { " --" }, StringSplitOptions.None)[0].Replace("\"", string.Empty);
        }

        private BitmapSource GetProgramIcon(string path)
        {
            try
            {
                // Any failure, such as a path that still carries arguments or a missing file,
                // falls back to the bundled document icon.
                return Imaging.CreateBitmapSourceFromHBitmap(Icon.ExtractAssociatedIcon(path).ToBitmap().GetHbitmap(),
                    IntPtr.Zero, Int32Rect.Empty,
                    BitmapSizeOptions
                        .FromEmptyOptions());
            }
            catch (Exception)
            {
                return new BitmapImage(new Uri("/icons/ic_document.png", UriKind.Relative));
            }
        }

        public static List<string> GetAllStartupServices()
        {
            var startupServices = new List<string>();
            var sysServices = System.ServiceProcess.ServiceController.GetServices();
            foreach (System.ServiceProcess.ServiceController sysService in sysServices)
                if (sysService.StartType == System.ServiceProcess.ServiceStartMode.Automatic)
                    startupServices.Add(sysService.ServiceName);
            return startupServices;
        }

        private void deleteClick(object sender, EventArgs args)
        {
           // Without the premium version, only the tooltip changes and nothing is removed.
           if( !new UserDataUtil().checkProVersion()) {
                workPanel.deleteButton.ToolTip = "需要高级版";
                return;
            }
            var items = new ArrayList(programList.SelectedItems);
            // The log stays open for the whole loop so that every change is written, and it is
            // closed afterwards.
            DirCleanerLogUtil.openWriter();
            foreach (BootProgramArray item in items)
            {
                deleteRegistry(item.RegistryType, item.Name);
                programList.Items.Remove(item);
            }

            DirCleanerLogUtil.closeWriter();
        }

        private void deleteRegistry(int registryType, string valueName)
        {
            Microsoft.Win32.RegistryKey rk;
            // Any type other than 0 goes to the CurrentUser key.
            if (registryType == 0)
            {
                rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                    @"Software\Microsoft\Windows\CurrentVersion\Run", true);
            }
            else
            {
                rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(
                    @"Software\Microsoft\Windows\CurrentVersion\Run", true);
            }

            // The value is set to an empty string instead of being removed, so the name stays in
            // the key. On the next load it parses to an empty path and is skipped.
            rk.SetValue(valueName, "");
            DirCleanerLogUtil.writeLine(rk.Name + ":" + valueName);
        }

        private void ListOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
       
        }
    }
}
