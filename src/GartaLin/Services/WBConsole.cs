/*
 * Runs debug console commands found by reflection over this assembly. Execute splits the line on
 * spaces. "help" lists the visible WBCommand methods. Otherwise, a public static method whose
 * WBCommand name matches is called with the whole argument array. Failing that, a name of the form
 * alias.Method goes to CallAlias, which finds a live MonoBehaviour of the aliased type and calls a
 * method of that name with converted string arguments. Results of non-void methods and errors go
 * to the Unity log.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using uFrame.Kernel;
using UnityEngine;

namespace GartaLin.Services
{
    /// <summary>
    /// Команда консоли: статический метод (object[] args), args[0] - имя команды, дальше ее аргументы.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class WBCommandAttribute : Attribute
    {
        public string name;
        public string description;
        public bool isHidden;

        public WBCommandAttribute(string name, string description, bool isHidden = false)
        {
            this.name = name;
            this.description = description;
            this.isHidden = isHidden;
        }
    }

    /// <summary>
    /// Имя сервиса в консоли: "имя.Метод аргументы" вызывает открытый метод сервиса.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class WBClassAliasAttribute : Attribute
    {
        public string alias;

        public WBClassAliasAttribute(string alias)
        {
            this.alias = alias;
        }
    }

    /// <summary>
    /// Отладочная консоль: выполняет строку команды и пишет ответ.
    /// </summary>
    public class WBConsole
    {
        public static void Log(string message)
        {
            Debug.Log("[console] " + message);
        }

        public static void LogError(string message)
        {
            Debug.Log("[console] error: " + message);
        }

        public static void Execute(string line)
        {
            // Repeated spaces produce no empty words, so a blank line yields no arguments and is
            // ignored.
            var args = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Cast<object>().ToArray();
            if (args.Length == 0)
            {
                return;
            }
            var name = (string)args[0];
            var types = typeof(WBConsole).Assembly.GetTypes();
            if (name == "help")
            {
                foreach (var command in types.SelectMany(t => t.GetMethods()).Select(m => m.GetCustomAttribute<WBCommandAttribute>()).Where(a => a != null && !a.isHidden))
                {
                    Log(command.name + " - " + command.description);
                }
                return;
            }
            foreach (var method in types.SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static)))
            {
                var command = method.GetCustomAttribute<WBCommandAttribute>();
                if (command != null && command.name == name)
                {
                    // The array is wrapped so it becomes the method's single object[] parameter
                    // instead of being spread over several parameters. args[0] is still the
                    // command name.
                    Invoke(method, null, new object[] { args });
                    return;
                }
            }
            var dot = name.IndexOf('.');
            // dot > 0 requires a non-empty alias before the dot. For "a.Show x", the alias is "a",
            // the method is "Show" and the single argument is "x".
            if (dot > 0)
            {
                var type = types.FirstOrDefault(t => t.GetCustomAttribute<WBClassAliasAttribute>()?.alias == name.Substring(0, dot));
                if (type != null)
                {
                    CallAlias(type, name.Substring(dot + 1), args.Skip(1).Cast<string>().ToArray());
                    return;
                }
            }
            LogError("Unknown command: " + name);
        }

        private static void CallAlias(Type type, string methodName, string[] args)
        {
            // Takes the first active MonoBehaviour of the type. Static methods still run when none
            // is found.
            var instance = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(x => type.IsInstanceOfType(x));
            // Names match ignoring case, and overloads are told apart only by argument count, so
            // the first method returned with that count is used.
            var method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .FirstOrDefault(m => string.Equals(m.Name, methodName, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == args.Length);
            if (method == null || instance == null && !method.IsStatic)
            {
                LogError("No " + methodName + " with " + args.Length + " arguments in " + type.Name);
                return;
            }
            try
            {
                // Enums parse by name, ignoring case. Other types use the invariant culture, so
                // "1.5" converts to a float whatever the device locale. Conversion errors are
                // caught below and logged.
                var values = method.GetParameters().Select((p, i) => p.ParameterType.IsEnum
                    ? Enum.Parse(p.ParameterType, args[i], true)
                    : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
                Invoke(method, instance, values);
            }
            catch (Exception e)
            {
                LogError(e.Message);
            }
        }

        private static void Invoke(MethodInfo method, object instance, object[] values)
        {
            try
            {
                var result = method.Invoke(instance, values);
                if (method.ReturnType != typeof(void))
                {
                    Log(method.Name + " = " + result);
                }
            }
            catch (TargetInvocationException e)
            {
                // Reports the exception thrown inside the called method rather than the reflection
                // wrapper.
                LogError(e.InnerException.Message);
            }
        }
    }
}
