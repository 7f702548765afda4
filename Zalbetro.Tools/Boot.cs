/*
 * Prepares the current process to find native GDAL and FileGDB libraries by appending folders to
 * its PATH and, for GDAL, setting GDAL_DRIVER_PATH. Each base folder comes from an app setting or,
 * if that is missing, from a default subfolder next to the running executable. The changes apply
 * only to this process's environment.
 */
using System;
using System.Configuration;
using System.IO;
using System.Diagnostics;

namespace Zalbetro.Tools
{
    public static class Boot
    {

        public static void AddFolderToEnvironmentPath(string path)
        {
            string currentPath = Environment.GetEnvironmentVariable("PATH");
            // Appending keeps existing entries ahead of the new folder. Repeated calls add
            // duplicates, and an unset PATH yields ";folder".
            string updatedPath = currentPath + ";" + path;
            Environment.SetEnvironmentVariable("PATH", updatedPath);
        }

        public static string GetCurrentProcessFolder() 
        {
            return Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
        }

        private static string DefaultFileGdbApiFolder = "Gdal";
        private static string ConfigKeyFileGdbApiLocation = "FileGdbApiLocation";

        /// <summary>
        /// Example: the setting "Native" gives exeFolder\Native, a rooted "D:\Gdal" is returned
        /// unchanged, and a missing or empty setting gives exeFolder plus defaultFolder.
        /// </summary>
        public static string GetConfiguredFolder(string configurationKey, string defaultFolder)
        {
            string path = ConfigurationManager.AppSettings[configurationKey];

            if (string.IsNullOrEmpty(path))
            {
                path = GetCurrentProcessFolder() + @"\" + defaultFolder;
            }
            else
            {
                if (!Path.IsPathRooted(path))
                {
                    path = GetCurrentProcessFolder() + @"\" + path;
                }
            }

            return path;
        }

        public static void InitFileGdbApi()
        {
            //read config file if present
            //get location for native gdb 
            string path = GetConfiguredFolder(ConfigKeyFileGdbApiLocation, DefaultFileGdbApiFolder);
            AddFolderToEnvironmentPath(path);
        }

        private static string DefaultGdalFolder = "Gdal";
        private static string DefaultGdalNetFolder = "Net";
        private static string DefaultGdalPluginsFolder = "Plugins";
        /// <summary>
        /// This is the same folder as the plugins folder, so GDAL_DRIVER_PATH points at the Plugins
        /// subfolder.
        /// </summary>
        private static string DefaultGdalDriversFolder = "Plugins";
        private static string ConfigKeyGdalLocation = "GdalLocation";

        public static void InitGdal()
        {
            var path = GetConfiguredFolder(ConfigKeyGdalLocation, DefaultGdalFolder);

            AddFolderToEnvironmentPath(path);

            // This is appended after the base folder, so the base folder is searched first.
            AddFolderToEnvironmentPath(path + "\\" + DefaultGdalPluginsFolder);

            // Add Net folder
            AddFolderToEnvironmentPath(path + "\\" + DefaultGdalNetFolder);

            // Set the path for native driver discovery - used to search for native drivers
            Environment.SetEnvironmentVariable("GDAL_DRIVER_PATH", path + "\\" + DefaultGdalDriversFolder + ";");
        }

    }
}
