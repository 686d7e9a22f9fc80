/*
 * Row control that binds its XAML to its own title, summary and icon through DataContext = this;
 * the owner attaches click behaviour through PreferenceClick.
 */
using System.Windows;
using System.Windows.Controls;

namespace DirCleaner.ui
{
    /// <summary>
    /// PreferenceUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class PreferenceUserControl : UserControl
    {
        public PreferenceUserControl()
        {
            InitializeComponent();
            DataContext = this;
        }

        public string PreferenceTitle { get; set; }
        public string PreferenceSummary { get; set; }
        public string PreferenceIcon { get; set; }
        public void PreferenceClick(RoutedEventHandler eventHandler)
        {
            // Each call adds one more handler, and none are removed.
            PreferenceButton.Click += eventHandler;
        }
    }
}
