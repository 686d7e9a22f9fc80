/*
 * Keeps one static dictionary that is loaded from the preference file on first use and rewritten
 * whole on every save, all under one lock. Json.NET reads whole numbers back as long, so stored
 * numbers must be cast to long, as the tests do.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace DirCleaner.datas
{
    /// <summary>
    /// Small key-value store kept as JSON in ./preference.json. Whole numbers come back as long.
    /// </summary>
    public class SharedPreferenceData
    {
        private const string dataFile = "./preference.json";
        private static readonly object dataLock = new object();
        private static Dictionary<string, object> data;

        public static void InitData()
        {
            lock (dataLock)
            {
                data = File.Exists(dataFile)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(dataFile))
                    : null;
                // A file holding JSON null also deserializes to null, so both that case and a
                // missing file start with an empty dictionary.
                data ??= new Dictionary<string, object>();
            }
        }

        public static object GetDirCleanerData(string key, object defaultValue)
        {
            lock (dataLock)
            {
                // InitData takes the same lock again; C# locks are reentrant on one thread, so
                // this call does not deadlock.
                if (data == null) InitData();
                // A key stored with a null value returns the default, just as a missing key does.
                return data.TryGetValue(key, out var value) && value != null ? value : defaultValue;
            }
        }

        public static void SaveDirCleanerData(string key, object value)
        {
            lock (dataLock)
            {
                if (data == null) InitData();
                data[key] = value;
                File.WriteAllText(dataFile, JsonConvert.SerializeObject(data));
            }
        }
    }
}
