/*
 * Loads a key=value translation table for the current UI culture's two-letter language, or from
 * en.txt when that file is absent. SelectLanguage replaces the whole static dictionary, and Get
 * reads from it; before the first SelectLanguage call the dictionary is empty, so Get returns null
 * for every key.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace GartaLin
{
    /// <summary>
    /// Переводы: файл translations/&lt;язык&gt;.txt, строки "ключ=значение", "\n" - перевод строки.
    /// </summary>
    public class TranslationsDataBase
    {
        private static Dictionary<string, string> texts = new Dictionary<string, string>();

        public static void SelectLanguage()
        {
            var file = PathUtils.GetPath("translations/" + CultureInfo.CurrentUICulture.TwoLetterISOLanguageName + ".txt");
            if (!File.Exists(file))
            {
                file = PathUtils.GetPath("translations/en.txt");
            }
            texts = new Dictionary<string, string>();
            foreach (var line in File.ReadAllLines(file))
            {
                var idx = line.IndexOf('=');
                // idx > 0 skips lines without '=' and lines whose key is empty. Lines starting
                // with '#' are skipped. Only the first '=' splits the line, so "a=b=c" maps "a" to
                // "b=c", and a later duplicate key overwrites an earlier one.
                if (idx > 0 && !line.StartsWith("#"))
                {
                    texts[line.Substring(0, idx).Trim()] = line.Substring(idx + 1).Trim().Replace("\\n", "\n");
                }
            }
        }

        public static string Get(string key)
        {
            string text;
            return key != null && texts.TryGetValue(key, out text) ? text : null;
        }
    }
}
