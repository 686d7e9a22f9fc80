/*
 * Finds the processes holding given paths through the Restart Manager: a session is started, the
 * paths registered, and RmGetList called twice, first for the count and then to fill an array of
 * that size. A folder is first expanded to every file below it. The result is shown in one window
 * kept in a static field until it closes, and the processes of selected rows can be killed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace DirCleaner.windows
{
    /// <summary>
    /// Lists the programs that hold a file, or any file inside a folder, found with the Windows
    /// Restart Manager, and ends the selected ones.
    /// </summary>
    public partial class FileLockWindow : Window
    {
        private static FileLockWindow _fileLockWindow;

        public class LockProgram
        {
            public string Name { get; set; }
            public int Id { get; set; }
        }

        public FileLockWindow()
        {
            InitializeComponent();
            // Clearing the field on close makes the next getInstance build a new window, since a
            // closed WPF window cannot be shown again.
            Closed += (s, e) => _fileLockWindow = null;
        }

        public static FileLockWindow getInstance()
        {
            return _fileLockWindow ??= new FileLockWindow();
        }

        /// <summary>
        /// May run on any thread: the lookup runs on the caller's, the window's work on its own.
        /// </summary>
        public void getPrograms(string path)
        {
            // The lookup runs on the caller's thread before Dispatcher.Invoke, so the UI thread
            // waits only for the list update; Invoke returns once that update is done.
            List<LockProgram> programs = findPrograms(Directory.Exists(path) ? folderFiles(path) : new[] { path });
            Dispatcher.Invoke(() =>
            {
                processList.Items.Clear();
                foreach (var program in programs) processList.Items.Add(program);
                Show();
                Activate();
            });
        }

        private static string[] folderFiles(string path)
        {
            try
            {
                // One unreadable folder anywhere in the tree makes GetFiles throw, and the whole
                // result becomes empty.
                return Directory.GetFiles(path, "*", SearchOption.AllDirectories);
            }
            catch (Exception)
            {
                return new string[0];
            }
        }

        private static List<LockProgram> findPrograms(string[] files)
        {
            var programs = new List<LockProgram>();
            // The key buffer needs CCH_RM_SESSION_KEY characters plus the terminating null; with
            // no files, or if the start fails, no session is open and the empty list returns
            // before the try.
            if (files.Length == 0 || RmStartSession(out uint session, 0, new StringBuilder(CCH_RM_SESSION_KEY + 1)) != 0)
                return programs;
            try
            {
                uint needed = 0, count = 0, reasons = 0;
                // A nonzero code means failure; the early return still passes through finally,
                // which ends the session.
                if (RmRegisterResources(session, (uint)files.Length, files, 0, null, 0, null) != 0) return programs;
                // A null array with count 0 asks only for the number needed; ERROR_MORE_DATA means
                // at least one process holds the files, while 0 means none does.
                int result = RmGetList(session, out needed, ref count, null, ref reasons);
                if (result == ERROR_MORE_DATA)
                {
                    var infos = new RM_PROCESS_INFO[needed];
                    // On input count is the array's capacity; on return it is how many entries
                    // were written, which may be fewer, hence the Take.
                    count = needed;
                    // If more processes appeared between the two calls this returns
                    // ERROR_MORE_DATA again and the list stays empty.
                    result = RmGetList(session, out needed, ref count, infos, ref reasons);
                    if (result == 0)
                        programs.AddRange(infos.Take((int)count).Select(info => new LockProgram
                            { Name = info.strAppName, Id = info.Process.dwProcessId }));
                }
            }
            finally
            {
                RmEndSession(session);
            }
            return programs;
        }

        private void end_process_click(object sender, RoutedEventArgs e)
        {
            // Copying the selection first lets rows be removed inside the loop.
            foreach (LockProgram program in new ArrayList(processList.SelectedItems))
            {
                try
                {
                    // Kill ends the process at once, without letting it save its work.
                    Process.GetProcessById(program.Id).Kill();
                    processList.Items.Remove(program);
                }
                catch (Exception)
                {
                    // The process has ended already or may not be ended; its row stays.
                }
            }
        }

        private const int CCH_RM_SESSION_KEY = 32;
        /// <summary>
        /// The Win32 code returned when the caller's buffer is too small.
        /// </summary>
        private const int ERROR_MORE_DATA = 234;

        /// <summary>
        /// Fields are passed in declared order, so the order and sizes must match the native
        /// struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RM_UNIQUE_PROCESS
        {
            public int dwProcessId;
            public ComTypes.FILETIME ProcessStartTime;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct RM_PROCESS_INFO
        {
            public RM_UNIQUE_PROCESS Process;
            /// <summary>
            /// Inline fixed-length UTF-16 buffers of 256 and 64 characters, as the native struct
            /// holds them.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string strAppName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string strServiceShortName;
            public int ApplicationType;
            public uint AppStatus;
            public uint TSSessionId;
            /// <summary>
            /// Marshalled as a 4-byte Win32 BOOL, not as one byte.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)] public bool bRestartable;
        }

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        private static extern int RmStartSession(out uint pSessionHandle, int dwSessionFlags, StringBuilder strSessionKey);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmEndSession(uint pSessionHandle);

        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode)]
        private static extern int RmRegisterResources(uint pSessionHandle, uint nFiles, string[] rgsFilenames,
            uint nApplications, RM_UNIQUE_PROCESS[] rgApplications, uint nServices, string[] rgsServiceNames);

        [DllImport("rstrtmgr.dll")]
        private static extern int RmGetList(uint dwSessionHandle, out uint pnProcInfoNeeded, ref uint pnProcInfo,
            [In, Out] RM_PROCESS_INFO[] rgAffectedApps, ref uint lpdwRebootReasons);
    }
}
