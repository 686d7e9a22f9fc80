/*
 * Lists the programs set to start at logon under the Run keys of HKEY_LOCAL_MACHINE and
 * HKEY_CURRENT_USER, and lets pro-version users disable selected entries. The constructor reads
 * both keys once; each entry with a usable path is posted as message 0, and handleMessage adds it
 * to programList. Disabling an entry blanks its value in the key chosen by RegistryType and logs
 * one line for it, between openWriter and closeWriter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DirCleaner.handler;
using DirCleaner.utils;
using Microsoft.Win32;
using Message = DirCleaner.handler.Message;

namespace DirCleaner.pages;

public partial class BootManagePage
{
    public class BootProgramArray
    {
        public string Name { get; set; } // 显示的名称

        public string Path { get; set; } // 程序文件路径

        /// <summary>
        /// 0 means the LocalMachine Run key and 1 the CurrentUser Run key; deleteRegistry picks the
        /// key to edit from this value.
        /// </summary>
        public int RegistryType { get; set; } //注册表类型

        public BitmapSource Icon { get; set; }
    }

    private static BootManagePage _bootManagePage;

    public override void handleMessage(Message message)
    {
        // Only message 0 is handled; its data is a BootProgramArray built in
        // GetAllStartupPrograms.
        if (message.what == 0)
        {
            programList.Items.Add(message.data);
        }
    }

    public BootManagePage()
    {
        InitializeComponent();
        // The registry is read here, before initView, so the list is filled once, when the page is
        // built.
        GetAllStartupPrograms();
        initView();
    }

    private void initView()
    {
        workPanel.startButtonVisible(Visibility.Collapsed);
        workPanel.deleteButtonVisible(Visibility.Visible);
        workPanel.bindListView(programList);
        workPanel.deleteClick(deleteClick);
    }

    public static BootManagePage getInstance()
    {
        if (_bootManagePage == null)
        {
            _bootManagePage = new BootManagePage();
        }

        return _bootManagePage;
    }

    // 获取所有开机启动的程序
    public List<string>? GetAllStartupPrograms()
    {
        // Entries reach the page through sendMessage and are not added to this list, so a
        // completed run returns it empty. Null is returned if either Run key cannot be opened, and
        // a missing LocalMachine key also means the CurrentUser entries are never read.
        List<string> startupPrograms = new List<string>();

        // 获取 LocalMachine 注册表开机启动项
        using RegistryKey? localMachineKey =
            Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
        if (localMachineKey == null)
        {
            return null;
        }

        string[] localPrograms = localMachineKey.GetValueNames();


        foreach (string bootName in localPrograms)
        {
            BootProgramArray bootProgramArray = new BootProgramArray();
            bootProgramArray.Name = bootName;
            bootProgramArray.RegistryType = 0;
            bootProgramArray.Path = getProgramPath((string)localMachineKey.GetValue(bootName));

            // Entries whose cleaned path is empty are skipped and never shown.
            if (bootProgramArray.Path.Length == 0)
            {
                continue;
            }

            bootProgramArray.Icon = GetProgramIcon(bootProgramArray.Path);

            sendMessage(0, bootProgramArray);
        }

        // 获取 CurrentUser 开机启动项
        using RegistryKey? currentUserKey = Registry.CurrentUser
            .OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
        if (currentUserKey == null)
        {
            return null;
        }

        string[] currentUserPrograms = currentUserKey.GetValueNames();

        foreach (string bootName in currentUserPrograms)
        {
            BootProgramArray bootProgramArray = new BootProgramArray();
            bootProgramArray.Name = bootName;
            bootProgramArray.RegistryType = 1;
            bootProgramArray.Path = getProgramPath((string)currentUserKey.GetValue(bootName));

            if (bootProgramArray.Path.Length == 0)
            {
                continue;
            }

            bootProgramArray.Icon = GetProgramIcon(bootProgramArray.Path);

            sendMessage(0, bootProgramArray);
        }

        return startupPrograms;
    }

    /// <summary>
    /// Keeps the text before the first " --" and strips every double quote, e.g. "C:\App\app.exe"
    /// --minimized becomes C:\App\app.exe. A command without " --" keeps any other arguments it
    /// has.
    /// </summary>
    private string getProgramPath(string path)
    {
        string[] array = path.Split(new string[] { " --" }, StringSplitOptions.None);


        return array[0].Replace("\"", string.Empty);
    }

    private BitmapSource GetProgramIcon(string path)
    {
        return ProgramUtil.getProgramIcon(path);
    }

    // 获取所有开机启动的服务
    public static List<string> GetAllStartupServices()
    {
        List<string> startupServices = new List<string>();

        // Collects the names of services whose start type is Automatic; manual and disabled
        // services are left out.
        ServiceController[] serviceControllers = ServiceController.GetServices();
        foreach (ServiceController serviceController in serviceControllers)
        {
            if (serviceController.StartType == ServiceStartMode.Automatic)
            {
                startupServices.Add(serviceController.ServiceName);
            }
        }

        return startupServices;
    }


    /// <summary>
    /// Picks the Run key by registryType (0 gives LocalMachine, any other value gives CurrentUser)
    /// and sets the named value to an empty string instead of removing it. It then logs the key and
    /// value name; deleteClick opens the log writer before calling this.
    /// </summary>
    private void deleteRegistry(int registryType, string valueName)
    {
        RegistryKey registryKey;
        if (registryType == 0)
        {
            registryKey =
                Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
        }
        else
        {
            registryKey =
                Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true);
        }

        registryKey.SetValue(valueName, "");
        DirCleanerLogUtil.writeLine(registryKey.Name + ":" + valueName);
    }

    private void ListOnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
    }

    // 阻止选项
    private void deleteClick(object sender, EventArgs args)
    {
        UserDataUtil userDataUtil = new UserDataUtil();
        // Without the pro version nothing is changed; the delete button's tooltip is set to say
        // why.
        if (!userDataUtil.checkProVersion())
        {
            workPanel.deleteButton.ToolTip = "需要高级版";
            return;
        }

        ArrayList
            copyList = new ArrayList(programList.SelectedItems); //为防止代码无故循环，复制到另一个值---单纯多次枚举此数据集也会导致报错

        // The writer stays open across the loop so that each deleteRegistry call can log, and it
        // is closed once after the last entry.
        DirCleanerLogUtil.openWriter();
        foreach (BootProgramArray bootProgramArray in copyList)
        {
            deleteRegistry(bootProgramArray.RegistryType, bootProgramArray.Name);
            // The row is removed only after its registry value has been blanked.
            programList.Items.Remove(bootProgramArray);
        }

        DirCleanerLogUtil.closeWriter();
    }
}
