/*
 * Reads game configuration from ini files under the game folder. Each table is one file, parsed on
 * first request and kept for later calls, and sections are handed out through IniSectionAccessor.
 */
using System.Collections.Generic;
using System.IO;
using IniParser;
using IniParser.Model;

namespace GartaLin
{
    /// <summary>
    /// Конфигурация игры: таблица - файл config/&lt;таблица&gt;.ini, ключ - секция в нем.
    /// </summary>
    public class ConfigDatabase
    {
        private static ConfigDatabase _instance;

        private Dictionary<string, IniData> tables = new Dictionary<string, IniData>();

        public static ConfigDatabase instance
        {
            // Made on first use and shared from then on.
            get { return _instance ?? (_instance = new ConfigDatabase()); }
        }

        public IniSectionAccessor GetSection(string table, string key)
        {
            var data = GetTable(table);
            // A missing section becomes an empty accessor, so every getter returns its default.
            return new IniSectionAccessor(data.Sections.ContainsSection(key) ? data.Sections[key] : new KeyDataCollection());
        }

        /// <summary>Вся таблица (файл читается один раз; нет файла - пустая таблица).</summary>
        public IniData GetTable(string table)
        {
            IniData data;
            // A missing file is cached as an empty table, so the file is not looked for again on
            // later calls.
            if (!tables.TryGetValue(table, out data))
            {
                var file = PathUtils.GetPath("config/" + table + ".ini");
                data = File.Exists(file) ? new FileIniDataParser().ReadFile(file) : new IniData();
                tables[table] = data;
            }
            return data;
        }
    }
}
