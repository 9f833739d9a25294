/*
 * Declares operations that Xamarin.Forms shared code calls for platform-specific implementations.
 */
using Xamarin.Forms;


namespace MAApp.Services
{
    public interface IPlatFormFun
    {
        string GetDocumentFolder();
        void PopupMenuForBarItem(Page page, int baridx, int width, int height, Page targetpage);
    }
}
