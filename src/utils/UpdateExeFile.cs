/*
 * Writes update.bat in the working directory and starts it in a visible console; after five
 * seconds the script deletes two executables and renames temp.exe to the second name.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Text;

namespace DirCleaner.utils
{
    public class UpdateExeFile
    {
        public void executeBatFile()
        {
            StreamWriter streamWriter = new StreamWriter("./update.bat");
            String executeCommand = "timeout /T 5 >nul\n chcp 65001 \n del \"dircleaner.exe\" \n del \"清浊.exe\" \n ren \"temp.exe\" \"清浊.exe\"";
            streamWriter.Write(executeCommand, Encoding.UTF8);
            streamWriter.Flush();
            streamWriter.Close();
            // The script is not waited for: it deletes this program's exe, which stays locked
            // until this process has exited.
            using Process process = new Process();
            FileInfo info = new FileInfo("./update.bat");
            // The script runs in its own folder so its relative file names resolve there.
            process.StartInfo.WorkingDirectory = info.Directory.FullName;
            process.StartInfo.FileName = info.FullName;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = false;
            process.Start();
        }
    }
}
