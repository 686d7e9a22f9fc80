using System.Collections.Generic;

namespace DirCleaner.utils
{
    /// <summary>
    /// The last scan: drive name (like "C:") to its root node, every folder's full path to its node,
    /// and drive name to its files' full paths.
    /// </summary>
    public class FileStoreSystem
    {
        public static Dictionary<string, FileTreeNode> rootNodes = new Dictionary<string, FileTreeNode>();
        public static Dictionary<string, FileTreeNode> fileMap = new Dictionary<string, FileTreeNode>();
        public static Dictionary<string, List<string>> files = new Dictionary<string, List<string>>();
    }
}
