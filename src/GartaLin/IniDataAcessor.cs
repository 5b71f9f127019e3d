using IniParser.Model;

namespace GartaLin
{
    /// <summary>
    /// Чтение чисел из ini-файла со значениями по умолчанию.
    /// </summary>
    public class IniDataAcessor
    {
        private IniData data;

        public IniDataAcessor(IniData data)
        {
            this.data = data;
        }

        public float GetFloat(string section, string key, float defaultValue)
        {
            float value;
            // Invariant culture makes "1.5" parse on any locale. A missing section or an
            // unparsable value returns defaultValue.
            return float.TryParse(data[section] != null ? data[section][key] : null, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public int GetInt(string section, string key, int defaultValue)
        {
            int value;
            // This uses the current culture and integer style only, so "1.5" returns defaultValue.
            return int.TryParse(data[section] != null ? data[section][key] : null, out value) ? value : defaultValue;
        }
    }
}
