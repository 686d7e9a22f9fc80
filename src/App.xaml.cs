/*
 * Keeps the application to a single running copy. At startup, IsRunning looks for another process
 * with the same name and the same executable path, brings that process's main window to the front,
 * and reports true so that this copy shuts itself down.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using DirCleaner.utils;

namespace DirCleaner
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        [DllImport("user32")]
        private static extern int SetForegroundWindow(IntPtr hwnd);

        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        protected override void OnStartup(StartupEventArgs e)
        {
            // If another copy is found, this one exits at once, and the user sees the window that
            // was already open.
            if (IsRunning()){
                Application.Current.Shutdown();
                return;
            }
        }

        public static bool IsRunning()
        {
            using (Process current = Process.GetCurrentProcess())
            {
                // Matching on the process name alone could also catch an unrelated program with
                // the same name. The executable path check below narrows it to this program.
                foreach (Process process in Process.GetProcessesByName(current.ProcessName))
                {
                    using (process)
                    {
                        // The current process always appears in its own name lookup, so it is
                        // skipped by Id.
                        if (process.Id != current.Id)
                        {
                            if (process.MainModule.FileName == current.MainModule.FileName)
                            {
                                // The existing window is shown and then given focus, in that
                                // order, before reporting the match.
                                ShowWindowAsync(process.MainWindowHandle, 9);
                                SetForegroundWindow(process.MainWindowHandle);
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }
    }
}
