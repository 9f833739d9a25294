// Stand-in helper for the Syncfusion stand-ins (no Syncfusion type of its own): the fonts PDFsharp 6 (core build)
// uses on Linux, from Debian's files: CJK text -> Droid Sans Fallback (fonts-droid-fallback), other text ->
// DejaVu Sans / DejaVu Sans Mono (fonts-dejavu-core). Everything here is internal.
using System.Collections.Generic;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Syncfusion.Pdf.Graphics
{
    // Face names are the font files' paths; styles the file lacks are simulated.
    internal sealed class SfFontResolver : IFontResolver
    {
        const string Dir = "/usr/share/fonts/truetype/";
        readonly Dictionary<string, byte[]> cache = new();

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
        {
            string f = (familyName ?? "").ToLowerInvariant();
            if (f.Contains("droid") || f.Contains("song") || f.Contains("cjk"))
                return new FontResolverInfo(Dir + "droid/DroidSansFallbackFull.ttf", bold, italic);
            if (f.Contains("mono") || f.Contains("courier"))
                return new FontResolverInfo(Dir + "dejavu/DejaVuSansMono.ttf", bold, italic);
            return new FontResolverInfo(Dir + (bold ? "dejavu/DejaVuSans-Bold.ttf" : "dejavu/DejaVuSans.ttf"), false, italic);
        }

        public byte[] GetFont(string faceName)
        {
            lock (cache)
            {
                if (!cache.TryGetValue(faceName, out byte[] data))
                    cache[faceName] = data = File.ReadAllBytes(faceName);
                return data;
            }
        }
    }

    internal static class SfFonts
    {
        static readonly object gate = new object();
        static readonly Dictionary<string, XFont> fonts = new();
        static XGraphics measure;

        // Sets PDFsharp's font resolver once (keeps one that is already set).
        internal static void Ensure()
        {
            lock (gate)
                if (GlobalFontSettings.FontResolver == null)
                    GlobalFontSettings.FontResolver = new SfFontResolver();
        }

        internal static bool HasCjk(string s)
        {
            foreach (char c in s ?? "")
                if ((c >= '\u2E80' && c <= '\u9FFF') || (c >= '\uAC00' && c <= '\uD7AF') || (c >= '\uF900' && c <= '\uFAFF')
                    || (c >= '\uFF00' && c <= '\uFFEF') || char.IsSurrogate(c))
                    return true;
            return false;
        }

        // The font for a piece of text: Droid for CJK text (or when cjk is asked), else DejaVu (mono for Courier).
        internal static XFont For(string text, double size, bool bold, bool mono, bool cjk = false)
        {
            Ensure();
            string family = cjk || HasCjk(text) ? "Droid Sans Fallback" : mono ? "DejaVu Sans Mono" : "DejaVu Sans";
            if (size <= 0) size = 10;
            string key = family + "|" + size + "|" + bold;
            lock (gate)
            {
                if (!fonts.TryGetValue(key, out XFont f))
                    fonts[key] = f = new XFont(family, size, bold ? XFontStyleEx.Bold : XFontStyleEx.Regular,
                        new XPdfFontOptions(PdfFontEncoding.Unicode, PdfFontEmbedding.TryComputeSubset));
                return f;
            }
        }

        internal static double Width(string text, XFont font)
        {
            lock (gate)
            {
                measure ??= XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards);
                return measure.MeasureString(text, font).Width;
            }
        }

        internal static double Ascent(XFont f) => f.Metrics.Ascent * f.Size / f.Metrics.UnitsPerEm;
    }
}
