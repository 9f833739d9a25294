// Stand-in for Syncfusion.Pdf (Syncfusion.Pdf, .Graphics, .Tables, .Grid) and Syncfusion.Drawing: only the members
// the app calls. Pages record their drawing operations; Save builds a PDFsharp 6 document from them (A4 pages,
// 40pt margins, the top template drawn on every page) with the fonts embedded.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;
using XDocument = PdfSharp.Pdf.PdfDocument;

namespace Syncfusion.Drawing
{
    public struct PointF
    {
        /// <summary>
        /// X and Y are internal fields here, whereas in Syncfusion.Drawing they are public
        /// properties.
        /// </summary>
        internal float X, Y;
        public PointF(float x, float y) { X = x; Y = y; }
    }

    public struct SizeF
    {
        internal float Height;
        internal SizeF(float width, float height) { Width = width; Height = height; }
        public float Width { get; }
    }

    public struct RectangleF
    {
        internal float X, Y, Width, Height;
        public RectangleF(float x, float y, float width, float height) { X = x; Y = y; Width = width; Height = height; }
    }
}

namespace Syncfusion.Pdf
{
    public enum PdfCompressionLevel { Best }

    public class PdfDocument : IDisposable
    {
        internal float Margin = 40;
        internal readonly List<PdfPage> PageList = new();

        public PdfDocument() { Pages = new PdfPageCollection(this); }

        public PdfCompressionLevel Compression { get; set; }
        public PdfPageCollection Pages { get; }
        public PdfDocumentTemplate Template { get; } = new();
        internal float TopHeight => Template.Top == null ? 0 : Template.Top.Bounds.Height;

        public void Save(Stream stream)
        {
            SfFonts.Ensure();
            var doc = new XDocument();
            doc.Options.CompressContentStreams = true;
            doc.Options.FlateEncodeMode = Compression == PdfCompressionLevel.Best ? PdfFlateEncodeMode.BestCompression : PdfFlateEncodeMode.Default;
            var pages = PageList.Count > 0 ? PageList : new List<PdfPage> { new PdfPage(this) };
            foreach (PdfPage p in pages)
            {
                var page = doc.AddPage();
                page.Width = XUnit.FromPoint(p.W);
                page.Height = XUnit.FromPoint(p.H);
                using (XGraphics g = XGraphics.FromPdfPage(page))
                {
                    PdfPageTemplateElement top = Template.Top;
                    if (top != null)
                    {
                        XGraphicsState st = g.Save();
                        g.TranslateTransform(Margin, Margin);
                        g.IntersectClip(new XRect(0, 0, top.Bounds.Width, top.Bounds.Height));
                        top.Graphics.Replay(g);
                        g.Restore(st);
                    }
                    g.TranslateTransform(Margin, Margin + TopHeight);
                    p.Graphics.Replay(g);
                }
            }
            doc.Save(stream, false);
        }

        /// <summary>
        /// The argument is ignored, so both overloads only clear the page list, while Syncfusion's
        /// Close(true) also releases the document's resources.
        /// </summary>
        public void Close(bool completely) => Close();
        public void Close() => PageList.Clear();
        public void Dispose() => Close();
    }

    public class PdfPageCollection
    {
        readonly PdfDocument doc;
        internal PdfPageCollection(PdfDocument doc) { this.doc = doc; }
        public PdfPage this[int index] => doc.PageList[index];

        public PdfPage Add() { var page = new PdfPage(doc); doc.PageList.Add(page); return page; }
    }

    public class PdfPage
    {
        internal readonly PdfDocument Doc;
        internal float W = 595, H = 842;

        internal PdfPage(PdfDocument doc) { Doc = doc; Graphics = new PdfGraphics(this, 0); }

        public PdfGraphics Graphics { get; }
        public SizeF Size => new SizeF(W, H);
        public SizeF GetClientSize() => new SizeF(W - 2 * Doc.Margin, H - 2 * Doc.Margin - Doc.TopHeight);
    }

    public class PdfDocumentTemplate { internal PdfDocumentTemplate() { } public PdfPageTemplateElement Top { get; set; } }

    public class PdfPageTemplateElement
    {
        internal readonly RectangleF Bounds;
        public PdfPageTemplateElement(RectangleF bounds) { Bounds = bounds; Graphics = new PdfGraphics(null, bounds.Width); }
        public PdfGraphics Graphics { get; }
    }
}

namespace Syncfusion.Pdf.Graphics
{
    public enum PdfFontFamily { Courier }
    public enum PdfCjkFontFamily { SinoTypeSongLight }

    public struct PdfColor
    {
        internal byte R, G, B;
        public PdfColor(byte red, byte green, byte blue) { R = red; G = green; B = blue; }
    }

    public class PdfBrush { internal readonly PdfColor Color; internal PdfBrush(PdfColor color) { Color = color; } }

    public static class PdfBrushes { public static PdfBrush Black { get; } = new PdfBrush(new PdfColor(0, 0, 0)); }

    public class PdfPen
    {
        internal readonly XPen X;
        public PdfPen(PdfColor color) : this(color, 1) { }
        public PdfPen(PdfBrush brush, float width) : this(brush.Color, width) { }
        PdfPen(PdfColor c, float width) { X = new XPen(XColor.FromArgb(c.R, c.G, c.B), width); }
    }

    public abstract class PdfFont
    {
        internal readonly float Size;
        internal PdfFont(float size) { Size = size; }
        internal abstract XFont Get(string text);
        internal static XFont Of(PdfFont font, string text) => font == null ? SfFonts.For(text, 10, false, false) : font.Get(text);
    }

    public class PdfStandardFont : PdfFont
    {
        readonly PdfFontFamily family;
        public PdfStandardFont(PdfFontFamily fontFamily, float size) : base(size) { family = fontFamily; }
        internal override XFont Get(string text) => SfFonts.For(text, Size, false, family == PdfFontFamily.Courier);
    }

    public class PdfCjkStandardFont : PdfFont
    {
        /// <summary>
        /// The font family is ignored, and SfFonts picks the face for the text with the CJK flag
        /// set.
        /// </summary>
        public PdfCjkStandardFont(PdfCjkFontFamily fontFamily, float size) : base(size) { }
        internal override XFont Get(string text) => SfFonts.For(text, Size, false, false, true);
    }

    public class PdfGraphics
    {
        readonly List<Action<XGraphics>> ops = new();
        readonly PdfPage page;
        readonly float width;

        internal PdfGraphics(PdfPage page, float width) { this.page = page; this.width = width; }

        // Width of the area this graphics draws in (a page's client area or a template's bounds).
        internal float Width => page != null ? page.GetClientSize().Width : width;

        public void DrawLine(PdfPen pen, float x1, float y1, float x2, float y2) => Line(pen.X, x1, y1, x2, y2);

        internal void Line(XPen pen, double x1, double y1, double x2, double y2) => ops.Add(g => g.DrawLine(pen, x1, y1, x2, y2));

        internal void Text(string s, XFont font, double x, double y, XStringFormat format)
        {
            if (!string.IsNullOrEmpty(s)) ops.Add(g => g.DrawString(s, font, XBrushes.Black, x, y, format));
        }

        internal void Box(XPen left, XPen top, XPen right, XPen bottom, double x, double y, double w, double h)
        {
            if (top != null) Line(top, x, y, x + w, y);
            if (bottom != null) Line(bottom, x, y + h, x + w, y + h);
            if (left != null) Line(left, x, y, x, y + h);
            if (right != null) Line(right, x + w, y, x + w, y + h);
        }

        internal void Replay(XGraphics g) { foreach (var op in ops) op(g); }
    }
}

namespace Syncfusion.Pdf.Tables
{
    public enum PdfLightTableDataSourceType { TableDirect }

    public class PdfColumn { internal readonly string Name; public PdfColumn(string columnName) { Name = columnName; } }

    public class PdfColumnCollection
    {
        internal readonly List<PdfColumn> List = new();
        internal PdfColumnCollection() { }
        public void Add(PdfColumn column) => List.Add(column);
    }

    public class PdfRowCollection
    {
        internal readonly List<object[]> List = new();
        internal PdfRowCollection() { }
        public void Add(object[] values) => List.Add(values);
    }

    public class PdfCellStyle
    {
        internal PdfCellStyle() { }
        public PdfPen BorderPen { get; set; }
        public PdfFont Font { get; set; }
    }

    public class PdfLightTableStyle
    {
        internal PdfLightTableStyle() { }
        public PdfPen BorderPen { get; set; }
        public PdfCellStyle DefaultStyle { get; } = new();
    }

    public class PdfLightTable
    {
        const double Pad = 2;
        public PdfLightTableStyle Style { get; } = new();
        public PdfLightTableDataSourceType DataSourceType { get; set; }
        public PdfColumnCollection Columns { get; } = new();
        public PdfRowCollection Rows { get; } = new();

        // Rows top-down from location, columns of equal width across the graphics' width, text in the default font.
        public void Draw(PdfGraphics graphics, PointF location)
        {
            int n = Columns.List.Count;
            if (n == 0) return;
            double cw = (graphics.Width - location.X) / n, y = location.Y;
            XPen cellPen = Style.DefaultStyle.BorderPen?.X, pen = Style.BorderPen?.X;
            foreach (object[] row in Rows.List)
            {
                var texts = new string[n];
                double h = PdfFont.Of(Style.DefaultStyle.Font, "").GetHeight();
                for (int c = 0; c < n; c++)
                {
                    texts[c] = row != null && c < row.Length ? row[c]?.ToString() ?? "" : "";
                    h = Math.Max(h, PdfFont.Of(Style.DefaultStyle.Font, texts[c]).GetHeight());
                }
                h += 2 * Pad;
                for (int c = 0; c < n; c++)
                {
                    double x = location.X + c * cw;
                    graphics.Text(texts[c], PdfFont.Of(Style.DefaultStyle.Font, texts[c]), x + Pad, y + Pad, XStringFormats.TopLeft);
                    graphics.Box(cellPen, cellPen, cellPen, cellPen, x, y, cw, h);
                }
                y += h;
            }
            graphics.Box(pen, pen, pen, pen, location.X, location.Y, n * cw, y - location.Y);
        }
    }
}

namespace Syncfusion.Pdf.Grid
{
    public class PdfPaddings
    {
        internal readonly float Left, Right, Top, Bottom;
        public PdfPaddings(float left, float right, float top, float bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
    }

    public class PdfBorders
    {
        internal PdfPen Left, Top, Right, Bottom;
        internal PdfBorders() { Left = Top = Right = Bottom = new PdfPen(PdfBrushes.Black, 1); }
        public PdfPen All { get => Top; set => Left = Top = Right = Bottom = value; }
    }

    public class PdfGridCellStyle
    {
        internal PdfGridCellStyle() { }
        public PdfFont Font { get; set; }
        public PdfBorders Borders { get; } = new();
        public PdfPaddings CellPadding { get; set; } = new PdfPaddings(0, 0, 0, 0);
    }

    public class PdfGridCell
    {
        internal PdfGridCell() { }
        public string Value { get; set; }
        public PdfGridCellStyle Style { get; } = new();
    }

    // Cells come into being when first asked for by index.
    public class PdfGridCellCollection
    {
        internal readonly List<PdfGridCell> List = new();
        internal PdfGridCellCollection() { }
        public int Count => List.Count;

        /// <summary>
        /// Any index here creates the missing cells, unlike Syncfusion, where a row holds one cell
        /// per grid column, created as columns are added.
        /// </summary>
        public PdfGridCell this[int index] { get { while (List.Count <= index) List.Add(new PdfGridCell()); return List[index]; } }
    }

    public class PdfGridRow
    {
        internal PdfGridRow() { }
        public PdfGridCellCollection Cells { get; } = new();
    }

    public class PdfGridRowCollection
    {
        internal readonly List<PdfGridRow> List = new();
        internal PdfGridRowCollection() { }
        public PdfGridRow Add() { var row = new PdfGridRow(); List.Add(row); return row; }
        public void Remove(PdfGridRow row) => List.Remove(row);
    }

    public class PdfGridColumnCollection
    {
        internal int Count;
        internal PdfGridColumnCollection() { }
        public void Add(int count) => Count += count;
    }

    public class PdfGrid
    {
        public PdfGridColumnCollection Columns { get; } = new();
        public PdfGridRowCollection Rows { get; } = new();

        // Lays the rows out from location in the page's client area (equal column widths); a row that does not fit
        // goes to a new page of the same document, at the top of its client area.
        public void Draw(PdfPage page, PointF location)
        {
            int n = Math.Max(1, Columns.Count);
            double cw = (page.GetClientSize().Width - location.X) / n, y = location.Y;
            foreach (PdfGridRow row in Rows.List)
            {
                int count = Math.Min(n, row.Cells.Count);
                double h = PdfFont.Of(null, "").GetHeight();
                for (int c = 0; c < count; c++)
                {
                    PdfGridCell cell = row.Cells[c];
                    PdfPaddings p = cell.Style.CellPadding;
                    // Each cell is one line high plus its padding because values are never
                    // wrapped, whereas Syncfusion's PdfGrid wraps text to the column width.
                    h = Math.Max(h, p.Top + PdfFont.Of(cell.Style.Font, cell.Value ?? "").GetHeight() + p.Bottom);
                }
                if (y + h > page.GetClientSize().Height && y > 0) { page = page.Doc.Pages.Add(); y = 0; }
                for (int c = 0; c < count; c++)
                {
                    PdfGridCell cell = row.Cells[c];
                    PdfPaddings p = cell.Style.CellPadding;
                    PdfBorders b = cell.Style.Borders;
                    double x = location.X + c * cw;
                    page.Graphics.Text(cell.Value, PdfFont.Of(cell.Style.Font, cell.Value ?? ""), x + p.Left, y + p.Top, XStringFormats.TopLeft);
                    page.Graphics.Box(b.Left?.X, b.Top?.X, b.Right?.X, b.Bottom?.X, x, y, cw, h);
                }
                y += h;
            }
        }
    }
}
