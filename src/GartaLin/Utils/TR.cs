namespace GartaLin.Utils
{
    /// <summary>
    /// Перевод строки по ключу.
    /// </summary>
    public class TR
    {
        /// <summary>Перевод, или сам ключ, если перевода нет (пустая строка вместо ключа null).</summary>
        public static string _(string key)
        {
            return TranslationsDataBase.Get(key) ?? key ?? string.Empty;
        }

        /// <summary>Перевод, или пустая строка, если перевода нет.</summary>
        public static string emptydefault(string key)
        {
            return TranslationsDataBase.Get(key) ?? string.Empty;
        }
    }
}
