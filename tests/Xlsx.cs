/*
 * Reads and writes .xlsx files as plain zip archives of SpreadsheetML XML, with no spreadsheet
 * library. SheetName and Rows read the workbook part and the first worksheet part, resolving
 * shared strings and inline strings into text. Build writes the fewest parts a workbook needs,
 * with one sheet and every cell an inline string. Rows pads column gaps with empty strings, so a
 * null that Build leaves out reads back as "", while trailing empty cells are left out and rows
 * can be shorter than the header.
 */
using System.IO.Compression;
using System.Security;
using System.Xml.Linq;

namespace EasyTracker.Tests;

/// <summary>Reads the first sheet of a downloaded .xlsx as text rows, and builds a one-sheet .xlsx to upload.</summary>
public static class Xlsx
{
    private static readonly XNamespace Main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";

    public static string SheetName(byte[] file)
    {
        using var zip = new ZipArchive(new MemoryStream(file));
        // The first sheet element in workbook.xml gives the name of the first sheet.
        return XDocument.Load(zip.GetEntry("xl/workbook.xml").Open()).Descendants(Main + "sheet").First().Attribute("name").Value;
    }

    public static List<string[]> Rows(byte[] file)
    {
        using var zip = new ZipArchive(new MemoryStream(file));
        // The shared-string table is optional; each entry joins all its t runs, so rich text with
        // several runs reads as one string.
        var shared = zip.GetEntry("xl/sharedStrings.xml") is { } entry
            ? XDocument.Load(entry.Open()).Root.Elements(Main + "si").Select(si => string.Concat(si.Descendants(Main + "t").Select(t => t.Value))).ToList()
            : [];
        // Takes the first entry in zip order whose name starts with the worksheet prefix.
        var sheet = zip.Entries.First(e => e.FullName.StartsWith("xl/worksheets/sheet"));
        return XDocument.Load(sheet.Open()).Descendants(Main + "row").Select(row =>
        {
            var cells = new List<string>();
            foreach (var cell in row.Elements(Main + "c"))
            {
                // Turns the letters of the cell reference into a 1-based column: "C4" gives 3,
                // "AB2" gives 1*26+2 = 28.
                var column = cell.Attribute("r").Value.TakeWhile(char.IsLetter).Aggregate(0, (n, c) => n * 26 + c - 'A' + 1);
                while (cells.Count < column - 1) cells.Add("");
                // A cell's value is its v element, otherwise its first inline t text, otherwise
                // "".
                var value = (string)cell.Element(Main + "v") ?? (string)cell.Descendants(Main + "t").FirstOrDefault() ?? "";
                // Type s means the value is an index into the shared strings.
                cells.Add((string)cell.Attribute("t") == "s" ? shared[int.Parse(value)] : value);
            }
            return cells.ToArray();
        }).ToList();
    }

    /// <summary>A workbook with one sheet; every cell is text, and a null leaves the cell out.</summary>
    public static byte[] Build(string sheetName, params string[][] rows)
    {
        var stream = new MemoryStream();
        // leaveOpen keeps the stream usable after the archive is disposed, which writes the zip's
        // central directory.
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
        {
            void Add(string name, string xml)
            {
                using var writer = new StreamWriter(zip.CreateEntry(name).Open());
                writer.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + xml);
            }
            const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            // The content types map the workbook and sheet parts to their spreadsheet types.
            Add("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
            Add("_rels/.rels", $"<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"{rel}/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
            Add("xl/workbook.xml", $"<workbook xmlns=\"{Main}\" xmlns:r=\"{rel}\"><sheets><sheet name=\"{SecurityElement.Escape(sheetName)}\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
            Add("xl/_rels/workbook.xml.rels", $"<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"{rel}/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
            // Cell references come from the position, column 0 becoming A and column 2 becoming C,
            // with rows numbered from 1; values are XML-escaped and null cells are left out.
            var data = string.Concat(rows.Select((row, r) => $"<row r=\"{r + 1}\">" + string.Concat(row.Select((value, c) => value == null ? "" :
                $"<c r=\"{(char)('A' + c)}{r + 1}\" t=\"inlineStr\"><is><t>{SecurityElement.Escape(value)}</t></is></c>")) + "</row>"));
            Add("xl/worksheets/sheet1.xml", $"<worksheet xmlns=\"{Main}\"><sheetData>{data}</sheetData></worksheet>");
        }
        // Runs after the using block, so the bytes form a complete archive.
        return stream.ToArray();
    }
}
