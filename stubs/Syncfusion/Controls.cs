// Stand-in for the Syncfusion Xamarin.Forms controls the app uses: the radio group (one button
// checked at a time), the numeric field, the circular progress bar and the PDF viewer (the viewer
// is the device's screen: it reads the document's page count and shows what it loaded).
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfRadioGroup : StackLayout
    {
    }

    public class SfRadioButton : View
    {
        bool? isChecked;

        public string Text { get; set; }

        public bool? IsChecked
        {
            get => isChecked;
            set
            {
                isChecked = value;
                if (value == true && Parent is SfRadioGroup group)
                    foreach (var other in group.Children)
                        if (other is SfRadioButton button && button != this) button.isChecked = false;
            }
        }
    }
}

namespace Syncfusion.SfNumericUpDown.XForms
{
    public class SfNumericUpDown : View
    {
        public object Value { get; set; }
    }
}

namespace Syncfusion.XForms.ProgressBar
{
    public class SfCircularProgressBar : View
    {
        public double Progress { get; set; }

        public int SegmentCount { get; set; }
    }
}

namespace Syncfusion.SfPdfViewer.XForms
{
    public class Toolbar
    {
        public bool Enabled { get; set; } = true;
    }

    public class SfPdfViewer : View
    {
        public Toolbar Toolbar { get; } = new Toolbar();

        public string DocumentName { get; private set; }

        public int PageCount { get; private set; }

        public void LoadDocument(Stream stream)
        {
            DocumentName = (stream as FileStream)?.Name;
            PageCount = PdfSharp.Pdf.IO.PdfReader.Open(stream, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import).PageCount;
        }

        public void Unload()
        {
            DocumentName = null;
            PageCount = 0;
        }
    }
}
