/*
 * Edits one task in a form. initView copies a TaskArray's fields into the inputs. The save button
 * builds a new TaskArray from the inputs, hands it to TaskLoad, notifies the taskChange listener
 * and hides the sheet. The export button builds the same task and puts it on the clipboard as
 * JSON. A right click reads clipboard JSON back into taskArray and refreshes the form.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using DirCleaner.arrays;
using DirCleaner.utils;

using Newtonsoft.Json;

namespace DirCleaner.ui {
  /// <summary>
  /// TaskEditSheetUserControl.xaml 的交互逻辑
  /// </summary>
  public partial class TaskEditSheetUserControl : UserControl {

    /// <summary>
    /// 待显示的数据
    /// </summary>
    public TaskArray taskArray;

    /// <summary>
    /// Optional listener called after each save; if it is null, saves still happen but nothing is
    /// notified.
    /// </summary>
    public onTaskChange taskChange;
    public interface onTaskChange {
      void taskChanged();
    }

    public TaskEditSheetUserControl() {
      InitializeComponent();
    }
    /// <summary>
    /// 展示编辑区域
    /// </summary>
    public void show() {
      Visibility = Visibility.Visible;
    }
    /// <summary>
    /// 隐藏编辑区域
    /// </summary>
    public void dismiss() {
      Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// 初始化界面视图数据
    /// </summary>
    public void initView() {
      if (taskArray != null) {
        TaskName.Text = taskArray.Name;
        TaskDesription.Text = taskArray.Description;
        TaskPath.Text = taskArray.Path;
        TaskRegex.Text = taskArray.Regex;
        TaskAppName.Text = taskArray.AppName;
        TaskNotice.Value = taskArray.Notice;
      }
    }

    private void save_task_bu(object sender, RoutedEventArgs e) {
      TaskArray task = new TaskArray();
      // An empty name cancels the save silently; every other field may be empty.
      if (TaskName.Text.Length == 0) {
        return;
      }
      task.Description = TaskDesription.Text;
      task.Path = TaskPath.Text;
      task.AppName = TaskAppName.Text;
      task.Name = TaskName.Text;
      task.Regex = TaskRegex.Text;
      task.Notice = System.Convert.ToInt16(TaskNotice.Value);
      // match is set only when a path is given; an empty path leaves it at the TaskArray default.
      if (task.Path.Length > 0) {
        task.match = true;
      }
      /*完成存储*/
      TaskLoad taskLoad = new TaskLoad();
      taskLoad.saveTask(task);
      // The listener runs before dismiss, while the sheet is still visible.
      if (taskChange != null) {
        taskChange.taskChanged();
      }
      dismiss();
    }

    private void export_task_bu(object sender, RoutedEventArgs e) {
      TaskArray task = new TaskArray();
      if (TaskName.Text.Length == 0) {
        return;
      }
      task.Description = TaskDesription.Text;
      task.Path = TaskPath.Text;
      task.AppName = TaskAppName.Text;
      task.Name = TaskName.Text;
      task.Regex = TaskRegex.Text;
      task.Notice = System.Convert.ToInt16(TaskNotice.Value);
      if (task.Path.Length > 0) {
        task.match = true;
      }

      JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings() {
        ContractResolver = new TaskSerilizeConvert()
      };
      // Export uses the TaskSerilizeConvert resolver, while the right-click import deserialises
      // with default settings.
      string json = JsonConvert.SerializeObject(task, jsonSerializerSettings);
      System.Windows.Clipboard.SetDataObject(json);
    }

    private void export_right_click(object sender, MouseButtonEventArgs e) {
      try {
        string json = System.Windows.Clipboard.GetText();
        // 反序列化 JSON 字符串
        taskArray = JsonConvert.DeserializeObject<TaskArray>(json);
        initView();
      } catch (System.Exception) {
      }
    }
  }
}
