using System.Collections.Generic;

namespace DirCleaner.utils
{
    /// <summary>
    /// One scanned folder. size is the length of every file below it, sub-folders included.
    /// </summary>
    public class FileTreeNode
    {
        public string nodeName;
        public Dictionary<string, FileTreeNode> childNodes = new Dictionary<string, FileTreeNode>();
        public long size;
    }
}
