/*
 * Code-behind for a XAML user control; its constructor only loads the markup-defined content.
 */
using System.Windows.Controls;

namespace DirCleaner.ui {
  /// <summary>
  /// ProgressBarUserControl.xaml 的交互逻辑
  /// </summary>
  public partial class ProgressBarUserControl : UserControl {
    public ProgressBarUserControl() {
      InitializeComponent();
    }
  }
}
