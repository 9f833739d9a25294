// Stand-in for Syncfusion DocIORenderer (namespace Syncfusion.DocIORenderer) and Syncfusion.OfficeChart's
// ExportImageFormat: lays a WordDocument out onto the pages of a Syncfusion.Pdf stand-in PdfDocument (page size and
// margins of each section, tables with equal columns, rows never split, footer with PAGE / NUMPAGES on every page).
using System;
using System.Collections.Generic;
using System.Linq;
using PdfSharp.Drawing;
using Syncfusion.DocIO.DLS;
using Syncfusion.OfficeChart;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.OfficeChart
{
    public enum ExportImageFormat { Jpeg }
}

namespace Syncfusion.DocIORenderer
{
    public class ChartRenderingOptions
    {
        internal ChartRenderingOptions() { }
        public ExportImageFormat ImageFormat { get; set; }
    }

    public class DocIORendererSettings
    {
        internal DocIORendererSettings() { }
        public bool EmbedFonts { get; set; } = true; // fonts are always embedded
        public ChartRenderingOptions ChartRenderingOptions { get; } = new();
    }

    public class DocIORenderer : IDisposable
    {
        const double CellPad = 2; // left/right cell margin, as DocIO.cs writes it (40 twips)

        sealed class Frag { internal string Text; internal XFont Font; internal double W; }

        sealed class Line
        {
            internal readonly List<Frag> Frags = new();
            internal double X, W, H, Asc;

            internal void Add(string text, XFont font, double w)
            {
                Frag last = Frags.LastOrDefault();
                if (last != null && last.Font == font) { last.Text += text; last.W += w; }
                else Frags.Add(new Frag { Text = text, Font = font, W = w });
                W += w;
                H = Math.Max(H, font.GetHeight());
                Asc = Math.Max(Asc, SfFonts.Ascent(font));
            }
        }

        public DocIORendererSettings Settings { get; } = new();

        /// <summary>
        /// Dispose does nothing in this stub; the renderer holds no state beyond its settings.
        /// </summary>
        public void Dispose() { }

        public PdfDocument ConvertToPDF(WordDocument document)
        {
            var pdf = new PdfDocument { Margin = 0 }; // the renderer draws in page coordinates
            var pages = new List<(PdfPage page, WSection section, int number)>();
            int number = 0;
            foreach (WSection s in document.Sections)
            {
                PageSetup ps = s.PageSetup;
                MarginsF m = ps.Margins;
                double left = m.Left, top = m.Top, bottom = ps.Height - m.Bottom, width = ps.Width - m.Left - m.Right, y = top;
                if (ps.RestartPageNumbering) number = ps.PageStartingNumber - 1;
                PdfPage page = null;
                void NewPage()
                {
                    page = pdf.Pages.Add();
                    page.W = ps.Width;
                    page.H = ps.Height;
                    pages.Add((page, s, ++number));
                    y = top;
                }
                NewPage();
                foreach (object block in s.Body)
                {
                    if (block is WParagraph p)
                    {
                        foreach (Line ln in Lines(p, width, number, 0))
                        {
                            if (y + ln.H > bottom && y > top) NewPage();
                            Draw(page.Graphics, ln, left, y);
                            y += ln.H;
                        }
                        continue;
                    }
                    var t = (WTable)block;
                    int cols = t.Rows.Count == 0 ? 1 : Math.Max(1, t.Rows.Max(r => r.Count));
                    // Every column gets an equal share of the text width, unlike DocIO, which lays
                    // columns out from the cell widths stored in the document.
                    double cw = width / cols;
                    Border tb = t.TableFormat.Borders;
                    // Only single-line borders are drawn here, so any other border style leaves
                    // the grid undrawn, whereas DocIO renders other border styles too.
                    XPen gridPen = tb.BorderType == BorderStyle.Single && tb.LineWidth > 0 ? new XPen(XColors.Black, tb.LineWidth) : null;
                    foreach (List<WTableCell> row in t.Rows)
                    {
                        var cells = row.Select(c => c.Paragraphs.SelectMany(cp => Lines(cp, cw - 2 * CellPad, number, 0)).ToList()).ToList();
                        double h = cells.Select(ls => ls.Sum(l => l.H)).DefaultIfEmpty(0).Max();
                        h = Math.Max(h, EmptyLine().H);
                        if (y + h > bottom && y > top) NewPage(); // a row is never split
                        for (int j = 0; j < cells.Count; j++)
                        {
                            double x = left + j * cw, cy = y;
                            foreach (Line ln in cells[j]) { Draw(page.Graphics, ln, x + CellPad, cy); cy += ln.H; }
                            page.Graphics.Box(gridPen, gridPen, gridPen, gridPen, x, y, cw, h);
                            Border cb = row[j].CellFormat.Borders.Bottom;
                            if (cb.BorderType == BorderStyle.Single && cb.LineWidth > 0)
                                page.Graphics.Line(new XPen(XColors.Black, cb.LineWidth), x, y + h, x + cw, y + h);
                        }
                        y += h;
                    }
                }
            }
            // Footers, now that the total page count is known; laid out up from the footer distance.
            foreach (var (page, s, n) in pages)
            {
                PageSetup ps = s.PageSetup;
                double width = ps.Width - ps.Margins.Left - ps.Margins.Right;
                var lines = s.HeadersFooters.Footer.Paragraphs.SelectMany(p => Lines(p, width, n, pages.Count)).ToList();
                double y = ps.Height - ps.FooterDistance - lines.Sum(l => l.H);
                foreach (Line ln in lines) { Draw(page.Graphics, ln, ps.Margins.Left, y); y += ln.H; }
            }
            return pdf;
        }

        static Line EmptyLine()
        {
            var ln = new Line();
            ln.Add("", SfFonts.For("", 10, false, false), 0);
            return ln;
        }

        static void Draw(PdfGraphics g, Line ln, double x, double y)
        {
            x += ln.X;
            foreach (Frag f in ln.Frags) { g.Text(f.Text, f.Font, x, y + ln.Asc, XStringFormats.BaseLineLeft); x += f.W; }
        }

        // Breaks text after whitespace and around every CJK character.
        static IEnumerable<string> Tokens(string text)
        {
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                bool cjk = SfFonts.HasCjk(text[i].ToString());
                if (cjk && i > start) { yield return text.Substring(start, i - start); start = i; }
                if (cjk || char.IsWhiteSpace(text[i])) { yield return text.Substring(start, i + 1 - start); start = i + 1; }
            }
            if (start < text.Length) yield return text.Substring(start);
        }

        // Lines of a paragraph wrapped to width; fields show the page number / total. A paragraph with a right tab
        // stop (and no tab character, as the app writes its footer) is right-aligned at that stop, within the width.
        static List<Line> Lines(WParagraph p, double width, int page, int total)
        {
            var lines = new List<Line>();
            var cur = new Line();
            foreach (WTextRange r in p.Items)
            {
                string text = r.Field == FieldType.FieldPage ? page.ToString() : r.Field == FieldType.FieldNumPages ? total.ToString() : r.Text;
                foreach (string tok in Tokens(text))
                {
                    // Text is always set upright because italic is never passed on, unlike DocIO,
                    // which renders italic runs.
                    XFont font = SfFonts.For(tok, r.CharacterFormat.FontSize, r.CharacterFormat.Bold, false);
                    double w = SfFonts.Width(tok, font); // trailing spaces may hang past the width
                    if (cur.W + SfFonts.Width(tok.TrimEnd(), font) > width && cur.Frags.Count > 0) { lines.Add(cur); cur = new Line(); }
                    cur.Add(tok, font, w);
                }
            }
            lines.Add(cur.Frags.Count > 0 ? cur : EmptyLine());
            Tab tab = p.ParagraphFormat.Tabs.List.FirstOrDefault(t => t.Justification == TabJustification.Right);
            if (tab != null)
                foreach (Line ln in lines) ln.X = Math.Min(tab.Position, width) - ln.W;
            return lines;
        }
    }
}
