/*
 * Holds the export options: output format (PDF or Word), column count, font size and cell spacing.
 */
namespace MAApp.Models
{
    public class OutputSetting
    {
        public OutputFormat Format;
        public int ColNum;
        public int FontSize;
        public float CellSpacing;
    }
    public enum OutputFormat
    {
        PDF = 1,
        Word = 2
    }
}
