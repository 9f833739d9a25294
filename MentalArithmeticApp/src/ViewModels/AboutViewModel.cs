/*
 * Sets the About page title and exposes a command that opens a fixed web page in the device
 * browser.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace MAApp.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        public AboutViewModel()
        {
            Title = "晨星";
            OpenWebCommand = new Command(() => Device.OpenUri(new Uri("https://www.chenxing.example/?ma")));
        }

        public ICommand OpenWebCommand { get; }
    }
}
