using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace DirCleaner.ui
{
    /// <summary>
    /// Class allowing us to display a window used as a tool-tip
    /// </summary>
    public class ToolTipWindow : Window
    {
        /// <summary>
        /// Creates a new instance of the ToolTipWindow class
        /// </summary>
        /// <param name="p_strStringToDisplay">String to display in the scren</param>
        /// <param name="p_intXOnScreen">X coord to display at. If 0s are supplied we take the mouse cursor coords</param>
        /// <param name="p_intYOnScreen">Y Coord to display at. If 0s are supplied we take the mouse cursor coords</param>
        /// <param name="p_dblDurationInMilliSeconds">Time to stay on screen</param>
        public ToolTipWindow(string p_strStringToDisplay, int p_intXOnScreen = 0, int p_intYOnScreen = 0,
                             double p_dblDurationInMilliSeconds = 1500)
        {
            // Only when both coordinates are zero is the cursor position used, so the exact point
            // (0,0) cannot be requested. A single zero is kept as given.
            if (p_intXOnScreen == 0 && p_intYOnScreen == 0)
            {
                // The cursor is in screen pixels, Left and Top in units of 96 per inch.
                using var screen = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
                p_intXOnScreen = (int)(System.Windows.Forms.Cursor.Position.X * 96 / screen.DpiX);
                p_intYOnScreen = (int)(System.Windows.Forms.Cursor.Position.Y * 96 / screen.DpiY);
            }

            // For display we put a border around our tooltip
            Border bdrContainer = new Border();

            // Set attributes for our border
            bdrContainer.Background = Brushes.White;
            bdrContainer.BorderThickness = new Thickness(1);
            bdrContainer.BorderBrush = Brushes.Gray;

            // Put the text in the tooltip
            m_txtToDisplay.Text = p_strStringToDisplay;
            m_txtToDisplay.Foreground = new SolidColorBrush(Colors.Black);
            m_txtToDisplay.Margin = new Thickness(8);

            // Put the text in the border
            bdrContainer.Child = m_txtToDisplay;

            // This instance is a Window and we have to define how it looks
            // Define our window attributes
            Background = new SolidColorBrush(Colors.Gray);
            // No taskbar entry, no resizing, and the window stays above other windows while it is
            // shown.
            ShowInTaskbar = false;
            ResizeMode = ResizeMode.NoResize;
            Topmost = true;

            // Let us decide where to display the tooltip
            WindowStartupLocation = WindowStartupLocation.Manual;
            // Left and Top only take effect because the startup location is Manual.
            Left = p_intXOnScreen;
            Top = p_intYOnScreen;

            // No need for title bar and border
            WindowStyle = System.Windows.WindowStyle.None;

            // Resize the window to show everything
            SizeToContent = SizeToContent.WidthAndHeight;

            // Put the bordered tooltip in the window
            Content = bdrContainer;

            // Define the time our tooltip will stay on screen
            m_timer.Interval = TimeSpan.FromMilliseconds(p_dblDurationInMilliSeconds);
            // DispatcherTimer ticks on the thread that built this window, so Close runs on the UI
            // thread.
            m_timer.Tick += timer_Tick;
            // The countdown starts here in the constructor, not when the window is shown, so a
            // late Show shortens the visible time.
            m_timer.Start();
        }

        /// <summary>
        /// Handler called when we have to close the tooltip window
        /// </summary>
        void timer_Tick(object sender, System.EventArgs e)
        {
            // First stop the timer
            if (m_timer != null)
            {
                // Stopping prevents further ticks. Unhooking drops the timer's reference to this
                // window.
                m_timer.Stop();
                m_timer.Tick -= timer_Tick;
            }

            // Close the window
            this.Close();
        }

        // Members
        readonly TextBlock m_txtToDisplay = new TextBlock();
        /// <summary>
        /// The timer binds to the dispatcher of the constructing thread, so the window must be
        /// built on a UI thread.
        /// </summary>
        readonly DispatcherTimer m_timer = new DispatcherTimer();
    }
}
