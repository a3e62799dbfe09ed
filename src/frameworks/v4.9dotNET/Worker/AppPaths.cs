/*
 * Creates a per-user log folder under local application data and appends timestamped lines to one
 * file per day. Call Init before Write: until then LogDir is empty and the log file name resolves
 * against the current directory.
 */
using System;
using System.IO;

namespace BatchPrintCN;

public static class AppPaths
{
    public static string LogDir = "";

    /// <summary>创建日志目录。</summary>
    public static void Init()
    {
        LogDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BatchPrintCN", "logs");
        Directory.CreateDirectory(LogDir);
    }
}

public static class FileLogger
{
    /// <summary>追加一行到当日日志；失败忽略。</summary>
    public static void Write(string message)
    {
        try
        {
            var now = DateTime.Now;
            // Lines end with a bare newline, and any I/O failure is swallowed by the empty catch.
            File.AppendAllText(Path.Combine(AppPaths.LogDir, $"{now:yyyyMMdd}.log"), $"{now:HH:mm:ss} {message}\n");
        }
        catch { }
    }
}
