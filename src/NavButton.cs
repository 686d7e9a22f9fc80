/*
 * Declares a button type with an extra Uri dependency property registered as "NavigateUri" with a
 * null default. It also tells the theme to look up a style keyed by NavButton.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DirCleaner
{
    public class NavButton : ButtonBase
    {
        public static readonly DependencyProperty NavgateUri;
        static NavButton()
        {
            NavgateUri =  DependencyProperty.Register("NavigateUri", typeof(Uri), typeof(NavButton), new PropertyMetadata(null));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NavButton), new FrameworkPropertyMetadata(typeof(NavButton)));
        }
    }
}
