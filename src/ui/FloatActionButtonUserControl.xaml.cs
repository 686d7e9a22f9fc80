/*
 * Code-behind for a floating action button: on mouse enter it writes a line to the console, and
 * Title puts text into floatTitle.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace DirCleaner.ui;

public partial class FloatActionButtonUserControl : UserControl
{
    public FloatActionButtonUserControl()
    {
        InitializeComponent();
    }

    void UIElement_OnMouseEnter(object sender, MouseEventArgs e)
    {
        Console.WriteLine("wwww");
    }

    
    void Title(string title)
    {
       floatTitle.Text = title;
    }
}
