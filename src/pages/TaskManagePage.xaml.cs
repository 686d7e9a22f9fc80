using System.Windows.Controls;
using DirCleaner.arrays;
using DirCleaner.ui;
using DirCleaner.utils;

namespace DirCleaner.pages;

/// <summary>
/// Lists the saved rules; a selected rule opens in the edit sheet, and a save reloads the list.
/// </summary>
public partial class TaskManagePage : AbstractPage, TaskEditSheetUserControl.onTaskChange
{
    public TaskManagePage()
    {
        InitializeComponent();
        taskEditSheet.taskChange = this;
        taskChanged();
    }

    public void taskChanged()
    {
        taskList.ItemsSource = new TaskLoad().LoadTask();
    }

    private void TaskList_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (taskList.SelectedItem is TaskArray taskArray)
        {
            taskEditSheet.taskArray = taskArray;
            taskEditSheet.initView();
            taskEditSheet.show();
        }
    }
}
