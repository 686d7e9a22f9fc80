/*
 * Walks every ready fixed drive depth-first, building one FileTreeNode per folder whose size is
 * the sum of its own files and all its subfolders, plus a flat list of file paths per drive.
 * Results are gathered in local dictionaries and published to FileStoreSystem only after all
 * drives are done, then the file and folder counts are saved in the preferences. The fields
 * fileMap and driveFiles are shared with the recursive scanFolder, so scanFolder works only inside
 * initFileSystem, which sets them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DirCleaner.datas;

namespace DirCleaner.utils
{
    /// <summary>
    /// Scans drives into FileStoreSystem; each scan replaces the last one. Reparse points and what
    /// can't be read are skipped.
    /// </summary>
    public class FileScanner
    {
        public static Dictionary<string, List<string>> fileString => FileStoreSystem.files;

        private Dictionary<string, FileTreeNode> fileMap;
        private List<string> driveFiles;

        public void initFileSystem()
        {
            initFileSystem(DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.IsReady).ToArray());
        }

        public void initFileSystem(params DriveInfo[] driveInfos)
        {
            var rootNodes = new Dictionary<string, FileTreeNode>();
            var files = new Dictionary<string, List<string>>();
            fileMap = new Dictionary<string, FileTreeNode>();
            foreach (var driveInfo in driveInfos)
            {
                // "C:\" becomes "C:", used both as the dictionary key and as the root node's name.
                var driveName = driveInfo.Name.TrimEnd('\\');
                // A fresh list for each drive, which scanFolder fills through the field.
                driveFiles = new List<string>();
                rootNodes[driveName] = scanFolder(driveInfo.RootDirectory, driveName);
                files[driveName] = driveFiles;
            }
            FileStoreSystem.rootNodes = rootNodes;
            FileStoreSystem.fileMap = fileMap;
            FileStoreSystem.files = files;
            // Saved as long so a value read back from JSON has the same type; for example 3 files
            // on one drive and 4 on another save 7.
            SharedPreferenceData.SaveDirCleanerData("file_count", (long)files.Values.Sum(f => f.Count));
            SharedPreferenceData.SaveDirCleanerData("folder_count", (long)fileMap.Count);
        }

        private FileTreeNode scanFolder(DirectoryInfo folder, string nodeName)
        {
            var node = new FileTreeNode { nodeName = nodeName };
            // Registered before enumeration, so a folder that cannot be listed still appears, with
            // size 0.
            fileMap[folder.FullName] = node;
            try
            {
                foreach (var file in folder.EnumerateFiles())
                {
                    driveFiles.Add(file.FullName);
                    node.size += file.Length;
                }
                foreach (var child in folder.EnumerateDirectories())
                {
                    // Junctions and symbolic links are skipped, so a link back to an ancestor
                    // cannot recurse forever and linked content is not counted twice.
                    if ((child.Attributes & FileAttributes.ReparsePoint) != 0) continue;
                    var childNode = scanFolder(child, child.Name);
                    node.childNodes[child.Name] = childNode;
                    // For example a.log of 10 bytes plus a subfolder holding 20 gives this folder
                    // 30.
                    node.size += childNode.size;
                }
            }
            catch (Exception)
            {
                // A folder or file that can't be read keeps what was gathered before it.
            }
            return node;
        }
    }
}
