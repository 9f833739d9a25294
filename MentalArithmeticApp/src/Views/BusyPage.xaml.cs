/*
 * A popup page that shows the prompt given to its constructor. The prompt is copied into lbText
 * each time the page appears, not when the page is built.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace MAApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusyPage : PopupPage
    {
        private string prompt;
        public BusyPage(string v)
        {
            InitializeComponent();
            prompt = v;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            lbText.Text = prompt;
        }
    }
}
