/*
 * Tool panel for a list. Callers bind a ListView, attach their own click handlers to the start,
 * delete and sort buttons, and toggle the visibility of those buttons and of the progress bar. A
 * select-all check box selects or clears every item in the bound list, and does nothing until
 * bindListView has been called. toolPanelVisible slides the tool panel in or out on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace DirCleaner.ui {
  /// <summary>
  /// WorkPanelUserControl.xaml 的交互逻辑
  /// </summary>
  public partial class WorkPanelUserControl : UserControl {
    private ListView listView;
    private bool select_all = false;

    public void bindListView(ListView listView) {
      this.listView = listView;
    }

    public WorkPanelUserControl() {
      InitializeComponent();
    }

    /// <summary>
    /// 删除按钮显示的状态
    /// </summary>
    /// <param name="visibility"></param>
    public void deleteButtonVisible(Visibility visibility) {
      deleteButton.Visibility = visibility;
    }
    /// <summary>
    /// 开始按钮显示的状态
    /// </summary>
    /// <param name="visibility"></param>
    public void startButtonVisible(Visibility visibility) {
      startButton.Visibility = visibility;
    }

    /// <summary>
    /// 开始按钮点击
    /// </summary>
    /// <param name="eventHandler"></param>
    public void startClick(RoutedEventHandler eventHandler) {
      // Handlers are added with +=, so attaching the same handler twice makes it run twice per
      // click.
      startButton.Click += eventHandler;
    }
    /// <summary>
    /// 删除按钮点击
    /// </summary>
    /// <param name="eventHandler"></param>
    public void deleteClick(RoutedEventHandler eventHandler) {
      deleteButton.Click += eventHandler;
    }
    /// <summary>
    /// 排序按钮点击
    /// </summary>
    /// <param name="eventHandler"></param>
    public void sortClick(RoutedEventHandler eventHandler) {
      sortButton.Click += eventHandler;
    }
    /// <summary>
    /// 进度条显示
    /// </summary>
    /// <param name="visibility"></param>
    public void progressBarVisible(Visibility visibility) {
      progressBar.Visibility = visibility;
    }

    private void selectAll(object sender, RoutedEventArgs e) {
      if (listView == null) {
        return;
      }
      // IsChecked is a nullable bool; an indeterminate (null) state takes the else branch and
      // clears the selection.
      if (((CheckBox)sender).IsChecked == true) {
        listView.SelectAll();
      } else {
        listView.UnselectAll();
      }
    }

    public void toolPanelVisible(Visibility visibility) {
      // Invoke runs the body on the control's UI thread and blocks the caller until it finishes,
      // so worker threads may call this method.
      base.Dispatcher.Invoke(() => {
        // Both branches animate X from its current value over 200 ms with an ease-out curve,
        // ending at 0 to show and at -50 to hide. The cast requires toolPanel's RenderTransform to
        // be a TranslateTransform, or it throws InvalidCastException.
        if (visibility == Visibility.Visible) {
          //让他滑动显示出来 ，200ms 动画时间
          DoubleAnimation XTransform = new DoubleAnimation(
              ((TranslateTransform)toolPanel.RenderTransform).X,
              0, TimeSpan.FromMilliseconds(200));
          CircleEase easingFunction = new CircleEase();
          easingFunction.EasingMode = EasingMode.EaseOut;
          XTransform.EasingFunction = easingFunction;
          toolPanel.RenderTransform.BeginAnimation(TranslateTransform.XProperty, XTransform);
        } else {
          DoubleAnimation XTransform = new DoubleAnimation(
              ((TranslateTransform)toolPanel.RenderTransform).X,
              -50, TimeSpan.FromMilliseconds(200));
          CircleEase easingFunction = new CircleEase();
          easingFunction.EasingMode = EasingMode.EaseOut;
          XTransform.EasingFunction = easingFunction;
          toolPanel.RenderTransform.BeginAnimation(TranslateTransform.XProperty, XTransform);
        }
        // Visibility is set at once, without waiting for the slide. When hiding, the panel
        // collapses immediately while its X keeps animating toward -50.
        toolPanel.Visibility = visibility;
      });
    }
  }
}
