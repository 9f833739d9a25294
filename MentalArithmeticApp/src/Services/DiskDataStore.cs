/*
 * Keeps arithmetic items in memory and stores them as JSON in the local application-data folder,
 * with a separate file for output settings. Adding an item or saving a list rewrites the whole
 * items file from the in-memory list. Reading the file replaces that list only when the file holds
 * at least one item. Output settings are read and written by static methods that share no state
 * with the item list.
 */
using System;
using System.IO;
using System.Collections.Generic;
using MAApp.Models;
using Bellanex.MentalArithmetic;
using Newtonsoft.Json;

namespace MAApp.Services
{
    class DiskDataStore : IDataStore<ArithItem>
    {
        /// <summary>
        /// Type names are written into the JSON so that a list mixing ArithItem subclasses reads
        /// back as the same concrete types.
        /// </summary>
        JsonSerializerSettings _settings = new JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.All //全解析类型，会在生成的文件中插入类名
        };

        List<ArithItem> items;
        public DiskDataStore()
        {
            items = new List<ArithItem>();
        }

        public bool AddItemAsync(ArithItem item)
        {
            items.Add(item);

            var json = JsonConvert.SerializeObject(items, _settings);
            // The whole list is serialized on every add, so after each add the file matches the
            // in-memory list.
            System.IO.File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "data.txt"), json);
            return true;
        }

        public static OutputSetting GetOutputSetting()
        {
            OutputSetting setting = null;
            try
            {
                var json = System.IO.File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OutputSetting.txt"));
                if (!string.IsNullOrEmpty(json))
                {
                    var sett = JsonConvert.DeserializeObject<OutputSetting>(json);
                    if (sett != null)
                    {
                        setting = sett;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Any failed read, failed parse or empty content falls back to 3 columns, font size 17
            // and Word output, and CellSpacing stays 0.
            if (setting == null)
            {
                setting = new OutputSetting
                {
                    ColNum = 3,
                    FontSize = 17,
                    Format = OutputFormat.Word
                };
            }
            return setting;
        }

        public static void SaveOutputSetting(OutputSetting s)
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "OutputSetting.txt");
            // This is written without type names, which matches the plain deserialization in
            // GetOutputSetting.
            var json = JsonConvert.SerializeObject(s);
            System.IO.File.WriteAllText(path, json);
        }

        public IEnumerable<ArithItem> GetItemsAsync()
        {
            try
            {
                var json = System.IO.File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "data.txt"));
                if (!string.IsNullOrEmpty(json))
                {
                    var items = JsonConvert.DeserializeObject<List<ArithItem>>(json, _settings);
                    // A null or empty parsed list keeps the current in-memory list instead of
                    // replacing it, and a missing file also just returns that list.
                    if (items?.Count > 0)
                    {
                        this.items = items;
                    }
                }
            }
            catch(FileNotFoundException)
            { }
            catch(Exception)
            {
                // 读不出的数据另存一份，免得下次保存时被覆盖
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "data.txt");
                // This overwrites any earlier backup, then rethrows so the caller can report the
                // failure.
                System.IO.File.Copy(path, path + ".bak", true);
                throw;
            }
            return this.items;
        }

        public void Save(List<ArithItem> list)
        {
            // The caller's list becomes the in-memory list itself, not a copy, and then the file
            // is rewritten from it.
            items = list;
            var json = JsonConvert.SerializeObject(items, _settings);
            System.IO.File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "data.txt"), json);
        }
    }
}
