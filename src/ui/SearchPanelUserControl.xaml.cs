using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DirCleaner.ui {
  /// <summary>
  /// SearchPanelUserControl.xaml 的交互逻辑
  /// </summary>
  public partial class SearchPanelUserControl : UserControl {
    public SearchPanelUserControl() {
      InitializeComponent();
    }
    /// <summary>
    /// 显示
    /// </summary>
    /// <param name="mes"></param>
    public void show(string mes) {
      // Invoke runs on the UI thread, so show and miss can be called from worker threads.
      base.Dispatcher.Invoke(() => {
        title.Text = mes;
        Visibility = Visibility.Visible;
        // Drops a fade left by miss, so the panel shows again at full opacity.
        panel.BeginAnimation(OpacityProperty, null);
        panel.Visibility = Visibility.Visible;
      });
    }
    /// <summary>
    /// 消失
    /// </summary>
    public void miss() {
      base.Dispatcher.Invoke(() => {
        DoubleAnimation opacityAnimation = new DoubleAnimation();
        opacityAnimation.To = 0;
        opacityAnimation.Duration = TimeSpan.FromMilliseconds(1000);
        CircleEase easingFunction = new CircleEase();
        easingFunction.EasingMode = EasingMode.EaseOut;
        opacityAnimation.EasingFunction = easingFunction;
        // Collapse only after the one-second fade, so the text fades out before its layout space
        // is released.
        opacityAnimation.Completed += (s, e) => {
          panel.Visibility = Visibility.Collapsed;
        };
        panel.BeginAnimation(OpacityProperty, opacityAnimation);
      });
    }
  }
}
