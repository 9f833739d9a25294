/*
 * Android side of IPlatFormFun, found through DependencyService. It returns the public Documents
 * folder on external storage, and it opens a bar item's target page as a modal page.
 */
using MAApp.Droid;
using MAApp.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(PlatFormFun))]
namespace MAApp.Droid
{
    public class PlatFormFun : IPlatFormFun
    {
        public string GetDocumentFolder()
        {
            return Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryDocuments).AbsolutePath;
        }

        public void PopupMenuForBarItem(Page page, int baridx, int width, int height, Page targetpage)
        {
            page.Navigation.PushModalAsync(targetpage);
        }
    }
}
