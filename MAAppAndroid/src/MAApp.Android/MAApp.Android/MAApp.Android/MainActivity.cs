/*
 * Starts the app as the launcher activity. After the base setup it initialises the popup plugin,
 * then Xamarin.Essentials, then Forms, and finally hands a new App to LoadApplication.
 */
using Android.App;
using Android.OS;

namespace MAApp.Droid
{
    [Activity(Label = "晨星口算", MainLauncher = true)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Rg.Plugins.Popup.Popup.Init(this);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
        }
    }
}
