/*
 * Checks the helpers the jobs rest on: saved rules staying inside ./tasks, preference types after
 * a reload, size and date formatting, the thread pool and the appending log.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using DirCleaner.arrays;
using DirCleaner.datas;
using DirCleaner.thread;
using DirCleaner.utils;
using Xunit;

namespace DirCleaner.Tests
{
    /// <summary>
    /// The rules the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void SaveTaskWritesNothingOutsideTheTasksFolder()
        {
            // The "../" in the name must not let the file land one folder above ./tasks.
            new TaskLoad().saveTask(new TaskArray { Name = "../escaped_rule" });

            Assert.False(File.Exists("./escaped_rule.json"));
        }

        [Fact]
        public void PreferencesKeepTheirTypesAcrossInitData()
        {
            SharedPreferenceData.SaveDirCleanerData("test_bool", false);
            SharedPreferenceData.SaveDirCleanerData("test_long", 86400L);
            SharedPreferenceData.SaveDirCleanerData("test_string", "code");

            // Reloads from the file, so each value comes back through JSON; 86400L returns as a
            // long.
            SharedPreferenceData.InitData();

            Assert.False((bool)SharedPreferenceData.GetDirCleanerData("test_bool", true));
            Assert.Equal(86400L, (long)SharedPreferenceData.GetDirCleanerData("test_long", 0L));
            Assert.Equal("code", (string)SharedPreferenceData.GetDirCleanerData("test_string", ""));
            // A key that was never saved gives back the default.
            Assert.Equal(7L, SharedPreferenceData.GetDirCleanerData("test_missing", 7L));
        }

        [Fact]
        public void FileSizeTakesTheLargestUnitAtItsBoundary()
        {
            // Fixes the decimal separator to "." so the expected strings hold on any machine.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            Assert.Equal("1023 B", FileSize.FileSizeConvertString(1023));
            Assert.Equal("1.00 KB", FileSize.FileSizeConvertString(1024));
            // 1572864 bytes is 1.5 MB, shown with two decimals.
            Assert.Equal("1.50 MB", FileSize.FileSizeConvertString(1024 * 1024 * 3 / 2));
            Assert.Equal("1.00 GB", FileSize.FileSizeConvertString(1024L * 1024 * 1024));
        }

        [Fact]
        public void DateConvertReadsMillisecondsAndNothingElse()
        {
            // 86400000 ms is one day after the epoch, and the expected time is 00:00, so no local
            // offset is applied.
            Assert.Equal("1970-01-02 00:00:00", DateConvert.getDate("86400000"));
            // The fraction is accepted; 1000.5 ms shows as second 1.
            Assert.Equal("1970-01-01 00:00:01", DateConvert.getDate("1000.5"));
            Assert.Equal("", DateConvert.getDate("yesterday"));
            // 1e300 parses as a number but lies outside the date range, so the result is an empty
            // string.
            Assert.Equal("", DateConvert.getDate("1e300"));
        }

        private class CountRunnable : CuteThreadPool.Runable
        {
            /// <summary>
            /// One counter is shared by all instances; Interlocked is needed because the pool runs
            /// the tasks on several threads at once.
            /// </summary>
            public static int runs;

            public override void run()
            {
                // The sleep keeps the tasks running when waitFinish is called, so it has to wait
                // for them.
                Thread.Sleep(100);
                Interlocked.Increment(ref runs);
            }
        }

        [Fact]
        public void ThreadPoolRunsEveryTaskBeforeWaitFinishReturns()
        {
            var pool = new CuteThreadPool();
            for (int i = 0; i < 5; i++) pool.submitTask(new CountRunnable());

            // All tasks are submitted before start.
            pool.start();
            pool.waitFinish();

            Assert.Equal(5, CountRunnable.runs);
        }

        [Fact]
        public void LogAppendsEachLine()
        {
            // Starts from an empty log so exactly two lines are expected.
            File.Delete("./DirCleaner.log");
            foreach (var line in new[] { "first", "second" })
            {
                // Opening and closing for each line checks that reopening appends rather than
                // overwrites.
                DirCleanerLogUtil.openWriter();
                DirCleanerLogUtil.writeLine(line);
                DirCleanerLogUtil.closeWriter();
            }

            var lines = File.ReadAllLines("./DirCleaner.log");
            Assert.Equal(2, lines.Length);
            Assert.EndsWith(" first", lines[0]);
            Assert.EndsWith(" second", lines[1]);
        }
    }
}
