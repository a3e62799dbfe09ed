/*
 * Converts one document to PDF in a single run and reports the result through the exit code. Main
 * reads --in, --out, --kind and --engine value pairs and checks that the source exists. It uses
 * MiniPdf only when minipdf is requested and the extension is docx, xlsx or pptx; otherwise it
 * goes through OfficeExport. Both paths return null on success or an error string, which becomes
 * exit 0 or 1.
 */
using System;
using System.IO;
using MiniSoftware;

namespace BatchPrintCN;

public static class MiniPdfConvert
{
    /// <summary>MiniPdf 纯托管引擎可直接处理的输入格式（新格式）。老格式须走本机 Office。</summary>
    public static bool CanHandle(string inputPath)
    {
        // A null path becomes empty and gives false; the extension is lowercased, so "A.DOCX"
        // qualifies.
        string ext = Path.GetExtension(inputPath ?? "").ToLowerInvariant();
        return ext is ".docx" or ".xlsx" or ".pptx";
    }

    /// <summary>源文件 → PDF（同步）。失败返回错误信息。</summary>
    public static string? Export(string inputPath, string outputPath)
    {
        try
        {
            FileLogger.Write("Worker 引擎：MiniPdf（纯托管，无 Office 依赖）");
            MiniPdf.ConvertToPdf(inputPath, outputPath);
            // A missing or zero-length output counts as failure even when ConvertToPdf did not
            // throw.
            return File.Exists(outputPath) && new FileInfo(outputPath).Length > 0
                ? null
                : "MiniPdf 导出未生成 PDF 文件。";
        }
        catch (Exception ex) { return "MiniPdf 转换失败：" + ex.Message; }
    }
}

/// <summary>
/// 一次性转换 Worker：
///  - 指定 --engine minipdf 且文件为 docx/xlsx/pptx → 纯托管 MiniPdfConvert（无 Office 依赖）；
///  - 其余情况走 OfficeExport.Export，配合 --kind 选择 Word/Excel/PowerPoint。
///
/// 由主进程调用。退出码 0 成功，1 导出失败，2 参数/文件错误。
/// stdout 输出 ENGINE=引擎标识，便于引擎确认与排障。
/// </summary>
internal static class Program
{
    private static int Main(string[] args)
    {
        AppPaths.Init();

        string? input = null, output = null;
        string kind = "word", engine = "com";
        // A flag with no following value is ignored, unknown tokens are skipped, and a repeated
        // flag keeps its last value; i is not advanced past a value, so each value is also checked
        // as a flag.
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--in" when i + 1 < args.Length: input = args[i + 1]; break;
                case "--out" when i + 1 < args.Length: output = args[i + 1]; break;
                case "--kind" when i + 1 < args.Length: kind = args[i + 1]; break;
                case "--engine" when i + 1 < args.Length: engine = args[i + 1]; break;
            }
        }

        FileLogger.Write("Worker 启动：" + string.Join(" ", args));

        // Exits with 2 before any engine is chosen, so no ENGINE line is written.
        if (string.IsNullOrEmpty(input) || string.IsNullOrEmpty(output) || !File.Exists(input))
        {
            FileLogger.Write("Worker 参数不足或源文件不存在。");
            return 2;
        }

        var ext = Path.GetExtension(input).ToLowerInvariant();
        try
        {
            // 引擎优先级：
            //   --engine minipdf  且 扩展名 ∈ [docx,xlsx,pptx]  → MiniPdf（纯托管，无 Office）
            //   否则（--engine minipdf 但为老格式 doc/xls/ppt）  → 本机 Office/WPS 回退
            //   --engine com（默认）           → 本机 Office/WPS(COM)
            string engineToken;
            string? err;
            // Any engine other than minipdf (in any letter case) takes the Office path; kind is
            // passed through without checks.
            bool wantMini = string.Equals(engine, "minipdf", StringComparison.OrdinalIgnoreCase);
            if (wantMini && MiniPdfConvert.CanHandle(input))
            {
                engineToken = "minipdf";
                err = MiniPdfConvert.Export(input, output);
            }
            else
            {
                if (wantMini)
                    FileLogger.Write("引擎：COM(回退)——MiniPdf 不支持 " + ext + " 老格式，回退本机 Office/WPS。");
                engineToken = OfficeExport.ProbeEngineToken(kind);
                err = OfficeExport.Export(input, output, kind);
            }

            // Written on success and on failure; a failed console write is ignored, so it never
            // changes the exit code.
            try { Console.Out.WriteLine("ENGINE=" + engineToken); } catch { /* 无控制台忽略 */ }

            if (err != null)
            {
                FileLogger.Write("Worker 转换失败：" + err);
                return 1;
            }
            FileLogger.Write("Worker 转换成功：" + output);
            return 0;
        }
        catch (Exception ex)
        {
            FileLogger.Write("Worker 异常：" + ex);
            return 1;
        }
    }
}
