/*
 * Provides static file helpers for the cache classes. It builds paths under
 * ApplicationMain.PersistentDataPath, either in a per-user folder or in "common". It reads, writes
 * and deletes text files while swallowing every exception, so callers see failure only as a
 * default value, an unchanged file or a missing file.
 */
using System;
using System.IO;

using UnityEngine;
using SimpleJSON;

using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Caches
{
    public class AppCache : AppModel
    {
        public static string GetUserPersistancePath(ulong userId, string fileName)
        {
            // Example: user 42 and "cardbox.json" give PersistentDataPath + "/42/cardbox.json".
            return ApplicationMain.PersistentDataPath + "/" + userId + "/" + fileName;
        }

        public static string GetDevicePersistancePath(string fileName)
        {
            return ApplicationMain.PersistentDataPath + "/common/" + fileName;
        }

        public static string Restore(string path)
        {
            return Restore(path, null);
        }

        public static string Restore(string path, string defaultValue)
        {
            string result = null;
            try
            {
                if (File.Exists(path))
                {
                    result = File.ReadAllText(path);
                }
            }
            catch (Exception) { }

            // A missing file and a read error both give defaultValue.
            result = (result == null) ? defaultValue : result;

            return result;
        }

        public static void Save(string path, string data)
        {
            try
            {
                string dir = Path.GetDirectoryName(path);
                // The parent folder is created first because File.WriteAllText does not create
                // directories.
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                File.WriteAllText(path, data);
            }
            catch (Exception) { }
        }

        public static void Delete(string path)
        {
            try
            {
                // File.Delete does not throw for a missing file, and any other error is swallowed.
                File.Delete(path);
            }
            catch (Exception) { }
        }
    }
}
