/*
 * Lists the user's arithmetic question types, opens a matching editor page for a tapped item, and
 * turns the whole list into a printable worksheet. Generation runs in two background phases:
 * Generator.Generate first builds the question strings under a cancellable progress popup. Those
 * strings are then laid out as a Word .doc or a PDF, depending on the saved output setting and the
 * platform. On Android a PDF is always made by writing a Word file and converting it with
 * DocIORenderer, while on iOS CreatePDF draws it directly. The resulting file paths go to
 * PDFViewer.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using MAApp.Models;
using MAApp.Views;
using MAApp.ViewModels;
using MAApp.Services;
using Bellanex.MentalArithmetic;
using Rg.Plugins.Popup.Services;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;
using System.IO;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Graphics;
using Syncfusion.Pdf.Tables;
using Syncfusion.Pdf.Grid;
using Syncfusion.Drawing;
using Syncfusion.DocIORenderer;
using Xamarin.Essentials;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Threading;

#nullable enable

namespace MAApp.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(true)]
    public partial class ItemsPage : ContentPage
    {
        /// <summary>
        /// The same instance is the page's BindingContext, so list bindings and the code-behind
        /// calls to Save, Delete and LoadItemsCommand all act on one item collection.
        /// </summary>
        ItemsViewModel viewModel;

        public ItemsPage()
        {
            InitializeComponent();

            BindingContext = viewModel = new ItemsViewModel();
        }

        /// <summary>
        /// Picks the editor page by the selected item's runtime type. Each editor gets the item,
        /// true, and a callback that receives the edited item, a confirm flag and the editor page.
        /// Only a confirm saves and reloads the list, but the editor is popped either way. A
        /// selection that is not an ArithItem returns at once without clearing the selection.
        /// </summary>
        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            if (!(args.SelectedItem is ArithItem item))
                return;

            if (item is AddArithItem addit)
            {
                // In this callback the pop goes through the editor page's own Navigation. The
                // other four callbacks pop through this page's Navigation.
                await Navigation.PushAsync(new AddItemPage(addit,true, async delegate (AddArithItem x, bool res, ContentPage p) {
                    if (res)
                    {
                        viewModel.Save();
                        viewModel.LoadItemsCommand.Execute(null);
                    }
                    await p.Navigation.PopAsync(true);
                }));
            }
            if (item is SubArithItem subit)
            {
                await Navigation.PushAsync(new Views.Items.MinusPage(subit, true, async delegate (SubArithItem x, bool res, ContentPage p) {
                    if (res)
                    {
                        viewModel.Save();
                        viewModel.LoadItemsCommand.Execute(null);
                    }
                    await Navigation.PopAsync(true);
                }));
            }
            if (item is MultipleArithItem multit)
            {
                await Navigation.PushAsync(new Views.Items.MultiplePage(multit, true, async delegate (MultipleArithItem x, bool res, ContentPage p) {
                    if (res)
                    {
                        viewModel.Save();
                        viewModel.LoadItemsCommand.Execute(null);
                    }
                    await Navigation.PopAsync(true);
                }));
            }
            if (item is DivideArithItem divit)
            {
                await Navigation.PushAsync(new Views.Items.DivPage(divit, true, async delegate (DivideArithItem x, bool res, ContentPage p) {
                    if (res)
                    {
                        viewModel.Save();
                        viewModel.LoadItemsCommand.Execute(null);
                    }
                    await Navigation.PopAsync(true);
                }));
            }
            if (item is CompoundArithItem cmpit)
            {
                await Navigation.PushAsync(new Views.Items.CompoundPage(cmpit, true, async delegate (CompoundArithItem x, bool res, ContentPage p) {
                    if (res)
                    {
                        viewModel.Save();
                        viewModel.LoadItemsCommand.Execute(null);
                    }
                    await Navigation.PopAsync(true);
                }));
            }


            // Clearing the selection lets the same row raise SelectedItemChanged again when it is
            // tapped next. This runs once the push has completed, not when the editor closes.
            ItemsListView.SelectedItem = null;
        }

        async void AddItem_Clicked(object sender, EventArgs e)
        {
            // The add-menu popup is handed the shared view model instead of a copy of the list.
            await PopupNavigation.Instance.PushAsync(new AddMenuPage(viewModel),true);
        }

        async void GenerateItem_Clicked(object sender, EventArgs e)
        {
            // With no question types, only an alert is shown; no popup opens and the screen
            // setting is left untouched.
            if (viewModel.Items.Count == 0)
            {
                await DisplayAlert("星禾", "请先添加要生成的题型", "好的");
                return;
            }

            // Snapshots the collection so the background generation works on a fixed list. The
            // progress total is the sum of the requested counts: items asking for 20 and 30
            // questions give a maximum of 50.
            var items = viewModel.Items.ToList();
            int total = 0;
            foreach(var item in items)
            {
                total += item.ReqNumber;
            }

            // Keeps the display awake during generation. Every exit from the try block turns it
            // off again, and the finally block repeats that.
            DeviceDisplay.KeepScreenOn = true;

            var tokensource = new CancellationTokenSource();
            // The progress popup gets the token source, so cancelling from the popup cancels the
            // token that Generate observes.
            var progpage = new ProgressPage("正在生成试题...\n如长时间无进度，请取消后检查题型的设置是否正确", total, tokensource);
            await PopupNavigation.Instance.PushAsync(progpage,true);
            // Settings are read once per run, so format, font size, column count and cell spacing
            // stay fixed for both phases.
            var seting = DiskDataStore.GetOutputSetting();

            List<string>? res = null;
            try
            {
                // Generate runs on the thread pool with ConCurrentTask set to 1 and reports
                // through progpage.UpdateProgress. res is assigned inside the lambda and is only
                // read after the await completes.
                await Task.Run(() =>
                {
                    res = Generator.Generate(items, new GlobalOptions() { ConCurrentTask = 1 }, progpage.UpdateProgress, tokensource.Token);
                });
                DeviceDisplay.KeepScreenOn = false;
           }
           catch (OperationCanceledException)
            {
                // cancelled
                DeviceDisplay.KeepScreenOn = false;
                await PopupNavigation.Instance.PopAsync(true);
                return;
           }
           catch (AggregateException agg)
            {
                DeviceDisplay.KeepScreenOn = false;
                // A cancellation can arrive wrapped in an AggregateException, possibly nested, so
                // the exception is flattened before searching. Any OperationCanceledException
                // closes the popup silently; any other failure closes it and shows an error alert.
                var ce = agg.Flatten().InnerExceptions.FirstOrDefault(x => x is OperationCanceledException);
                if (ce != null)
                {
                    // cancelled
                    await PopupNavigation.Instance.PopAsync(true);
                    return;
                }
                await PopupNavigation.Instance.PopAsync(true);
                await DisplayAlert("星禾", "生成试题失败，请检查题型的设置是否正确", "好的");
                return;
            }
            finally
            {
                DeviceDisplay.KeepScreenOn = false;

            }


            // The progress popup is replaced by a busy popup whose message depends on the chosen
            // format.
            await PopupNavigation.Instance.PopAsync(true);
            var busypage = new BusyPage((seting.Format == OutputFormat.PDF) ? "正在生成PDF文件..." : "正在生成Word文件...");
            await PopupNavigation.Instance.PushAsync(busypage, true);

            string origpath = null;
            string pdfpath = null;

            // There are four outcomes. For PDF on Android, a .doc is converted to PDF and deleted,
            // the PDF becomes origpath, and a copy under a random name becomes pdfpath. For PDF on
            // iOS, origpath is the drawn PDF and pdfpath is a copy of it. For Word on Android, the
            // .doc stays at origpath and its converted PDF goes to a random name. For Word on iOS,
            // both files are built directly. On any other platform both paths stay null.
            await Task.Run(() => {
                if (seting.Format == OutputFormat.PDF)
                {
                    // first create word
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        origpath = CreateWord(res, seting.FontSize,seting.ColNum,seting.CellSpacing);
                        // The PDF sits next to the .doc with the same stem: X.doc in the temp
                        // folder gives X.pdf.
                        pdfpath = Path.Combine(Path.GetDirectoryName(origpath), Path.GetFileNameWithoutExtension(origpath) + ".pdf");
                        FileStream filestream = new FileStream(origpath, FileMode.Open);

                        //Loads an existing Word document
                        WordDocument document = new WordDocument(filestream, Syncfusion.DocIO.FormatType.Doc);

                        //Instantiation of DocIORenderer for Word to PDF conversion
                        DocIORenderer render = new DocIORenderer();
                        // Embedding fonts puts the glyphs inside the PDF, so the text renders
                        // without depending on the fonts installed on the viewing device.
                        render.Settings.EmbedFonts = true;
                        render.Settings.ChartRenderingOptions.ImageFormat = Syncfusion.OfficeChart.ExportImageFormat.Jpeg;

                        //Converts Word document into PDF document
                        PdfDocument pdfDocument = render.ConvertToPDF(document);

                        FileStream fs = new FileStream(pdfpath, FileMode.Create);


                        ////Saves the PDF file to file system
                        pdfDocument.Save(fs);
                        ////Releases all resources used by the PDF document and the Word document

                        render.Dispose();
                        // The PDF has already been written to fs at this point, so this sequence
                        // only releases the renderer, both documents and both streams.
                        document.Close();
                        document.Dispose();
                        filestream.Close();
                        filestream.Dispose();
                        pdfDocument.Close();
                        pdfDocument.Dispose();
                        fs.Close();
                        fs.Dispose();

                        // After the .doc is removed, origpath and pdfpath hold the same PDF
                        // content under two names. The "N" GUID format gives 32 hex digits with no
                        // dashes, so the copy never collides with the timestamp-named file.
                        File.Delete(origpath);
                        origpath = pdfpath;
                        pdfpath = Path.Combine(Path.GetDirectoryName(origpath), Guid.NewGuid().ToString("N") + ".pdf");
                        File.Copy(origpath, pdfpath);
                        return;

                    }
                    if (Device.RuntimePlatform == Device.iOS)
                    {

                        origpath = CreatePDF(res, seting.FontSize, seting.ColNum, seting.CellSpacing);
                        pdfpath = Path.Combine(Path.GetDirectoryName(origpath), Guid.NewGuid().ToString("N") + ".pdf");
                        File.Copy(origpath, pdfpath);

                        return;
                    }
                }
                else
                {
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        origpath = CreateWord(res, seting.FontSize, seting.ColNum, seting.CellSpacing);
                        pdfpath = Path.Combine(Path.GetDirectoryName(origpath), Guid.NewGuid().ToString("N") + ".pdf");
                        FileStream filestream = new FileStream(origpath, FileMode.Open);

                        ////Loads an existing Word document
                        WordDocument document = new WordDocument(filestream, Syncfusion.DocIO.FormatType.Doc);
                        ////Instantiation of DocIORenderer for Word to PDF conversion
                        DocIORenderer render = new DocIORenderer();
                        render.Settings.EmbedFonts = true;
                        render.Settings.ChartRenderingOptions.ImageFormat = Syncfusion.OfficeChart.ExportImageFormat.Jpeg;
                        ////Converts Word document into PDF document
                        PdfDocument pdfDocument = render.ConvertToPDF(document);
                        FileStream fs = new FileStream(pdfpath, FileMode.Create);

                        ////Saves the PDF file to file system
                        pdfDocument.Save(fs);
                        ////Releases all resources used by the PDF document and the Word document
                        render.Dispose();
                        document.Close();
                        document.Dispose();
                        filestream.Close();
                        filestream.Dispose();
                        pdfDocument.Close();
                        pdfDocument.Dispose();
                        fs.Close();
                        fs.Dispose();
                        return;

                    }

                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        origpath = CreateWord(res, seting.FontSize, seting.ColNum, seting.CellSpacing);
                        pdfpath = CreatePDF(res, seting.FontSize, seting.ColNum, seting.CellSpacing);

                        return;
                    }

                }

            });



            await PopupNavigation.Instance.PopAsync(true);
            // The viewer receives the main file, whether Word output was requested, and the PDF
            // path.
            await Navigation.PushAsync(new PDFViewer(origpath, seting.Format == OutputFormat.Word, pdfpath));
        }

        /// <summary>
        /// Builds a .doc with 72pt margins on all sides and a footer showing the page number, a
        /// slash and the total page count, right-tabbed at 523pt. It adds a borderless single-row,
        /// four-column header table with bold 16pt labels, each underlined with a 1.5pt line, then
        /// an empty paragraph as a gap. The questions fill a borderless grid row by row.
        /// </summary>
        string CreateWord(List<string> res, int fontsize,int colnum,float spacing)
        {
            WordDocument document = new WordDocument();
            //Adding meta details
            document.BuiltinDocumentProperties.Category = "口算试题";
            document.BuiltinDocumentProperties.Company = "星禾科技有限公司";
            //Adding section
            IWSection section = document.AddSection();
            //Set Margin of the section
            section.PageSetup.Margins = new MarginsF(72f, 72f, 72f, 72f);
            section.PageSetup.PageStartingNumber = 1;
            section.PageSetup.RestartPageNumbering = true;
            section.PageSetup.PageNumberStyle = PageNumberStyle.Arabic;

            //Adding paragraph in footer
            IWParagraph f_paragraph = section.HeadersFooters.Footer.AddParagraph();
            //Specifing Tab alignmnets in footer
            f_paragraph.ParagraphFormat.Tabs.AddTab(523, TabJustification.Right, TabLeader.NoLeader);
            //Adding Page number field in footer
            f_paragraph.AppendField("Page", FieldType.FieldPage);
            //Adding separator in footer
            f_paragraph.AppendText("/");
            //Adding Page count field in footer
            f_paragraph.AppendField("TotalNumberOfPages", FieldType.FieldNumPages);


            IWTable table = section.AddTable();

            table.TableFormat.Borders.LineWidth = 0;
            table.TableFormat.Borders.BorderType = BorderStyle.None;
            table.ResetCells(1, 4);

            IWTextRange range = table[0, 0].AddParagraph().AppendText("试卷编号");

            range.CharacterFormat.FontSize = 16;
            range.CharacterFormat.Bold = true;

             range = table[0, 1].AddParagraph().AppendText("班级");

            range.CharacterFormat.FontSize = 16;
            range.CharacterFormat.Bold = true;

            range = table[0, 2].AddParagraph().AppendText("姓名");

            range.CharacterFormat.FontSize = 16;
            range.CharacterFormat.Bold = true;

            range = table[0, 3].AddParagraph().AppendText("成绩");

            range.CharacterFormat.FontSize = 16;
            range.CharacterFormat.Bold = true;

            table[0, 0].CellFormat.Borders.Bottom.LineWidth = 1.5f;
            table[0, 0].CellFormat.Borders.Bottom.BorderType = BorderStyle.Single;
            table[0, 1].CellFormat.Borders.Bottom.LineWidth = 1.5f;
            table[0, 1].CellFormat.Borders.Bottom.BorderType = BorderStyle.Single;
            table[0, 2].CellFormat.Borders.Bottom.LineWidth = 1.5f;
            table[0, 2].CellFormat.Borders.Bottom.BorderType = BorderStyle.Single;
            table[0, 3].CellFormat.Borders.Bottom.LineWidth = 1.5f;
            table[0, 3].CellFormat.Borders.Bottom.BorderType = BorderStyle.Single;


            section.AddParagraph();

            //Create a table
            IWTable table1 = section.AddTable();
            table1.TableFormat.Borders.LineWidth = 0;
            table1.TableFormat.Borders.BorderType = BorderStyle.None;
            // The row count is the ceiling of count divided by colnum, so colnum must be at least
            // 1. For example, 22 questions in 4 columns gives 5 rows plus 1, so 6 rows.
            int rows = res.Count / colnum;
            if ((res.Count % colnum) > 0) rows++;

            table1.ResetCells(rows, colnum);

            for (int i=0;i<rows;i++)
            {
                for(int j = 0; j < colnum; j++)
                {
                    // The cell index runs row-major. With 22 questions and 4 columns, row 5 column
                    // 2 gives index 22, which breaks the loop and leaves the last two cells empty.
                    int ind = (i * colnum + j);
                    if (ind >= res.Count)
                        break;
                    table1[i,j].AddParagraph().AppendText(res[ind]).CharacterFormat.FontSize = fontsize;
                }
            }

            // The file name comes from the local time down to the second. FileMode.Create replaces
            // any file already at that path, such as one written within the same second.
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), DateTime.Now.ToString("星禾yyyy.MM.d_HH.mm.ss")+".doc");
            FileStream stream = new FileStream(path, FileMode.Create);
            document.Save(stream, Syncfusion.DocIO.FormatType.Doc);
            document.Close();
            //Close the stream.
            stream.Close();
            return path;

        }
        /// <summary>
        /// Draws a one-row, four-column header into a 35pt-tall template and assigns it as the
        /// document's top template, with a thin rule at y=32. The CJK font is needed for the header
        /// labels, and white pens make the table borders invisible. Questions go into a grid of
        /// colnum columns in the Courier standard font at fontsize, and spacing is applied as cell
        /// padding.
        /// </summary>
        string CreatePDF(List<string> strs,int fontsize,int colnum,float spacing)
        {
            PdfDocument document = new PdfDocument();

            document.Compression = PdfCompressionLevel.Best;
            PdfPage page = document.Pages.Add();
            // Creates graphics for the first page 
            PdfGraphics graphics = page.Graphics;

            PdfPageTemplateElement header = new PdfPageTemplateElement(new RectangleF(0, 0, document.Pages[0].GetClientSize().Width, 35));

            var font = new PdfCjkStandardFont(PdfCjkFontFamily.SinoTypeSongLight, 18);

            PdfLightTable table = new PdfLightTable();


            table.Style.BorderPen = new PdfPen(new PdfColor(255, 255, 255));
            table.Style.DefaultStyle.BorderPen = new PdfPen(new PdfColor(255, 255, 255));
            table.Style.DefaultStyle.Font = font;

            table.DataSourceType = PdfLightTableDataSourceType.TableDirect;
            table.Columns.Add(new PdfColumn("1"));
            table.Columns.Add(new PdfColumn("2"));
            table.Columns.Add(new PdfColumn("3"));
            table.Columns.Add(new PdfColumn("4"));

            table.Rows.Add(new object[] { "试卷编号", "班级", "姓名", "成绩" });

            table.Draw(header.Graphics, new PointF(0, 0));
            PdfPen blackPen = new PdfPen(PdfBrushes.Black, 0.1f);

            header.Graphics.DrawLine(blackPen, 0, 32, page.Size.Width, 32);

            // Add header at the top correction
            document.Template.Top = header;



            //Create a pdf grid (table)
            PdfGrid grid = new PdfGrid();

            //Add the columns to the grid
            grid.Columns.Add(colnum);

            //Add rows to the grid

            PdfGridRow row = grid.Rows.Add();
            // j is the column cursor. Filling the last column always appends a fresh row and
            // resets j to 0.
            int j = 0;
            foreach (var str in strs)
            {
                row.Cells[j].Value = str;
                row.Cells[j].Style.Font = new PdfStandardFont(PdfFontFamily.Courier, fontsize);
                row.Cells[j].Style.Borders.All = new PdfPen(new PdfColor(255, 255, 255));
                row.Cells[j].Style.CellPadding = new PdfPaddings(0, 0, spacing, 0);
                j++;
                if (j == colnum)
                {
                    row = grid.Rows.Add();
                    j = 0;
                }
            }
            // With 10 strings in 4 columns, the loop ends with j=2, so cells 2 and 3 get empty
            // values and the last row is complete. With 8 strings, or none, j is 0 and the
            // trailing row that was just added is still empty, so it is removed.
            if (j > 0)
            {
                for(;j<colnum;j++)
                {
                    row.Cells[j].Value = "";
                    row.Cells[j].Style.Font = new PdfStandardFont(PdfFontFamily.Courier, fontsize);
                    row.Cells[j].Style.Borders.All = new PdfPen(new PdfColor(255, 255, 255));
                }
            }
            else
            {
                grid.Rows.Remove(row);
            }


            //Draw the grid to the page of PDF document, and the method returns PdfLayoutResult, which contains information about the bounds of last client area updated and the page on which the drawing has been finished
            grid.Draw(page, new PointF(0, 50));

            // This uses the same timestamp naming as CreateWord, so a .doc and a .pdf made in the
            // same second share a stem and differ only by extension.
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), DateTime.Now.ToString("星禾yyyy.MM.d_HH.mm.ss") + ".pdf");
            FileStream stream = new FileStream(path, FileMode.Create);
            document.Save(stream);
            //Save and close the PDF document
            document.Close(true);
            document.Dispose();
            stream.Close();
            stream.Dispose();

            return path;
        }
        /// <summary>
        /// The list is reloaded only when it is empty. Edits made through the editor callbacks
        /// already reload it, so returning from them triggers no extra load here.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (viewModel.Items.Count == 0)
                viewModel.LoadItemsCommand.Execute(null);
        }

        void Delete_Clicked(object sender, EventArgs e)
        {
            // The row's context-menu item carries the row's item as CommandParameter. Anything
            // that is not an ArithItem is ignored.
            var item = ((MenuItem)sender).CommandParameter as ArithItem;
            if (item == null)
                return;
            viewModel.Delete(item);
        }


        async void Options_Clicked(object sender, EventArgs e)
        {
            // GenerateItem_Clicked reads the output setting fresh on every run, so changes made on
            // this page apply to the next generation.
            await Navigation.PushAsync(new OutputSettingPage());
        }
    }
}
