// 替身：代替 MiniPdf 包，把 docx/xlsx/pptx 的文字写成 PDF。
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace MiniSoftware;

public static class MiniPdf
{
    public static void ConvertToPdf(string inputPath, string outputPath)
    {
        using var zip = ZipFile.OpenRead(inputPath);
        IEnumerable<XElement> Parts(string prefix) => zip.Entries.Where(e => e.FullName.StartsWith(prefix))
            .OrderBy(e => e.FullName.Length).ThenBy(e => e.FullName).SelectMany(e => XDocument.Load(e.Open()).Descendants());
        IEnumerable<XElement> Of(IEnumerable<XElement> xs, string name) => xs.Where(e => e.Name.LocalName == name);
        string Text(XElement x) => string.Concat(Of(x.Descendants(), "t").Select(t => t.Value));

        var ext = Path.GetExtension(inputPath).ToLowerInvariant();
        var shared = Of(Parts("xl/sharedStrings"), "si").Select(Text).ToList();
        var lines = ext == ".xlsx"
            ? Of(Parts("xl/worksheets/sheet"), "row").Select(r => string.Join(" ", Of(r.Elements(), "c").Select(c =>
                Of(c.Elements(), "v").Select(v => (string)c.Attribute("t") == "s" ? shared[int.Parse(v.Value)] : v.Value).FirstOrDefault() ?? Text(c))))
            : Of(Parts(ext == ".docx" ? "word/document" : "ppt/slides/slide"), "p").Select(Text);

        var pages = lines.Chunk(50).DefaultIfEmpty([]).ToList();
        var objs = new List<string>
        {
            "<</Type/Catalog/Pages 2 0 R>>",
            $"<</Type/Pages/Count {pages.Count}/Kids[{string.Concat(pages.Select((_, i) => $"{6 + 2 * i} 0 R "))}]/MediaBox[0 0 595 842]/Resources<</Font<</F1 3 0 R>>>>>>",
            "<</Type/Font/Subtype/Type0/BaseFont/STSong-Light/Encoding/UniGB-UCS2-H/DescendantFonts[4 0 R]>>",
            "<</Type/Font/Subtype/CIDFontType0/BaseFont/STSong-Light/CIDSystemInfo<</Registry(Adobe)/Ordering(GB1)/Supplement 2>>/W[1 95 500]/FontDescriptor 5 0 R>>",
            "<</Type/FontDescriptor/FontName/STSong-Light/Flags 4/FontBBox[0 -120 1000 880]/ItalicAngle 0/Ascent 880/Descent -120/CapHeight 880/StemV 80>>",
        };
        foreach (var page in pages)
        {
            var text = "BT /F1 12 Tf 14 TL 50 814 Td\n" + string.Concat(page.Select(l => $"<{string.Concat(l.Select(ch => $"{(int)ch:X4}"))}>'\n")) + "ET";
            objs.Add($"<</Type/Page/Parent 2 0 R/Contents {objs.Count + 2} 0 R>>");
            objs.Add($"<</Length {text.Length}>>stream\n{text}\nendstream");
        }

        var pdf = new StringBuilder("%PDF-1.4\n");
        var xref = new StringBuilder($"xref\n0 {objs.Count + 1}\n0000000000 65535 f \n");
        for (int i = 0; i < objs.Count; i++)
        {
            xref.Append($"{pdf.Length:D10} 00000 n \n");
            pdf.Append($"{i + 1} 0 obj\n{objs[i]}\nendobj\n");
        }
        File.WriteAllText(outputPath, $"{pdf}{xref}trailer\n<</Size {objs.Count + 1}/Root 1 0 R>>\nstartxref\n{pdf.Length}\n%%EOF\n", Encoding.ASCII);
    }
}
