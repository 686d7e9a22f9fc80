/*
 * Runs each job against the real classes, with folders made by TestTree.Make and rules saved as
 * JSON files under ./tasks. Each test removes its rule files with dropTasks before asserting, so a
 * failed assertion leaves no rule behind. Static state such as FileStoreSystem, the preferences
 * and Settings.Default is shared by all tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DirCleaner.arrays;
using DirCleaner.datas;
using DirCleaner.Properties;
using DirCleaner.utils;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DirCleaner.Tests
{
    /// <summary>
    /// One test a job, through the classes its page joins.
    /// </summary>
    public class JobTests
    {
        private readonly TaskLoad taskLoad = new TaskLoad();

        private static void dropTasks(params string[] names)
        {
            // File.Delete does nothing for a missing file, so dropping a rule that was never
            // written does not throw.
            foreach (var name in names) File.Delete("./tasks/" + name + ".json");
        }

        [Fact]
        public void RuleCleanSizesAndDeletesTheRuleFolder()
        {
            var folder = TestTree.Make("ruleclean", ("a.log", 10), ("sub/b.tmp", 20));
            // The rule is saved and then reloaded, so its Path has to survive the round trip
            // through the JSON file unchanged.
            taskLoad.saveTask(new TaskArray { Name = "test_ruleclean", Path = folder, match = true });
            var rule = taskLoad.LoadTask().Single(t => t.Name == "test_ruleclean");
            dropTasks("test_ruleclean");

            Assert.Equal(folder, rule.Path);
            // 30 is a.log's 10 bytes plus sub/b.tmp's 20, so files in subfolders are counted.
            Assert.Equal(30, new FileProvider().getDirSpace(rule.Path));
            // A folder path is deleted whole, subfolders included, and the call reports success.
            Assert.True(new FileDelete().deleteFile(rule.Path));
            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void FirstUseLocatesRuleFoldersAndIcons()
        {
            var folder = TestTree.Make("locate", ("appcache/a.bin", 1));
            // test_locate has no Path, so it should be located from its Regex; test_located is
            // already matched and must keep its Path "kept".
            taskLoad.saveTasks(new List<TaskArray>
            {
                new TaskArray { Name = "test_locate", Regex = "dircleanertest_locate/appcache" },
                new TaskArray { Name = "test_located", Regex = "dircleanertest_locate", Path = "kept", match = true }
            });
            taskLoad.LocateDir();
            var rules = taskLoad.LoadTask().ToDictionary(t => t.Name);
            dropTasks("test_locate", "test_located");
            // The located path ends with a backslash, and match is set to true.
            Assert.Equal(Path.Combine(folder, "appcache") + "\\", rules["test_locate"].Path);
            Assert.True(rules["test_locate"].match);
            Assert.Equal("kept", rules["test_located"].Path);

            var icons = Path.Combine(System.Windows.Forms.Application.StartupPath, "program_icons");
            Directory.CreateDirectory(icons);
            // One byte is enough, since only the file's existence matters here.
            File.WriteAllBytes(Path.Combine(icons, "TestApp.png"), new byte[1]);
            var iconRules = new List<TaskArray>
            {
                new TaskArray { Name = "test_icon_app", AppName = "TestApp" },
                new TaskArray { Name = "test_icon_none", AppName = "NoSuchApp" }
            };
            taskLoad.LocateIcon(iconRules, null); // ProgramInfo holds a WPF image, which Mono cannot load
            dropTasks("test_icon_app", "test_icon_none");
            Assert.True(File.Exists(iconRules[0].iconPath));
            Assert.EndsWith("TestApp.png", iconRules[0].iconPath);
            // An app with no icon file gets the folder icon resource instead.
            Assert.Equal("/icons/ic_folder.png", iconRules[1].iconPath);
        }

        [Fact]
        public void ScanHoldsTheFoldersFilesSizesAndCounts()
        {
            var folder = TestTree.Make("scan", ("a.log", 10), ("sub/b.tmp", 20));
            Directory.CreateDirectory(folder + "/target");
            // Makes a symbolic link to target, which the scanner must skip as a reparse point;
            // this needs an ln command on the path.
            System.Diagnostics.Process.Start("ln", "-s " + folder + "/target " + folder + "/link").WaitForExit();

            // Scans every fixed drive, so the test folder has to be on one of them, and the run
            // may take a while.
            new FileScanner().initFileSystem();

            Assert.Contains(folder, FileStoreSystem.fileMap.Keys);
            // The link is not recorded as a folder of its own.
            Assert.DoesNotContain(folder + "/link", FileStoreSystem.fileMap.Keys);
            var files = FileScanner.fileString.Values.SelectMany(f => f).ToList();
            Assert.Contains(Path.Combine(folder, "a.log"), files);
            Assert.Contains(Path.Combine(folder, "sub", "b.tmp"), files);
            // The size taken from the scan is 30 for the folder and 0 for a path the scan never
            // saw.
            Assert.Equal(30, new FileProvider().getDirSpaceMTF(folder));
            Assert.Equal(0, new FileProvider().getDirSpaceMTF(folder + "/missing"));
            // Reloading from the file proves the counts were written, and as long, since the
            // stored object is compared with a boxed long.
            SharedPreferenceData.InitData();
            Assert.Equal((long)files.Count, SharedPreferenceData.GetDirCleanerData("file_count", 0L));
            Assert.Equal((long)FileStoreSystem.fileMap.Count, SharedPreferenceData.GetDirCleanerData("folder_count", 0L));
        }

        private class SearchCallBack : FileCallBack
        {
            public readonly List<CuteFile> found = new List<CuteFile>();
            public object end;

            public void onFile(CuteFile cuteFile) => found.Add(cuteFile);

            public void onEnd(object data) => end = data;
        }

        [Fact]
        public void FileSearchReportsTheFileAndEnds()
        {
            var folder = TestTree.Make("search", ("findme_dc7.txt", 5), ("other.txt", 5));
            var callBack = new SearchCallBack();

            new SearchFile().getFiles("findme_dc7", callBack);

            var file = Assert.Single(callBack.found);
            Assert.Equal(Path.Combine(folder, "findme_dc7.txt"), file.Path);
            Assert.Equal(5, file.Size);
            // onEnd receives the very list of objects reported one by one, checked by reference.
            Assert.Same(file, Assert.Single((List<CuteFile>)callBack.end));
        }

        [Fact]
        public void RuleExportLeavesOutWhatOnlyHoldsOnThisMachine()
        {
            var rule = new TaskArray { Name = "n", Regex = "r", AppName = "a", Notice = 2, Path = "p", match = true, iconPath = "i" };
            // The TaskSerilizeConvert resolver leaves out the fields that only hold on this
            // machine when a rule is exported.
            var json = JsonConvert.SerializeObject(rule, new JsonSerializerSettings { ContractResolver = new TaskSerilizeConvert() });

            var names = JObject.Parse(json).Properties().Select(p => p.Name).ToList();
            Assert.DoesNotContain("Path", names);
            Assert.DoesNotContain("match", names);
            Assert.DoesNotContain("iconPath", names);
            // Deserializing without the resolver leaves the omitted fields at their defaults.
            var pasted = JsonConvert.DeserializeObject<TaskArray>(json);
            Assert.Equal(("n", "r", "a", 2), (pasted.Name, pasted.Regex, pasted.AppName, pasted.Notice));
            Assert.Null(pasted.Path);
        }

        [Fact]
        public void RegistryKeysOpenByTheirRootName()
        {
            // CreateSubKey also creates the keys above it; Close releases the handle right away.
            Registry.CurrentUser.CreateSubKey(@"Software\DirCleanerTest\shell\entry").Close();
            var registryUtil = new RegistryUtil();
            try
            {
                using var key = registryUtil.openRootRegistryKey(@"HKEY_CURRENT_USER\Software\DirCleanerTest\shell");
                Assert.Equal(new[] { "entry" }, key.GetSubKeyNames());
                // A path under HKEY_USERS that does not exist gives null rather than throwing.
                Assert.Null(registryUtil.openRootRegistryKey(@"HKEY_USERS\Software"));
            }
            finally
            {
                // Removes the whole test branch, even when an assertion fails.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\DirCleanerTest");
            }
        }

        [Fact]
        public void ProVersionNeedsATradeCodeLongerThanTen()
        {
            var userDataUtil = new UserDataUtil();
            try
            {
                // Settings.Default is shared between tests, so the finally resets the code to
                // empty.
                Settings.Default.tradeCode = "";
                Assert.False(userDataUtil.checkProVersion());
                // Ten characters fails and eleven passes, so the length must be greater than ten.
                Settings.Default.tradeCode = "1234567890";
                Assert.False(userDataUtil.checkProVersion());
                Settings.Default.tradeCode = "12345678901";
                Assert.True(userDataUtil.checkProVersion());
            }
            finally
            {
                Settings.Default.tradeCode = "";
            }
        }
    }
}
