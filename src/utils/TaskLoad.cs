/*
 * Keeps TaskArray objects as JSON files in ./tasks, loads them, downloads task lists and fills in
 * each task's folder and icon. LocateDir loads all tasks, snapshots the file index keys, runs one
 * FolderLocateRunnable per task on a thread pool, waits for all and then writes the tasks back, so
 * saving sees the matches. Every write passes IsInsideTasksFolder, so a task name cannot place its
 * file outside ./tasks.
 */
using DirCleaner.arrays;
using DirCleaner.thread;
using DirCleaner.ui;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DirCleaner.utils
{
    public class TaskLoad
    {

        /// <summary>
        /// Deserializes every file in ./tasks, whatever its extension, into one TaskArray; a
        /// missing folder gives an empty list and invalid JSON makes JsonConvert throw.
        /// </summary>
        public List<TaskArray> LoadTask()
        {
            
            String content = null;
            DirectoryInfo taskDirectory = new DirectoryInfo("./tasks/");
            List<TaskArray> taskArrays = new List<TaskArray>();
            if (!taskDirectory.Exists)
            {
                return taskArrays;
            }
            foreach (var taskFile in taskDirectory.EnumerateFiles())
            {
                StreamReader streamReader = new StreamReader(taskFile.FullName);
                content = streamReader.ReadToEnd();
                streamReader.Close();
                TaskArray taskArray = JsonConvert.DeserializeObject<TaskArray>(content);
                taskArrays.Add(taskArray);
            }
            return taskArrays;
        }

        /// <summary>
        /// Snapshot of FileStoreSystem.fileMap keys shared read-only by all runnables of one
        /// LocateDir run, cleared afterwards so the next run takes a fresh one.
        /// </summary>
        private List<String> keys;

        /// <summary>
        /// Each task overwrites ./tasks/&lt;Name&gt;.json, so tasks with the same name leave only
        /// the later one; names leading outside the folder are skipped.
        /// </summary>
        public void saveTasks(List<TaskArray> taskArrays)
        {
            if (!Directory.Exists("./tasks"))
            {
                Directory.CreateDirectory("./tasks");
            }
            foreach (var taskArray in taskArrays)
            {
                if (!IsInsideTasksFolder("./tasks/" + taskArray.Name + ".json"))
                {
                    continue;
                }
                StreamWriter writer = new StreamWriter("./tasks/"+taskArray.Name+".json");
                writer.Write(JsonConvert.SerializeObject(taskArray));
                writer.Flush();
                writer.Close();
            }
        }

        public void saveTask(TaskArray taskArray)
        {
            if (!Directory.Exists("./tasks"))
            {
                Directory.CreateDirectory("./tasks");
            }
            if (!IsInsideTasksFolder("./tasks/" + taskArray.Name + ".json"))
            {
                return;
            }
            StreamWriter writer = new StreamWriter("./tasks/" + taskArray.Name + ".json");
            writer.Write(JsonConvert.SerializeObject(taskArray));
            writer.Flush();
            writer.Close();
        }

        private static bool IsInsideTasksFolder(String filePath)
        {
            // One trailing separator stops a sibling such as ./tasks2/a.json from passing the
            // prefix test; "./tasks/../x.json" resolves outside and is rejected.
            String baseDir = Path.GetFullPath("./tasks").TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            String fullPath = Path.GetFullPath(filePath);
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        public void LocateDir()
        {
            List<TaskArray> taskArrays = LoadTask();
            FileScanner fileScanner = new FileScanner();
            fileScanner.initFileSystem();
            Console.WriteLine(FileScanner.fileString.Count);
            if (keys==null)
            {
                keys = new List<String>(FileStoreSystem.fileMap.Keys);
            }
            Console.WriteLine("Begin match");
            CuteThreadPool cuteThreadPool = new CuteThreadPool();
            for (int i = 0; i < taskArrays.Count; i++)
            {
                FolderLocateRunnable folderLocateRunnable = new FolderLocateRunnable(taskArrays[i], keys);
                cuteThreadPool.submitTask(folderLocateRunnable);
            }
            // Everything is submitted before start, and waitFinish blocks until all runnables end,
            // so saveTasks writes the paths and flags they set.
            cuteThreadPool.start();
            cuteThreadPool.waitFinish();
            Console.WriteLine("finish match");
            keys = null;
            saveTasks(taskArrays);
        }

        /// <summary>
        /// Only tasks without an iconPath change: they get the saved PNG named after AppName when
        /// it exists, else the folder resource; then all tasks are saved.
        /// </summary>
        public void LocateIcon(List<TaskArray> taskArrays , List<ProgramInfo> programInfos)
        {
            foreach (var taskArray in taskArrays)
            {
                if (taskArray.iconPath == null)
                {
                    String iconPath = Application.StartupPath + "\\program_icons\\" + taskArray.AppName + ".png";
                    if (File.Exists(iconPath))
                    {
                        taskArray.iconPath = iconPath;
                    }
                    else
                    {
                        taskArray.iconPath = "/icons/ic_folder.png";
                    }
                }
            }
            saveTasks(taskArrays);
        }

        /// <summary>
        /// Any failure, including an error status, which makes GetResponse throw, shows a short
        /// tooltip window and returns null, so callers must handle null.
        /// </summary>
        public List<TaskArray> tasksGet()
        {
            var request = (HttpWebRequest)WebRequest.Create("http://data.tidyhost.example:9090/pc/getTasks");
            request.Method = "GET";
            try
            {
                var response = (HttpWebResponse)request.GetResponse();
                var stream = response.GetResponseStream();
                var readStream = new StreamReader(stream, System.Text.Encoding.GetEncoding("utf-8"));
                String json = readStream.ReadToEnd();
                readStream.Close();
                stream.Close();
                return JsonConvert.DeserializeObject<List<TaskArray>>(json);
            }
            catch (Exception e)
            {
                new ToolTipWindow("获取规则失败", 0, 0, 1500).Show();
            }
            return null;
        }

        public class FolderLocateRunnable : CuteThreadPool.Runable
        {
            private TaskArray _taskArray;
            private List<String> folders;

            public FolderLocateRunnable(TaskArray taskArray, List<String> folders)
            {
                _taskArray = taskArray;
                this.folders = folders;
            }

            public override void run()
            {
                // The regex is case-insensitive and runs on lowercased paths, so the stored Path
                // is always lowercase.
                if (_taskArray.match) { return; }
                Regex regex = new Regex(_taskArray.Regex, RegexOptions.IgnoreCase);

                //正序和倒序交替搜索
                int start = 0; int end = folders.Count - 1;
                String matchStart = "";
                String matchEnd = "";
                String folder = null;

                // Each pass tests one key from the front and one from the back; when both match
                // the back one wins, being assigned second, and with an odd count the middle key
                // is tested twice.
                while (start<=end)
                {
                    bool isMatch = false;
                    matchStart = folders[start++];
                    matchEnd = folders[end--];
                    if (regex.Match(matchStart.ToLower()).Success)
                    {
                        folder = matchStart;
                        isMatch = true;
                    }
                    if (regex.Match(matchEnd.ToLower()).Success)
                    {
                        folder = matchEnd;
                        isMatch = true;
                    }

                    if (isMatch)
                    {
                        

                        // Cuts the folder back to its shortest matching prefix, e.g. regex "foo"
                        // on "C:\Games\Foo\bin" tries "c:\", "c:\games\", then stores
                        // "c:\games\foo\".
                        folder = folder.ToLower();
                        String[] subPaths = folder.Split('\\');
                        String sub_path = "";
                        foreach (var path in subPaths)
                        {
                            sub_path += path;
                            sub_path += "\\";
                            if (regex.Match(sub_path).Success)
                            {
                                _taskArray.Path = sub_path;
                                _taskArray.match = true;
                                break;
                            }
                        }
                        // The search ends at the first matching folder even when no prefix
                        // matches, and the task then stays unmatched.
                        break;
                    }
                }
                _taskArray = null;
                folders = null;
            }
        }
    }
}
