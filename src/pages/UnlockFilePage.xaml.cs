using System.Threading;
using System.Windows;
using DirCleaner.windows;

namespace DirCleaner.pages;

/// <summary>
/// Shows the programs that hold the typed file or folder in FileLockWindow, which can end them.
/// </summary>
public partial class UnlockFilePage : AbstractPage
{
    public UnlockFilePage()
    {
        InitializeComponent();
    }

    private void find_programs_click(object sender, RoutedEventArgs e)
    {
        var path = pathInput.Text;
        if (path.Length == 0)
        {
            return;
        }

        var fileLockWindow = FileLockWindow.getInstance();
        new Thread(() => { fileLockWindow.getPrograms(path); }).Start();
    }
}
