/*
 * Card control whose XAML binds to its own properties, because DataContext is set to itself. The
 * colour setters turn the assigned value into text and parse it again with BrushConverter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DirCleaner.ui
{
    /// <summary>
    /// NoticeCardUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class NoticeCardUserControl : UserControl
    {
        Brush _backColor;
        /// <summary>
        /// Text colour used until textColor is set; backColor has no default and stays null.
        /// </summary>
        Brush _textColor = (Brush)new BrushConverter().ConvertFromString("#212121");
        public NoticeCardUserControl()
        {
            InitializeComponent();
            DataContext = this;
        }

        public string icon { get;set; }
        public string title { get;set; }
        public string summary { get;set; }

        public Brush backColor
        {
            get { return _backColor; }

            set

            {

                // value + "" gives the brush's text form, so a SolidColorBrush of #212121 becomes
                // "#FF212121" and is parsed back into a new brush.
                _backColor = (Brush)new BrushConverter().ConvertFromString(value + "");

            }
        }
        public Brush textColor
        {
            get { return _textColor; }

            set

            {

                _textColor = (Brush)new BrushConverter().ConvertFromString(value + "");

            }
        }
    }
}
