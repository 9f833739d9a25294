/*
 * Drives the phone program through Run from PhoneTests and checks the documents it writes. Word
 * output is read as a zip archive, PDF output through the pdftotext tool, and the file the viewer
 * shows is taken from its last "document:" line. A single regex counts the questions, so each
 * expected count follows from the question types that the step lists add. Tests that call NewHome
 * look inside that home's tmp and data/sdcard/Documents folders after the run.
 */
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.PhoneTests;

namespace Tests
{
    // Output settings, generating, cancelling, the viewer and sharing, on the stand-in phone.
    public class DocumentTests
    {
        /// <summary>
        /// Adds two types of 25 questions each (addition with ecSumMax 18, then multiplication), so
        /// a generated document holds 50 questions.
        /// </summary>
        static readonly string[] TwoTypesOf25 =
        {
            "tap 添加题型", "tap 加法", "set ecReqNum 25", "set ecSumMax 18", "tap 保存",
            "tap 添加题型", "tap 乘法", "set ecReqNum 25", "tap 保存",
        };

        /// <summary>
        /// Switches the output to PDF with 4 columns at font size 20 and saves the options.
        /// </summary>
        static readonly string[] PdfIn4ColumnsAt20 = { "tap 选项", "set rbpdf on", "set numericCol 4", "set numericfontsize 20", "tap 保存" };

        static string PdfText(string path)
        {
            // Needs the pdftotext program on the PATH; -layout keeps the columns on one text line,
            // which the row regexes rely on, and "-" sends the text to standard output.
            using var pdftotext = Process.Start(new ProcessStartInfo("pdftotext", $"-layout \"{path}\" -") { RedirectStandardOutput = true });
            return pdftotext.StandardOutput.ReadToEnd();
        }

        // the document the viewer shows last, and its page count
        static (string Path, int Pages) Shown(string output)
        {
            // Last() throws when no "document:" line was printed, so a run in which the viewer
            // never showed anything fails here.
            var shown = Regex.Matches(output, @"document: (.+), (\d+) pages").Last();
            return (shown.Groups[1].Value, int.Parse(shown.Groups[2].Value));
        }

        static int Questions(string text) => Regex.Matches(text, Question).Count;

        /// <summary>
        /// Matches a digit, an optional space, + or ×, a number, then "=": "7 + 12 =" counts, while
        /// rows with - or ÷ would not, and only + and × types are generated in these tests.
        /// </summary>
        const string Question = @"\d ?[+×] ?\d+ ?=";

        [Fact]
        public void OutputSettingsAreSavedAndShownAgain()
        {
            // The options are changed and saved, and then the options page is opened again, so the
            // last screen shows the values as they were read back.
            var output = Run("tap 选项", "set rbpdf on", "set numericCol 4", "set numericfontsize 20", "set numericspacing 3", "tap 保存", "tap 选项");
            var screen = Last(output);
            Assert.Contains("( ) Word格式 (rbword)\n(x) PDF格式 (rbpdf)", screen);
            Assert.Contains("number: 4 (numericCol)", screen);
            Assert.Contains("number: 20 (numericfontsize)", screen);
            Assert.Contains("number: 3 (numericspacing)", screen);
        }

        [Fact]
        public void AndroidWritesAWordDocumentShowsItsPdfAndSharesACopy()
        {
            var home = NewHome();
            var documents = Path.Combine(home, "data", "sdcard", "Documents");
            // The Action runs after the first send and overwrites the single file in Documents;
            // the second send must copy the document again, which the byte comparison at the end
            // checks.
            var output = Run(home, false, TwoTypesOf25.Concat(new object[] { "tap 生成", "wait 文档内容", "tap 发送",
                (System.Action)(() => File.WriteAllText(Directory.GetFiles(documents).Single(), "stale")), "tap 发送" }).ToArray());
            var doc = Directory.GetFiles(Path.Combine(home, "tmp"), "*.doc").Single();
            // The .doc opens as a zip containing word/document.xml, so it is a Word XML package
            // despite its extension.
            using (var word = ZipFile.OpenRead(doc))
            using (var body = new StreamReader(word.GetEntry("word/document.xml").Open()))
                Assert.Equal(50, Questions(body.ReadToEnd()));
            var (pdf, pages) = Shown(output);
            var text = PdfText(pdf);
            Assert.Equal(1, pages);
            Assert.Matches(@"试卷编号\s+班级\s+姓名\s+成绩", text);
            Assert.Equal(50, Questions(text));
            // A line holding exactly three questions, which is the layout when no column count has
            // been set.
            Assert.Matches($@"\n *{Question}( +{Question}){{2}}\n", text);
            Assert.Contains("1/1", text);
            Assert.Contains("permission: StoragePermission granted", output);
            // The shared copy is named after the .doc's file name, with the prefix velvolix,
            // inside Documents.
            var shared = Path.Combine(documents, "velvolix" + Path.GetFileName(doc));
            Assert.Contains($"share: 试题: {shared}", output);
            Assert.Equal(File.ReadAllBytes(doc), File.ReadAllBytes(shared)); // shared again: copied again
        }

        [Fact]
        public void AndroidPdfFormatWritesAPdfInTheSetColumnsWithPageNumbers()
        {
            var home = NewHome();
            // 50 questions from TwoTypesOf25 plus 100 more additions give 150, and at 4 columns
            // and size 20 these need two pages.
            var steps = TwoTypesOf25.Concat(PdfIn4ColumnsAt20).Concat(new[] { "tap 添加题型", "tap 加法", "set ecReqNum 100", "set ecSumMax 18", "tap 保存" });
            var output = Run(home, false, steps.Concat(new[] { "tap 生成", "wait 文档内容" }).ToArray());
            var (pdf, pages) = Shown(output);
            var text = PdfText(pdf);
            Assert.Equal(2, pages);
            Assert.Equal(150, Questions(text));
            Assert.Matches($@"\n *{Question}( +{Question}){{3}}\n", text);
            Assert.Contains("1/2", text);
            Assert.Contains("2/2", text);
            // With PDF format set, no .doc is left in tmp.
            Assert.Empty(Directory.GetFiles(Path.Combine(home, "tmp"), "*.doc"));
        }

        [Fact]
        public void CancelStopsGeneratingAndAFailureAlertsAndReturnsToTheList()
        {
            var output = Run("tap 添加题型", "tap 加法", "set ecSumMin 100", "set ecSumMax 200", "tap 保存", "tap 生成", "tap 取消",
                "hold 加法(10道题) 删除", "tap 添加题型", "tap 混合运算(含连加等)", "set scadd off", "set scsub off", "tap 保存", "tap 生成", "tap 好的");
            // Each "> " starts the screen after one command, and screens[0] is the start screen.
            // screens[6] follows the first generate, where operands of 0–9 can never reach a sum
            // of 100–200, so generation is still at 0%. screens[14] follows the generate of the
            // mixed type with + and - switched off.
            var screens = output.Split("> ");
            Assert.Contains("progress: 0%\n正在生成试题...", screens[6]);
            Assert.Contains("== 晨星口算生成 ==", screens[7]);
            Assert.Contains("alert: 星禾\n生成试题失败", screens[14]);
            Assert.Contains("== 晨星口算生成 ==", Last(output));
        }

        [Fact]
        public void IPhoneMakesItsPdfsByCreatePdfAndSharesTheOriginal()
        {
            var home = NewHome();
            // "back" leaves the viewer before the PDF options are set; this run shares a .doc
            // first and then a .pdf.
            var output = Run(home, true, TwoTypesOf25.Concat(new[] { "tap 生成", "wait 文档内容", "tap 发送", "back" })
                .Concat(PdfIn4ColumnsAt20).Concat(new[] { "tap 生成", "wait 文档内容", "tap 发送" }).ToArray());
            var shares = Regex.Matches(output, "share: 试题: (.+)").Select(m => m.Groups[1].Value).ToList();
            Assert.EndsWith(".doc", shares[0]);
            Assert.EndsWith(".pdf", shares[1]);
            // The iOS run never requests storage permission.
            Assert.DoesNotContain("permission:", output);
            var text = PdfText(Shown(output).Path);
            // The text of the shown PDF and of the shared PDF must be identical.
            Assert.Equal(PdfText(shares[1]), text);
            Assert.Matches(@"试卷编号\s+班级\s+姓名\s+成绩", text);
            Assert.Equal(50, Questions(text));
            Assert.Matches($@"\n *{Question}( +{Question}){{3}}\n", text);
            // Unlike the Android PDF, this PDF has no "1/1" page number.
            Assert.DoesNotContain("1/1", text);
        }
    }
}
