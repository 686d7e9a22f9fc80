/*
 * Builds a list of installed programs with icons from the uninstall entries in the local machine
 * registry, and keeps PNG copies of those icons in ./program_icons. getApplications produces the
 * ProgramInfo list and saveProgramIcons writes its icons to disk. initIconsHash then loads those
 * file names into a static list that getFolderProgramIcon searches to give a folder an icon, so it
 * must run first or every folder gets the default icon. Icon conversions go through
 * toBitmapSource, which releases each GDI and GDI+ object it creates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Drawing.Imaging;
using System.Windows;
using Rectangle = System.Drawing.Rectangle;

namespace DirCleaner.utils
{
    public class ProgramUtil
    {
        /// <summary>
        /// Lowercased icon file names without extension, shared by all instances; initIconsHash
        /// appends on every call, so a second call adds duplicates.
        /// </summary>
        private static List<string> icon_names = new List<string>();

        /// <summary>
        /// Keeps only uninstall entries that have a DisplayName and an existing icon file ending in
        /// exe or ico; an entry whose icon cannot be read is skipped rather than failing the list.
        /// </summary>
        public List<ProgramInfo> getApplications()
        {
            string UninstallKeyPath64 = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
            List<ProgramInfo> programInfos = new List<ProgramInfo>();
            using (var localMachine64Key = Registry.LocalMachine.OpenSubKey(UninstallKeyPath64))
            {
                foreach (var subKeyName in localMachine64Key.GetSubKeyNames())
                {
                    using (var subKey = localMachine64Key.OpenSubKey(subKeyName))
                    {
                        if (subKey is null) { continue; }
                        if (subKey.GetValue("DisplayName") != null)
                        {
                            String iconPath = null;
                            BitmapSource icon = null;
                            if (subKey.GetValue("DisplayIcon") != null)
                            {
                                // A DisplayIcon such as "C:\app\app.exe,0" carries an icon index
                                // after the comma; only the file part before it is kept.
                                iconPath = subKey.GetValue("DisplayIcon").ToString().Split(',')[0];
                            }
                            else
                            {
                                iconPath = GetIconForRoot(subKey.GetValue("DisplayName").ToString());
                            }
                            if (iconPath != null && File.Exists(iconPath))
                            {
                                long sizeOfBytes = (long)Convert.ToDouble(subKey.GetValue("EstimatedSize"));
                                if (iconPath.EndsWith("exe", StringComparison.OrdinalIgnoreCase))
                                {
                                    try
                                    {
                                        icon = toBitmapSource(System.Drawing.Icon.ExtractAssociatedIcon(iconPath));
                                    }
                                    catch (Exception e)
                                    {
                                        continue;
                                    }
                                }
                                else if (iconPath.EndsWith("ico", StringComparison.OrdinalIgnoreCase))
                                {
                                    try
                                    {
                                        icon = toBitmapSource(new System.Drawing.Icon(iconPath));
                                    }
                                    catch (Exception e)
                                    {
                                        continue;
                                    }
                                }
                                else { continue; }
                                // Only the text before the first slash is kept, e.g. "App/Tools"
                                // becomes "App", and the date is always the fixed "1970/1/1".
                                ProgramInfo info = new ProgramInfo(subKey.GetValue("DisplayName").ToString().Split('/')[0], FileSize.FileSizeConvertString(sizeOfBytes), icon, "1970/1/1",iconPath);
                                programInfos.Add(info);
                            }
                        }
                    }
                }
            }
            return programInfos;
        }

        /// <summary>
        /// The loop does not stop at a hit, so when several products share the case-sensitive name,
        /// the last one with a ProductIcon wins; null when none has one.
        /// </summary>
        private String GetIconForRoot(String productName)
        {
            String iconPath = null;
            string ProductsKeyPath = "Installer\\Products";
            using (var productsKey = Registry.ClassesRoot.OpenSubKey(ProductsKeyPath))
            {
                foreach (var subKeyName in productsKey.GetSubKeyNames())
                {
                    using (var subKey = productsKey.OpenSubKey(subKeyName))
                    {
                        if (subKey.GetValue("ProductName") != null && productName.Equals(subKey.GetValue("ProductName").ToString()))
                        {
                            if (subKey.GetValue("ProductIcon") != null)
                            {
                                iconPath = subKey.GetValue("ProductIcon").ToString();
                            }
                        }
                    }
                }
            }
            return iconPath;
        }

        public void initIconsHash()
        {
            // Relative to the working directory, while getFolderProgramIcon builds its path from
            // the startup folder; both name the same files only when those folders are the same.
            DirectoryInfo directoryInfo = new DirectoryInfo("./program_icons");
            if (!directoryInfo.Exists) {return;}
            foreach (var file in directoryInfo.EnumerateFiles())
            {
                // Strips the extension, e.g. "Steam.png" gives "steam"; a name without a dot makes
                // LastIndexOf return -1 and Substring throw.
                String fileName = file.Name.Substring(0,file.Name.LastIndexOf("."));
                icon_names.Add(fileName.ToLower());
            }
        }

        /// <summary>
        /// Walks the segments from deepest to root and returns the first one found in icon_names.
        /// For "D:\Games\Steam\common", "common" is tried first, then "Steam", giving
        /// StartupPath\program_icons\Steam.png in the segment's own case; with no hit it returns
        /// the relative folder resource.
        /// </summary>
        public static String getFolderProgramIcon(String folderPath)
        {
            String[] subPaths = folderPath.Split('\\');
            for (int i = subPaths.Length - 1; i >= 0; i--)
            {
                if (icon_names.Contains(subPaths[i].ToLower()))
                {
                    return System.Windows.Forms.Application.StartupPath + "\\program_icons\\" + subPaths[i] + ".png";
                }
            }
            return "/icons/ic_folder.png";
        }

        public void saveProgramIcons(List<ProgramInfo> programInfos)
        {
            foreach (var programInfo in programInfos)
            {
                DirectoryInfo iconDir = new DirectoryInfo("./program_icons");
                if (!iconDir.Exists)
                {
                    iconDir.Create();
                }
                var bitmapSource = programInfo.Icon;
                // The WPF image becomes a GDI+ bitmap so Bitmap.Save can write it; the using
                // declaration disposes it at the end of each loop pass.
                using var bitmap = new System.Drawing.Bitmap(
                  bitmapSource.PixelWidth, bitmapSource.PixelHeight,
                  System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                var data = bitmap.LockBits(
                  new Rectangle(System.Drawing.Point.Empty, bitmap.Size),
                  System.Drawing.Imaging.ImageLockMode.WriteOnly,
                  System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                // Int32Rect.Empty copies the whole image into a buffer of rows times stride, e.g.
                // 32 rows of 128 bytes give 4096 bytes, matching the locked region.
                bitmapSource.CopyPixels(
                  Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
                bitmap.UnlockBits(data);
                // Files are named after the program, so programs with the same name share one file
                // and the first saved copy stays; the pixel copy above runs even when the file
                // exists.
                String savePath = "./program_icons/" + programInfo.Name + ".png";
                // Any failure while checking or saving is ignored and that program just has no
                // icon file.
                try
                {
                    var fileInfo = new FileInfo(savePath);
                    if (fileInfo.Exists)
                    {
                        continue;
                    }
                    bitmap.Save(savePath, System.Drawing.Imaging.ImageFormat.Png);
                }
                catch (Exception e)
                {
                }
            }
        }

        public static BitmapSource getProgramIcon(String exePath)
        {
            try
            {
                return toBitmapSource(System.Drawing.Icon.ExtractAssociatedIcon(exePath));
            }
            catch (Exception e)
            {
                return new BitmapImage(new Uri("/icons/ic_document.png",UriKind.Relative));
            }
        }

        /// <summary>
        /// Copies the icon into a WPF image, then releases the icon, its GDI+ bitmap and the GDI
        /// bitmap handle.
        /// </summary>
        private static BitmapSource toBitmapSource(System.Drawing.Icon icon)
        {
            using (icon)
            using (var bitmap = icon.ToBitmap())
            {
                IntPtr hBitmap = bitmap.GetHbitmap();
                // DeleteObject sits in finally, so the handle from GetHbitmap is freed even when
                // creating the WPF image throws.
                try
                {
                    return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                }
                finally
                {
                    DeleteObject(hBitmap);
                }
            }
        }

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
        
    }
}
