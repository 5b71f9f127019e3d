using System;
using System.IO;

/// <summary>
/// Пути к файлам игры: относительно папки, где лежит игра.
/// </summary>
public class PathUtils
{
    public static string GetPath(string relativePath)
    {
        return Path.Combine(AppContext.BaseDirectory, relativePath);
    }
}
