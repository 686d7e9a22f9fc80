using System.Windows.Media.Imaging;

namespace DirCleaner.utils
{
    /// <summary>
    /// An installed program from the Uninstall key. Only its name and icon are read.
    /// </summary>
    public class ProgramInfo
    {
        public ProgramInfo(string name, string size, BitmapSource icon, string date, string iconPath)
        {
            Name = name;
            Icon = icon;
        }

        public string Name { get; set; }
        public BitmapSource Icon { get; set; }
    }
}
