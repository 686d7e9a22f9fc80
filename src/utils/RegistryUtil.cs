/*
 * Opens a registry key for writing from a full path naming its root hive, by cutting the hive name
 * and its backslash off the front; other hives give null.
 */
using Microsoft.Win32;
using System;

namespace DirCleaner.utils
{
    public class RegistryUtil
    {
        public RegistryKey openRootRegistryKey(String registryPath)
        {
            if (registryPath.StartsWith("HKEY_CLASSES_ROOT"))
            {
                return Registry.ClassesRoot.OpenSubKey(registryPath.Substring(18 , registryPath.Length-18),true);
            }
            else if (registryPath.StartsWith("HKEY_LOCAL_MACHINE"))
            {
                // 19 skips "HKEY_LOCAL_MACHINE\", one character longer than the other two root
                // prefixes.
                return Registry.LocalMachine.OpenSubKey(registryPath.Substring(19, registryPath.Length - 19), true);
            }
            else if (registryPath.StartsWith("HKEY_CURRENT_USER"))
            {
                return Registry.CurrentUser.OpenSubKey(registryPath.Substring(18, registryPath.Length - 18), true);
            }
            return null;
        }

    }
}
