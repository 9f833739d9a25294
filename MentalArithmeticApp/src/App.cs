/*
 * Registers DiskDataStore with DependencyService, then shows MainPage as the first screen.
 */
using MAApp.Services;
using MAApp.Views;
using Xamarin.Forms;

namespace MAApp
{
    public class App : Application
    {
        public App()
        {
            DependencyService.Register<DiskDataStore>();
            MainPage = new MainPage();
        }
    }
}
