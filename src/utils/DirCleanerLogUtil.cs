/*
 * All callers share one static writer: writeLine works only after openWriter, and closeWriter
 * releases the file. Each line is prefixed with a local "yyyy-MM-dd HH:mm:ss" timestamp and a
 * space.
 */
using System;
using System.IO;

namespace DirCleaner.utils
{
    /// <summary>
    /// Appends lines to ./DirCleaner.log between openWriter and closeWriter.
    /// </summary>
    public class DirCleanerLogUtil
    {
        private static StreamWriter writer;

        public static void openWriter()
        {
            // true opens in append mode, so lines from earlier runs stay.
            writer = new StreamWriter("./DirCleaner.log", true);
        }

        public static void writeLine(string line)
        {
            writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + line);
        }

        public static void closeWriter()
        {
            writer.Close();
            // Setting the field to null means a writeLine after closing throws instead of writing
            // to a closed stream.
            writer = null;
        }
    }
}
