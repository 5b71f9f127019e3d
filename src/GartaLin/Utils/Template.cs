using System.Collections.Generic;

namespace GartaLin.Utils
{
    /// <summary>
    /// Подстановка значений в шаблон: {имя} заменяется значением.
    /// </summary>
    public class Template
    {
        public static string _(string template, Dictionary<string, string> data)
        {
            foreach (var item in data)
            {
                template = template.Replace("{" + item.Key + "}", item.Value);
            }
            return template;
        }
    }
}
