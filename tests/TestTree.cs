using System.IO;
using Xunit;

// The jobs share the scan data, ./tasks and the preference file, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DirCleaner.Tests
{
    /// <summary>
    /// A fresh folder under the system temp folder, in lower case, holding the given files.
    /// </summary>
    public static class TestTree
    {
        public static string Make(string name, params (string path, int length)[] files)
        {
            var root = Path.Combine(Path.GetTempPath(), "dircleanertest_" + name);
            if (Directory.Exists(root)) Directory.Delete(root, true);
            Directory.CreateDirectory(root);
            foreach (var (path, length) in files)
            {
                var full = Path.Combine(root, path);
                Directory.CreateDirectory(Path.GetDirectoryName(full));
                File.WriteAllBytes(full, new byte[length]);
            }
            return root;
        }
    }
}
