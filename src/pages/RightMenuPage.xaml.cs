/*
 * Reads every subkey under three HKEY_CLASSES_ROOT shell keys into the list on construction, and
 * deletes the selected ones when the work panel's delete button is clicked. Each row keeps the
 * shell key it came from, so deletion reopens that exact key rather than searching for it. Each
 * deletion is logged through DirCleanerLogUtil, whose static writer is opened before the loop and
 * closed after it.
 */
using System;
using System.Collections;
using System.Windows;
using DirCleaner.utils;

namespace DirCleaner.pages;

/// <summary>
/// The Explorer context-menu entries: the sub-keys of the shell keys below.
/// </summary>
public partial class RightMenuPage : AbstractPage
{
    /// <summary>
    /// Entries for files, for folders and for folder backgrounds; a key that does not exist on this
    /// machine is skipped.
    /// </summary>
    private static readonly string[] shellPaths =
    {
        @"HKEY_CLASSES_ROOT\*\shell",
        @"HKEY_CLASSES_ROOT\Directory\shell",
        @"HKEY_CLASSES_ROOT\Directory\Background\shell"
    };

    public class RightMenuArray
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public string ShellPath { get; set; }
    }

    private static RightMenuPage _rightMenuPage;

    private readonly RegistryUtil registryUtil = new RegistryUtil();

    public static RightMenuPage getInstance()
    {
        return _rightMenuPage ??= new RightMenuPage();
    }

    public RightMenuPage()
    {
        InitializeComponent();
        getRightMenus();
        // The page only deletes entries, so the start button is hidden.
        workPanel.startButtonVisible(Visibility.Collapsed);
        workPanel.deleteButtonVisible(Visibility.Visible);
        workPanel.bindListView(menuList);
        workPanel.deleteClick(deleteClick);
    }

    private void getRightMenus()
    {
        foreach (var shellPath in shellPaths)
        {
            // openRootRegistryKey gives null for a key it cannot open, as the registry test shows,
            // hence the check.
            using var shellKey = registryUtil.openRootRegistryKey(shellPath);
            if (shellKey == null) continue;
            foreach (var name in shellKey.GetSubKeyNames())
            {
                using var entryKey = shellKey.OpenSubKey(name);
                // Text is the subkey's default value, or null when that value is not a string or
                // the subkey cannot be opened.
                menuList.Items.Add(new RightMenuArray
                    { Name = name, Text = entryKey?.GetValue("") as string, ShellPath = shellPath });
            }
        }
    }

    /// <summary>
    /// Removes each selected entry's key and logs it; an entry whose key can't be removed stays.
    /// </summary>
    private void deleteClick(object sender, RoutedEventArgs args)
    {
        DirCleanerLogUtil.openWriter();
        // Copying SelectedItems first lets the loop remove rows without changing the collection it
        // is walking.
        foreach (RightMenuArray entry in new ArrayList(menuList.SelectedItems))
        {
            try
            {
                // If the key cannot be opened, shellKey is null, the next line throws into the
                // catch, and the row stays in the list.
                using var shellKey = registryUtil.openRootRegistryKey(entry.ShellPath);
                shellKey.DeleteSubKeyTree(entry.Name);
                DirCleanerLogUtil.writeLine(shellKey.Name + ":" + entry.Name);
                menuList.Items.Remove(entry);
            }
            catch (Exception)
            {
            }
        }
        DirCleanerLogUtil.closeWriter();
    }
}
