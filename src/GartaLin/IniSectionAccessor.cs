/*
 * Typed reading of one ini section. Every getter goes through GetString, so a missing key or a
 * value that does not parse falls back to the caller's default. Arrays are comma lists with each
 * item trimmed, and resource lists are parsed by ParseString.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using IniParser.Model;

namespace GartaLin
{
    /// <summary>
    /// Значения одной секции конфигурации. Массив - значения через запятую,
    /// ресурсы - "ТИП:количество" через запятую.
    /// </summary>
    public class IniSectionAccessor
    {
        private KeyDataCollection keys;

        public IniSectionAccessor(KeyDataCollection keys)
        {
            this.keys = keys;
        }

        public string GetString(string key, string defaultValue)
        {
            // Values come back exactly as stored; only the array and resource readers trim them.
            return keys.ContainsKey(key) ? keys[key] : defaultValue;
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            int value;
            // Integers and floats are read with the invariant culture, so "1.5" parses the same
            // under any system locale.
            return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public float GetFloat(string key, float defaultValue)
        {
            float value;
            return float.TryParse(GetString(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public bool GetBool(string key, bool defaultValue)
        {
            var value = GetString(key, null);
            if (value == null)
            {
                return defaultValue;
            }
            // Only "1" or "true" in any case counts as true; any other value that is present, such
            // as "yes", gives false rather than the default.
            return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        public string[] GetStringArray(string key)
        {
            var value = GetString(key, null);
            if (string.IsNullOrEmpty(value))
            {
                return new string[0];
            }
            // "a, b,c" gives a, b and c; "a,,b" keeps an empty middle item.
            var items = value.Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = items[i].Trim();
            }
            return items;
        }

        public Resource[] GetResources(string key)
        {
            return ParseString(GetString(key, null));
        }

        public static Resource[] ParseString(string value)
        {
            var result = new List<Resource>();
            if (!string.IsNullOrEmpty(value))
            {
                foreach (var item in value.Split(','))
                {
                    var parts = item.Split(':');
                    // Empty items, such as the one after a trailing comma, are skipped.
                    if (parts[0].Trim().Length == 0)
                    {
                        continue;
                    }
                    // Type names ignore case. An unknown name makes Enum.Parse throw, and a count
                    // that is not a number makes int.Parse throw.
                    var type = (Resource.eType)Enum.Parse(typeof(Resource.eType), parts[0].Trim(), true);
                    // "FOOD:3, gold" gives FOOD 3 and GOLD 1, because a missing count means 1.
                    result.Add(new Resource(type, parts.Length > 1 ? int.Parse(parts[1].Trim()) : 1));
                }
            }
            return result.ToArray();
        }
    }
}
