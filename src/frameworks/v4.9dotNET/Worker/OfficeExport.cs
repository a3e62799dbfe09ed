/*
 * Converts office documents to PDF by late-bound COM automation of whichever registered
 * application answers the requested kind. ProbeEngineToken picks the first registered ProgID from
 * a fixed pair, and Export starts that application, opens the file, exports it, closes it without
 * saving and then quits the application. Export returns null on success and a Chinese error
 * message otherwise.
 */
using System;
using System.IO;

namespace BatchPrintCN;

public static class OfficeExport
{
    /// <summary>首个可用的 ProgID，无则 none。</summary>
    public static string ProbeEngineToken(string kind)
    {
        // Any kind other than excel or powerpoint, including null or different casing, gets the
        // word pair.
        string[] ids = kind switch
        {
            "excel" => ["Excel.Application", "KET.Application"],
            "powerpoint" => ["PowerPoint.Application", "KWPP.Application"],
            _ => ["Word.Application", "KWps.Application"],
        };
        foreach (var id in ids)
            if (Type.GetTypeFromProgID(id) != null) return id;
        return "none";
    }

    /// <summary>经 COM 后期绑定导出 PDF。失败返回错误信息。</summary>
    public static string? Export(string inputPath, string outputPath, string kind)
    {
        string token = ProbeEngineToken(kind);
        if (token == "none") return "未找到本机 Office/WPS。";
        dynamic? app = null;
        try
        {
            app = Activator.CreateInstance(Type.GetTypeFromProgID(token)!)!;
            // Relative paths are resolved against this process's current directory before they
            // reach the other application.
            string src = Path.GetFullPath(inputPath), pdf = Path.GetFullPath(outputPath);
            if (kind == "excel")
            {
                var book = app.Workbooks.Open(src, 0, true);
                book.ExportAsFixedFormat(0, pdf);
                book.Close(false);
            }
            else if (kind == "powerpoint")
            {
                var pres = app.Presentations.Open(src, -1, 0, 0);
                pres.SaveAs(pdf, 32);
                pres.Close();
            }
            else
            {
                var doc = app.Documents.Open(src, false, true);
                doc.ExportAsFixedFormat(pdf, 17);
                doc.Close(false);
            }
            // A missing or zero-length output counts as failure even when no exception was thrown.
            return File.Exists(pdf) && new FileInfo(pdf).Length > 0 ? null : "Office/WPS 导出未生成 PDF 文件。";
        }
        catch (Exception ex) { return "Office/WPS 转换失败：" + ex.Message; }
        finally
        {
            // This runs on success and failure alike and is skipped when creation failed and app
            // is still null. Its own exception is caught so it cannot replace the message already
            // being returned.
            try { app?.Quit(); } catch { }
        }
    }
}
