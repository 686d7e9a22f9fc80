// Stand-in for the WPF-UI 2.x controls library (XAML namespace http://schemas.lepo.co/wpfui/2022/xaml),
// which the NuGet registry here does not serve. It holds only the types DirCleaner names, as the plain
// WPF controls they derive from.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.lepo.co/wpfui/2022/xaml", "Wpf.Ui.Controls")]

namespace Wpf.Ui.Controls
{
    public class TextBox : System.Windows.Controls.TextBox
    {
    }

    public class Button : System.Windows.Controls.Button
    {
    }
}
