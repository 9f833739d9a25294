/*
 * Shows a popup with a caption and a segmented progress circle, and cancels the caller's
 * CancellationTokenSource when its button is clicked. Callers pass in the token source and can
 * call UpdateProgress from any thread.
 */
using System;
using System.Threading;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace MAApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgressPage : PopupPage
    {
        private string prompt;
        private CancellationTokenSource Src;
        public void UpdateProgress(int cur,int total)
        {
            // Runs on the UI thread as a percentage; for example, 3 of 12 gives 25.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => { progcirc.Progress = cur*100.0f/ total; });
        }
        public ProgressPage(string v,int n, CancellationTokenSource tokensource)
        {
            InitializeComponent();
            prompt = v;
            Src = tokensource;
            // The segment count is capped at 100.
            if (n > 100) n = 100;
            progcirc.SegmentCount = n;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            lbText.Text = prompt;
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // This only signals the shared token; it does not close the popup.
            Src.Cancel();
        }
    }
}
