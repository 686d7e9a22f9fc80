/*
 * A WPF button control that is its own DataContext, so its XAML bindings read the icon, text and
 * color properties; the color setter turns the assigned value's text form into a Brush.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DirCleaner.ui
{
    /// <summary>
    /// IconButtonUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class IconButtonUserControl : UserControl
    {
        private Brush _iconColor;
        public IconButtonUserControl()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public String icon { get; set; }
        public String buttonText { get; set; }

        public Brush iconColor
        {
            get { return _iconColor; }
            set { _iconColor = (Brush)new BrushConverter().ConvertFromString(value + ""); }
        }
    }
}
