// Stand-in for Syncfusion DocIO (Syncfusion.DocIO, Syncfusion.DocIO.DLS): an in-memory Word document with only the
// members the app calls. Save writes an Office Open XML Word document through DocumentFormat.OpenXml (whatever the
// FormatType; the file keeps the app's .doc name), and the stream constructor reads such a document back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;
using XP = DocumentFormat.OpenXml.ExtendedProperties;

namespace Syncfusion.DocIO
{
    public enum FormatType { Doc }
}

namespace Syncfusion.DocIO.DLS
{
    public enum PageNumberStyle { Arabic }
    public enum TabJustification { Right }
    public enum TabLeader { NoLeader }
    public enum FieldType { FieldPage, FieldNumPages }
    public enum BorderStyle { None, Single }

    public class MarginsF
    {
        internal readonly float Left, Top, Right, Bottom;
        public MarginsF(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    }

    public class DocumentProperties
    {
        internal DocumentProperties() { }
        public string Category { get; set; }
        public string Company { get; set; }
    }

    public class PageSetup
    {
        internal float Width = 595, Height = 842, FooterDistance = 36; // A4, points
        internal PageSetup() { }
        public MarginsF Margins { get; set; } = new MarginsF(72, 72, 72, 72);
        public int PageStartingNumber { get; set; } = 1;
        public bool RestartPageNumbering { get; set; }
        public PageNumberStyle PageNumberStyle { get; set; }
    }

    public class CharacterFormat
    {
        internal CharacterFormat() { }
        public float FontSize { get; set; } = 10;
        public bool Bold { get; set; }
    }

    public interface IWTextRange { CharacterFormat CharacterFormat { get; } }

    // A run of text, or a PAGE / NUMPAGES field when Field is set.
    internal class WTextRange : IWTextRange
    {
        internal string Text = "";
        internal FieldType? Field;
        public CharacterFormat CharacterFormat { get; } = new();
    }

    internal class Tab { internal float Position; internal TabJustification Justification; internal TabLeader Leader; }

    public class TabCollection
    {
        internal readonly List<Tab> List = new();
        internal TabCollection() { }
        public void AddTab(float position, TabJustification justification, TabLeader leader) =>
            List.Add(new Tab { Position = position, Justification = justification, Leader = leader });
    }

    public class ParagraphFormat { internal ParagraphFormat() { } public TabCollection Tabs { get; } = new(); }

    public interface IWParagraph
    {
        ParagraphFormat ParagraphFormat { get; }
        IWTextRange AppendText(string text);
        void AppendField(string fieldName, FieldType fieldType);
    }

    internal class WParagraph : IWParagraph
    {
        internal readonly List<WTextRange> Items = new();
        public ParagraphFormat ParagraphFormat { get; } = new();
        public IWTextRange AppendText(string text) { var r = new WTextRange { Text = text ?? "" }; Items.Add(r); return r; }
        public void AppendField(string fieldName, FieldType fieldType) => Items.Add(new WTextRange { Field = fieldType });
    }

    public class HeaderFooter
    {
        internal readonly List<WParagraph> Paragraphs = new();
        internal HeaderFooter() { }
        public IWParagraph AddParagraph() { var p = new WParagraph(); Paragraphs.Add(p); return p; }
    }

    public class HeadersFooters { internal HeadersFooters() { } public HeaderFooter Footer { get; } = new(); }

    public class Border
    {
        internal Border() { }
        public float LineWidth { get; set; }
        public BorderStyle BorderType { get; set; }
    }

    public class TableFormat
    {
        internal TableFormat() { }
        public Border Borders { get; } = new Border { LineWidth = 0.5f, BorderType = BorderStyle.Single };
    }

    public class CellBorders { internal CellBorders() { } public Border Bottom { get; } = new(); }
    public class CellFormat { internal CellFormat() { } public CellBorders Borders { get; } = new(); }

    public class WTableCell
    {
        internal readonly List<WParagraph> Paragraphs = new();
        internal WTableCell() { }
        public CellFormat CellFormat { get; } = new();
        public IWParagraph AddParagraph() { var p = new WParagraph(); Paragraphs.Add(p); return p; }
    }

    public interface IWTable
    {
        TableFormat TableFormat { get; }
        void ResetCells(int rows, int columns);
        WTableCell this[int row, int column] { get; }
    }

    internal class WTable : IWTable
    {
        internal readonly List<List<WTableCell>> Rows = new();
        public TableFormat TableFormat { get; } = new();
        public WTableCell this[int row, int column] => Rows[row][column];

        public void ResetCells(int rows, int columns)
        {
            Rows.Clear();
            for (int r = 0; r < rows; r++)
                Rows.Add(Enumerable.Range(0, columns).Select(_ => new WTableCell()).ToList());
        }
    }

    public interface IWSection
    {
        PageSetup PageSetup { get; }
        HeadersFooters HeadersFooters { get; }
        IWTable AddTable();
        IWParagraph AddParagraph();
    }

    // Body holds WParagraph and WTable items in document order.
    internal class WSection : IWSection
    {
        internal readonly List<object> Body = new();
        public PageSetup PageSetup { get; } = new();
        public HeadersFooters HeadersFooters { get; } = new();
        public IWTable AddTable() { var t = new WTable(); Body.Add(t); return t; }
        public IWParagraph AddParagraph() { var p = new WParagraph(); Body.Add(p); return p; }
    }

    public class WordDocument : IDisposable
    {
        internal readonly List<WSection> Sections = new();

        public WordDocument() { }
        /// <summary>
        /// Real DocIO reads a binary Word 97-2003 file for FormatType.Doc, but this stub ignores
        /// the type and reads only an Office Open XML package.
        /// </summary>
        public WordDocument(Stream stream, FormatType type) { Load(stream); }

        public DocumentProperties BuiltinDocumentProperties { get; } = new();

        public IWSection AddSection() { var s = new WSection(); Sections.Add(s); return s; }

        public void Close() => Sections.Clear();
        public void Dispose() => Close();

        // Writes the document as WordprocessingML; the stream stays open.
        public void Save(Stream stream, FormatType formatType)
        {
            // For FormatType.Doc, real DocIO writes the binary Word 97-2003 format, but here the
            // output is always an Office Open XML package, built in memory and then copied to the
            // caller's stream.
            var ms = new MemoryStream();
            using (var pkg = WordprocessingDocument.Create(ms, WordprocessingDocumentType.Document))
            {
                pkg.PackageProperties.Category = BuiltinDocumentProperties.Category;
                pkg.AddExtendedFilePropertiesPart().Properties = new XP.Properties(new XP.Company(BuiltinDocumentProperties.Company ?? ""));
                MainDocumentPart main = pkg.AddMainDocumentPart();
                var body = new W.Body();
                for (int i = 0; i < Sections.Count; i++)
                {
                    WSection s = Sections[i];
                    foreach (object b in s.Body)
                        body.Append(b is WTable t ? SaveTable(t, s.PageSetup) : SaveParagraph((WParagraph)b));
                    W.SectionProperties sp = SaveSection(s, main);
                    if (i == Sections.Count - 1) { body.Append(sp); continue; }
                    var last = s.Body.LastOrDefault() is WParagraph ? (W.Paragraph)body.LastChild : body.AppendChild(new W.Paragraph());
                    (last.ParagraphProperties ??= new W.ParagraphProperties()).Append(sp);
                }
                main.Document = new W.Document(body);
            }
            ms.Position = 0;
            ms.CopyTo(stream);
            stream.Flush();
        }

        static int Tw(float points) => (int)Math.Round(points * 20);
        static float Pt(double? twips, float otherwise) => twips == null ? otherwise : (float)(twips.Value / 20);

        static W.SectionProperties SaveSection(WSection s, MainDocumentPart main)
        {
            var sp = new W.SectionProperties();
            if (s.HeadersFooters.Footer.Paragraphs.Count > 0)
            {
                var fp = main.AddNewPart<FooterPart>();
                fp.Footer = new W.Footer(s.HeadersFooters.Footer.Paragraphs.Select(SaveParagraph));
                sp.Append(new W.FooterReference { Type = W.HeaderFooterValues.Default, Id = main.GetIdOfPart(fp) });
            }
            PageSetup ps = s.PageSetup;
            MarginsF m = ps.Margins;
            sp.Append(new W.PageSize { Width = (uint)Tw(ps.Width), Height = (uint)Tw(ps.Height) });
            sp.Append(new W.PageMargin
            {
                Top = Tw(m.Top),
                Bottom = Tw(m.Bottom),
                Left = (uint)Tw(m.Left),
                Right = (uint)Tw(m.Right),
                Header = 720,
                Footer = (uint)Tw(ps.FooterDistance),
                Gutter = 0
            });
            var pn = new W.PageNumberType { Format = W.NumberFormatValues.Decimal };
            if (ps.RestartPageNumbering) pn.Start = ps.PageStartingNumber;
            sp.Append(pn);
            return sp;
        }

        static W.Paragraph SaveParagraph(WParagraph p)
        {
            var wp = new W.Paragraph();
            if (p.ParagraphFormat.Tabs.List.Count > 0)
                wp.Append(new W.ParagraphProperties(new W.Tabs(p.ParagraphFormat.Tabs.List.Select(t =>
                    new W.TabStop { Val = W.TabStopValues.Right, Leader = W.TabStopLeaderCharValues.None, Position = Tw(t.Position) }))));
            foreach (WTextRange r in p.Items)
            {
                // Every run gets these fixed fonts because this stub's CharacterFormat has no font
                // name, while real DocIO lets each run set its own.
                var rp = new W.RunProperties(new W.RunFonts { Ascii = "DejaVu Sans", HighAnsi = "DejaVu Sans", EastAsia = "Droid Sans Fallback" });
                if (r.CharacterFormat.Bold) rp.Append(new W.Bold());
                rp.Append(new W.FontSize { Val = ((int)Math.Round(r.CharacterFormat.FontSize * 2)).ToString() });
                var run = new W.Run(rp, new W.Text(r.Field == null ? r.Text : "1") { Space = SpaceProcessingModeValues.Preserve });
                if (r.Field == null) wp.Append(run);
                else wp.Append(new W.SimpleField(run) { Instruction = r.Field == FieldType.FieldPage ? " PAGE " : " NUMPAGES " });
            }
            return wp;
        }

        static T SaveBorder<T>(Border b) where T : W.BorderType, new()
        {
            bool on = b.BorderType == BorderStyle.Single && b.LineWidth > 0;
            return new T { Val = on ? W.BorderValues.Single : W.BorderValues.None, Size = (uint)Math.Round(b.LineWidth * 8), Space = 0, Color = "000000" };
        }

        static W.Table SaveTable(WTable t, PageSetup ps)
        {
            int cols = Math.Max(1, t.Rows.Count == 0 ? 1 : t.Rows.Max(r => r.Count));
            int cw = Tw(ps.Width - ps.Margins.Left - ps.Margins.Right) / cols;
            Border b = t.TableFormat.Borders;
            var table = new W.Table(
                new W.TableProperties(
                    new W.TableWidth { Width = (cw * cols).ToString(), Type = W.TableWidthUnitValues.Dxa },
                    new W.TableBorders(SaveBorder<W.TopBorder>(b), SaveBorder<W.LeftBorder>(b), SaveBorder<W.BottomBorder>(b),
                        SaveBorder<W.RightBorder>(b), SaveBorder<W.InsideHorizontalBorder>(b), SaveBorder<W.InsideVerticalBorder>(b)),
                    new W.TableLayout { Type = W.TableLayoutValues.Fixed },
                    new W.TableCellMarginDefault(new W.TableCellLeftMargin { Width = 40, Type = W.TableWidthValues.Dxa },
                        new W.TableCellRightMargin { Width = 40, Type = W.TableWidthValues.Dxa })),
                new W.TableGrid(Enumerable.Range(0, cols).Select(_ => new W.GridColumn { Width = cw.ToString() })));
            foreach (List<WTableCell> row in t.Rows)
            {
                var tr = table.AppendChild(new W.TableRow(new W.TableRowProperties(new W.CantSplit())));
                foreach (WTableCell c in row)
                {
                    var tcp = new W.TableCellProperties(new W.TableCellWidth { Width = cw.ToString(), Type = W.TableWidthUnitValues.Dxa });
                    if (c.CellFormat.Borders.Bottom.BorderType == BorderStyle.Single)
                        tcp.Append(new W.TableCellBorders(SaveBorder<W.BottomBorder>(c.CellFormat.Borders.Bottom)));
                    tr.AppendChild(new W.TableCell(tcp)).Append(c.Paragraphs.Count == 0 ? new[] { new W.Paragraph() } : c.Paragraphs.Select(SaveParagraph));
                }
            }
            return table;
        }

        void Load(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            ms.Position = 0;
            using (var pkg = WordprocessingDocument.Open(ms, false))
            {
                BuiltinDocumentProperties.Category = pkg.PackageProperties.Category;
                BuiltinDocumentProperties.Company = pkg.ExtendedFilePropertiesPart?.Properties?.Company?.Text;
                MainDocumentPart main = pkg.MainDocumentPart;
                var s = new WSection();
                foreach (OpenXmlElement el in main.Document.Body.ChildElements)
                {
                    W.SectionProperties sp = el as W.SectionProperties;
                    if (el is W.Paragraph p)
                    {
                        s.Body.Add(LoadParagraph(p));
                        sp = p.ParagraphProperties?.GetFirstChild<W.SectionProperties>();
                    }
                    else if (el is W.Table t)
                        s.Body.Add(LoadTable(t));
                    if (sp == null) continue;
                    LoadSection(s, sp, main);
                    Sections.Add(s);
                    s = new WSection();
                }
                if (s.Body.Count > 0) Sections.Add(s);
            }
        }

        static void LoadSection(WSection s, W.SectionProperties sp, MainDocumentPart main)
        {
            PageSetup ps = s.PageSetup;
            var size = sp.GetFirstChild<W.PageSize>();
            var m = sp.GetFirstChild<W.PageMargin>();
            ps.Width = Pt(size?.Width?.Value, ps.Width);
            ps.Height = Pt(size?.Height?.Value, ps.Height);
            ps.Margins = new MarginsF(Pt(m?.Left?.Value, 72), Pt(m?.Top?.Value, 72), Pt(m?.Right?.Value, 72), Pt(m?.Bottom?.Value, 72));
            ps.FooterDistance = Pt(m?.Footer?.Value, ps.FooterDistance);
            var pn = sp.GetFirstChild<W.PageNumberType>();
            if (pn?.Start != null) { ps.RestartPageNumbering = true; ps.PageStartingNumber = pn.Start.Value; }
            // Only the default footer is read, while real DocIO also loads headers and first-page
            // and even-page footers.
            var fr = sp.Elements<W.FooterReference>().FirstOrDefault(f => f.Type == null || f.Type.Value == W.HeaderFooterValues.Default);
            if (fr?.Id != null && main.GetPartById(fr.Id.Value) is FooterPart fp)
                foreach (W.Paragraph p in fp.Footer.Elements<W.Paragraph>())
                    s.HeadersFooters.Footer.Paragraphs.Add(LoadParagraph(p));
        }

        static WTextRange LoadRun(W.Run r, FieldType? field)
        {
            var item = new WTextRange { Text = string.Concat(r.Elements<W.Text>().Select(t => t.Text)), Field = field };
            W.RunProperties rp = r.RunProperties;
            if (rp?.FontSize?.Val != null) item.CharacterFormat.FontSize = float.Parse(rp.FontSize.Val.Value, CultureInfo.InvariantCulture) / 2;
            item.CharacterFormat.Bold = rp?.Bold != null && (rp.Bold.Val == null || rp.Bold.Val.Value);
            return item;
        }

        static WParagraph LoadParagraph(W.Paragraph p)
        {
            var wp = new WParagraph();
            foreach (W.TabStop ts in p.ParagraphProperties?.Tabs?.Elements<W.TabStop>() ?? Enumerable.Empty<W.TabStop>())
                wp.ParagraphFormat.Tabs.AddTab(Pt(ts.Position?.Value, 0), TabJustification.Right, TabLeader.NoLeader);
            // Only plain runs and simple fields are read, so hyperlinks, complex fields and other
            // inline content are dropped, all of which real DocIO keeps.
            foreach (OpenXmlElement el in p.ChildElements)
            {
                if (el is W.Run r) wp.Items.Add(LoadRun(r, null));
                else if (el is W.SimpleField f)
                {
                    string ins = f.Instruction?.Value ?? "";
                    FieldType? type = ins.Contains("NUMPAGES") ? FieldType.FieldNumPages : ins.Contains("PAGE") ? FieldType.FieldPage : (FieldType?)null;
                    foreach (W.Run fr in f.Elements<W.Run>().Take(type == null ? int.MaxValue : 1))
                        wp.Items.Add(LoadRun(fr, type));
                }
            }
            return wp;
        }

        static void LoadBorder(Border b, W.BorderType bt)
        {
            if (bt == null) return;
            b.BorderType = bt.Val?.Value == W.BorderValues.Single ? BorderStyle.Single : BorderStyle.None;
            b.LineWidth = (bt.Size?.Value ?? 0) / 8f;
        }

        static WTable LoadTable(W.Table t)
        {
            var table = new WTable();
            // Only the top border is read, and it stands for all six table borders, while real
            // DocIO keeps each border separately.
            LoadBorder(table.TableFormat.Borders, t.GetFirstChild<W.TableProperties>()?.TableBorders?.TopBorder);
            foreach (W.TableRow tr in t.Elements<W.TableRow>())
            {
                var row = new List<WTableCell>();
                foreach (W.TableCell tc in tr.Elements<W.TableCell>())
                {
                    var c = new WTableCell();
                    LoadBorder(c.CellFormat.Borders.Bottom, tc.TableCellProperties?.TableCellBorders?.BottomBorder);
                    var paras = tc.Elements<W.Paragraph>().ToList();
                    if (!(paras.Count == 1 && !paras[0].HasChildren)) // a lone bare paragraph is only Word's filler
                        c.Paragraphs.AddRange(paras.Select(LoadParagraph));
                    row.Add(c);
                }
                table.Rows.Add(row);
            }
            return table;
        }
    }
}
