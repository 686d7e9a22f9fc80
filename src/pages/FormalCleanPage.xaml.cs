/*
 * Lists the existing directories of the cleanup tasks with their sizes, and lets the user sort
 * them, view their files and delete them. startSearch clears the list and runs searchFile on a new
 * thread. searchFile posts messages through sendMessage, and handleMessage turns them into panel
 * and list updates. Each entry's index is its position in fileLists, which itemRightClick uses to
 * find that entry's files. When the loop ends, a finish message brings back the tool panel and the
 * optional callback gets the total size.
 */
using DirCleaner.arrays;
using DirCleaner.handler;
using DirCleaner.ui;
using DirCleaner.utils;
using DirCleaner.windows;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DirCleaner.pages
{
    public partial class FormalCleanPage : AbstractPage
    {
        /// <summary>
        /// Message codes: ADD_ITEM carries a FormalCleanArray, SEARCH carries a task name, and
        /// SEARCH_FINISH carries no data.
        /// </summary>
        private const int MESSAGE_ADD_ITEM = 0;
        private const int MESSAGE_SEARCH = 1;
        private const int MESSAGE_SEARCH_FINISH = 2;

        /// <summary>
        /// Acts on the messages posted by searchFile according to their what code; any other code
        /// is ignored.
        /// </summary>
        public override void handleMessage(Message message)
        {
            if (message.what == MESSAGE_SEARCH)
            {
                searchPanel.show(message.data.ToString());
            }else if (message.what == MESSAGE_ADD_ITEM)
            {
                
                // Dispatcher.Invoke runs the add on the page's UI thread, because the ListView can
                // only be changed from that thread.
                Dispatcher.Invoke(() => {
                    fileList.Items.Add(message.data);
                });
            }
            else if (message.what == MESSAGE_SEARCH_FINISH)
            {
                searchPanel.miss();
                workPanel.toolPanelVisible(Visibility.Visible);
            }
        }

        /// <summary>
        /// Holds one entry per existing task directory found by the latest search; searchFile
        /// rebuilds it each time.
        /// </summary>
        private List<FormalCleanArray> formalCleanArrays;



        /// <summary>
        /// Holds the file sequences in the same order as the entries, so the entry with index i has
        /// its files at position i. EnumerateFiles is lazy, so the disk is read only when the
        /// detail sheet walks a sequence.
        /// </summary>
        private List<IEnumerable<FileInfo>> fileLists =new List<IEnumerable<FileInfo>>();


        public FormalCleanPage()
        {
            InitializeComponent();
            initView();
        }

        private static FormalCleanPage _formalCleanPage;

        /// <summary>
        /// Creates the shared page on the first call and returns the same instance on every later
        /// call.
        /// </summary>
        public static FormalCleanPage getInstance()
        {
            if (_formalCleanPage == null)
            {
                _formalCleanPage = new FormalCleanPage();
            }
            return _formalCleanPage;
        }


        public void initView()
        {
            workPanel.startClick(start_clean_click);
            workPanel.bindListView(fileList);
            workPanel.sortClick(sort_button_click);
            workPanel.deleteClick(delete_bu_click);
        }

        public void searchFile()
        {
            TaskLoad taskLoad = new TaskLoad();
            List<TaskArray> taskArrays = taskLoad.LoadTask();

            formalCleanArrays = new List<FormalCleanArray>();
            fileLists.Clear();
            // index counts only directories that exist, which keeps it in step with fileLists. For
            // example, if task A has a missing directory and B and C exist, B gets 0 and C gets 1.
            int index = 0;
            long totalSize = 0;
          
            for (int i = 0; i < taskArrays.Count; i++)
                {
                    TaskArray taskArray = taskArrays[i];

                    Message message = new Message();
                    message.what = MESSAGE_SEARCH;
                    message.data = taskArray.Name;
                    sendMessage(message);
                    searchPanel.show(taskArray.Name);


                    // A task with an empty path or a missing directory is skipped, so it gets no
                    // entry and adds nothing to totalSize.
                    if (!string.IsNullOrEmpty(taskArray.Path))
                    {
                        DirectoryInfo directoryInfo = new DirectoryInfo(taskArray.Path);
                        if (directoryInfo.Exists)
                        {
                        IEnumerable<FileInfo> sources= directoryInfo.EnumerateFiles(
                            "*", SearchOption.AllDirectories);

                        fileLists.Add(sources);

                        long size = new FileProvider().getDirSpace(taskArray.Path);
                        FormalCleanArray formalCleanArray = new FormalCleanArray();
                        formalCleanArray.iconPath = taskArray.iconPath;
                        formalCleanArray.Size = size;
                        formalCleanArray.path = taskArray.Path;
                        formalCleanArray.Name = taskArray.Name;
                        formalCleanArray.index = index++;
                        formalCleanArrays.Add(formalCleanArray);
                        formalCleanArray.Notice = taskArray.Notice;
                        totalSize += size;

                            Message message2 = new Message();
                            message2.what = MESSAGE_ADD_ITEM;
                            message2.data = formalCleanArray;

                        sendMessage(message2);

                        }

                    }

                }
          
            
            // Sent once, after every task has been checked.
            sendEmptyMessage(MESSAGE_SEARCH_FINISH);

            if (_fastSearchCallBack != null)
            {
                // Reports 1 and the summed size of all listed directories, but only when a
                // callback has been assigned.
                _fastSearchCallBack.onFinish(1, totalSize);
            }

        }

        private void itemRightClick(object sender, MouseButtonEventArgs e)
        {
            ListViewItem item = (ListViewItem)sender;
            // Uses the entry's stored index rather than its row position, so the lookup still
            // works after the list is sorted.
            var selectedItem = (FormalCleanArray)item.Content;

            int position = selectedItem.index;
     
            fileDetailSheet.clear();
            fileDetailSheet.addItems(fileLists[position]);
            fileDetailSheet.Title.Text = selectedItem.Name;
        }

        private void delete_bu_click(object sender, RoutedEventArgs e)
        {
            // Copies the selection first, because removing items from the list would change
            // SelectedItems while the loop walks it.
            var items = new ArrayList(fileList.SelectedItems);
            foreach (var item in items)
            {
                FormalCleanArray formalCleanArray = (FormalCleanArray)item;

                if (Directory.Exists(formalCleanArray.path))
                {
                    // A directory that is deleted loses its row. Otherwise a background thread
                    // asks FileLockWindow which programs hold the path. fileLists is not shrunk,
                    // so the indexes of the remaining entries stay valid.
                    if (new FileDelete().deleteFile(formalCleanArray.path))
                    {
                        fileList.Items.Remove(item);
                    }
                    else
                    {
                        var fileLockWindow = FileLockWindow.getInstance();
                        Thread thread = new Thread(()=> {
                            fileLockWindow.getPrograms(formalCleanArray.path);
                    });
                        thread.Start();
                    }
                }

            }

        }

        private void FileList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The delete button is shown only while a row is selected.
            if(fileList.SelectedIndex == -1)
            {
                workPanel.deleteButtonVisible(Visibility.Collapsed);
            }
            else
            {
                workPanel.deleteButtonVisible(Visibility.Visible);
            }
        }

        private void start_clean_click(object sender, RoutedEventArgs e)
        {
            startSearch();
        }

        public void startSearch()
        {
            fileList.Items.Clear();
            workPanel.startButtonVisible(Visibility.Collapsed);
            // The search runs on its own thread so the page stays responsive; the start button
            // stays hidden here.
            new Thread(searchFile).Start();
        }


        private void sort_button_click(object sender, RoutedEventArgs e)
        {
            
            List<FormalCleanArray> itemList = fileList.Items.OfType<FormalCleanArray>().ToList();
            // Orders the rows by size, largest first. OrderByDescending is stable, so entries of
            // equal size keep their order, and their indexes do not change.
            var sortedList = itemList.OrderByDescending(f => f.Size).ToList();
            fileList.Items.Clear();
            foreach (var item in sortedList)
            {
                fileList.Items.Add(item);
            }
        }


        /// <summary>
        /// One row of the list; the displayed fields come from the task and the measured size.
        /// </summary>
        public class FormalCleanArray
        {
            public string Name { get; set; }
            public string iconPath
            {
                get
                {
                    // When no icon was set, the generic folder icon is used.
                    if (_iconPath == null)
                    {
                        return "/icons/ic_folder.png";
                    }
                    return _iconPath;
                }
                set
                {
                    _iconPath = value;
                }
            }
            private String _iconPath;

            public long Size;
            public string path;
            public int index;

            public int Notice { get; set; }

            /// <summary>
            /// The size is formatted again on every read, so it follows changes to Size.
            /// </summary>
            public string sizeText => FileSize.FileSizeConvertString(Size);
        }
        


        public FastCleanCallBack _fastSearchCallBack;

    }
}
