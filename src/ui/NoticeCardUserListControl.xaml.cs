/*
 * Shows notice cards by binding noticeList to a list of NoticeData. initView binds a fixed
 * placeholder notice about setting up rule paths.
 */
using System.Collections.Generic;

namespace DirCleaner.ui;

public partial class NoticeCardUserListControl
{
    public NoticeCardUserListControl()
    {
        InitializeComponent();
    }

    public class NoticeData
    {
        public string noticeTitle { get; set; }
        
        public string noticeSum { get; set; }
    }
   
    public void initView()
    {
        var dataList = new List<NoticeData>();
        var _data = new NoticeData();
        _data.noticeTitle = "未初始化";
        _data.noticeSum = "第一次使用需要初始化规则路径";
        dataList.Add(_data);
        noticeList.ItemsSource = dataList;
    }

    /// <summary>
    /// Each call binds a fresh one-item list, replacing the previous ItemsSource, so only the
    /// latest notice stays visible.
    /// </summary>
    public void addNotice(string title, string sum)
    {
        var dataList = new List<NoticeData>();
        var _data = new NoticeData();
        _data.noticeTitle = title;
        _data.noticeSum = sum;
        dataList.Add(_data);
        noticeList.ItemsSource = dataList;
    }
}
