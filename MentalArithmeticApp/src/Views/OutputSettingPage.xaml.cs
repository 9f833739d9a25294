/*
 * Lets the user view and change the output layout: the constructor loads the stored output setting
 * from disk into the numeric controls and the PDF/Word radio buttons, and the save button reads
 * them back into a new setting, stores it and returns to the previous page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MAApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutputSettingPage : ContentPage
    {
        public OutputSettingPage()
        {
            InitializeComponent();
            var setting = Services.DiskDataStore.GetOutputSetting();
            this.numericCol.Value = setting.ColNum;
            this.numericfontsize.Value = setting.FontSize;
            // Any stored format other than PDF selects the Word button.
            if (setting.Format == Models.OutputFormat.PDF)
            {
                this.rbpdf.IsChecked = true;
                this.rbword.IsChecked = false;
            }
            else
            {
                this.rbpdf.IsChecked = false;
                this.rbword.IsChecked = true;
            }
            this.numericspacing.Value = setting.CellSpacing;
        }

        private async void Savebtn_Clicked(object sender, EventArgs e)
        {
            var setting = new Models.OutputSetting();
            // Each value goes through its string form, so int.Parse accepts it only when that text
            // is a whole number.
            setting.ColNum = int.Parse(this.numericCol.Value.ToString());
            setting.FontSize = int.Parse(this.numericfontsize.Value.ToString());
            setting.CellSpacing = float.Parse(this.numericspacing.Value.ToString());
            // Word is saved whenever the PDF button is not checked.
            if (this.rbpdf.IsChecked == true)
            {
                setting.Format = Models.OutputFormat.PDF;
            }
            else
            {
                setting.Format = Models.OutputFormat.Word;
            }
            Services.DiskDataStore.SaveOutputSetting(setting);
            // The page closes only after the save call has returned.
            await Navigation.PopAsync();
        }
    }
}
