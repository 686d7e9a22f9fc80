/*
 * Shows a startup window that runs a loading sequence on a worker thread and reports progress to
 * the UI. The worker reads tasks, saves them, locates directories, saves application icons and
 * matches icons to tasks. Between stages it sends a message with what set to 0 and a status text,
 * and at the end it sends one with what set to 1. handleMessage moves every update onto the UI
 * thread with Dispatcher.Invoke, where text fades out and back in. Clicking start stores the
 * first-use flag as false and opens the main window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Threading;
using DirCleaner.arrays;
using System.Reflection.Emit;
using System.Timers;
using DirCleaner.utils;
using DirCleaner.datas;
using DirCleaner.handler;
using DirCleaner.ui;

namespace DirCleaner
{
    /// <summary>
    /// WelcomeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WelcomeWindow : Window, MessageHandler
    {
        public WelcomeWindow()
        {
            InitializeComponent();
            // initData runs off the UI thread so the window can draw while loading, which is why
            // it never touches controls directly.
            new Thread(initData).Start();
        }

        public void initData()
        {
            // One Message object is reused for every stage. This works because Dispatcher.Invoke
            // blocks until the UI delegate has read message.data, before the next assignment
            // changes it.
            Message message = new Message();
            message.what = 0;
            TaskLoad taskLoad = new TaskLoad();
            List<TaskArray> taskArrays =taskLoad.tasksGet();
            Console.WriteLine(taskArrays.Count);
            message.data = "匹配规则路径";
            handleMessage(message);
            taskLoad.saveTasks(taskArrays);
            taskLoad.LocateDir();
            message.data = "加载应用程序";
            handleMessage(message);
            ProgramUtil programUtil =new ProgramUtil();
            programUtil.saveProgramIcons(programUtil.getApplications());
            message.data = "匹配规则图标";
            handleMessage(message);
            taskLoad.LocateIcon(taskLoad.LoadTask(), programUtil.getApplications());
            // Setting what to 1 switches handleMessage to its completion branch.
            message.what = 1;
            handleMessage(message);
            
        }
        public void handleMessage(Message message)
        {
            if (message.what == 0)
            {
                Dispatcher.Invoke(() => {
                    // A new line from Peom becomes the title only when it is shorter than 20
                    // characters, for example 12; a 25-character line leaves the previous title in
                    // place.
                    string peom = new Peom().PeomGet();
                    if (peom.Length < 20)
                    {
                        changeTitle(peom);
                    }
                    changeSummary((string)message.data);
                });
            }
            if (message.what == 1)
            {
                Dispatcher.Invoke(() =>
                {
                    // On completion, the progress bar is hidden, the start button appears, and the
                    // summary fades to 0 and stays invisible.
                    progressbar.Visibility = Visibility.Hidden;
                    start.Visibility = Visibility.Visible;
                    changeTitle("恭候多时，我已准备就绪");

                    //创建一个Double动画
                    DoubleAnimation opacityAnimation = new DoubleAnimation();
                    opacityAnimation.From = 1;
                    opacityAnimation.To = 0;
                    opacityAnimation.Duration =
                        TimeSpan.FromMilliseconds(1500);
                    summary.BeginAnimation(TextBlock.OpacityProperty, opacityAnimation);
                });
            }
        }

        private void changeTitle(String title)
        {
            //创建一个Double动画
            DoubleAnimation opacityAnimation = new DoubleAnimation();
            opacityAnimation.From = 1;
            opacityAnimation.To = 0;
            opacityAnimation.Duration =
                TimeSpan.FromMilliseconds(1500);
            CircleEase circleEase = new CircleEase();
            circleEase.EasingMode = EasingMode.EaseOut;
            opacityAnimation.EasingFunction = circleEase;
            // The text is replaced only after the fade-out finishes, while the title is invisible.
            opacityAnimation.Completed += (s, e) =>
            {
                this.title.Text = title;

                //创建一个Double动画
                DoubleAnimation opacityAnimation2 = new DoubleAnimation();
                opacityAnimation2.From = 0;
                opacityAnimation2.To = 1;
                opacityAnimation2.Duration =
                    TimeSpan.FromMilliseconds(1500);
                // The fade-in reuses the same ease-out curve.
                opacityAnimation2.EasingFunction = circleEase;
                this.title.BeginAnimation(TextBlock.OpacityProperty,
                    opacityAnimation2);
            };
            this.title.BeginAnimation(TextBlock.OpacityProperty, opacityAnimation);
        }
        private void changeSummary(String sum)
        {
             //创建一个Double动画
                DoubleAnimation opacityAnimation = new DoubleAnimation();
                opacityAnimation.From = 1;
                opacityAnimation.To = 0;
                opacityAnimation.Duration =
                    TimeSpan.FromMilliseconds(1000);
            CircleEase circleEase = new CircleEase();
            circleEase.EasingMode = EasingMode.EaseOut;
            opacityAnimation.EasingFunction = circleEase;
            opacityAnimation.Completed += (s, e) =>
                {
                    summary.Text = sum;

                //创建一个Double动画
                DoubleAnimation opacityAnimation2 = new DoubleAnimation();
                opacityAnimation2.From = 0;
                opacityAnimation2.To = 1;
                opacityAnimation2.Duration =
                    TimeSpan.FromMilliseconds(1000);
                opacityAnimation2.EasingFunction = circleEase;
                summary.BeginAnimation(TextBlock.OpacityProperty,
                        opacityAnimation2);
                };
                summary.BeginAnimation(TextBlock.OpacityProperty, opacityAnimation);
        }

        private void start_bu_click(object sender, RoutedEventArgs e)
        {
            // The flag is written before the main window opens, marking that the welcome sequence
            // has been completed.
            SharedPreferenceData.SaveDirCleanerData("firstUse", false);
            MainWindow mainWindow = new MainWindow();
            mainWindow.Show();


            // Forces a full collection and a finalizer pass before this window closes.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Close();
        }


    }
}
