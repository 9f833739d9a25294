using System;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MAApp.Services;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
namespace MAApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PDFViewer : ContentPage
    {
        private string _origpath,_pdfpath;
        private FileStream fileStream;
        /// <summary>
        /// origpath is the file that gets shared, and pdfpath is the file displayed.
        /// </summary>
        public PDFViewer(string origpath, bool isword,string pdfpath)
        {
            _origpath = origpath;
            _pdfpath = pdfpath;
            InitializeComponent();
            pdfViewerControl.Toolbar.Enabled = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The stream is opened on each appearance and closed on disappearing, so the file is
            // held only while the page is visible.
            fileStream = new FileStream(_pdfpath, FileMode.Open);
            pdfViewerControl.LoadDocument(fileStream);
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            pdfViewerControl.Unload();
            fileStream.Close();
        }

        async void ToolbarItem_Clicked(System.Object sender, System.EventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                // The status is checked again after the request, and the second check decides
                // whether sharing goes ahead.
                if (await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>() != PermissionStatus.Granted)
                {
                    await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
                }
                if (await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>() != PermissionStatus.Granted)
                {
                    await DisplayAlert("velvolix","未被授权访问存储，无法分享文件","取消");
                    return;
                }
                var localPath = "";
                try
                {
                    var DocumentFolder = DependencyService.Get<IPlatFormFun>().GetDocumentFolder();
                    if (!Directory.Exists(DocumentFolder))
                    {
                        Directory.CreateDirectory(DocumentFolder);
                    }
                    // The file is copied into the document folder under a prefixed name. Any
                    // failure there is swallowed.
                    localPath = Path.Combine(DocumentFolder, "velvolix" + Path.GetFileName(_origpath));
                
                    File.Copy(_origpath, localPath, true);
                }
                catch (Exception)
                {
                }
                // If the copy is missing, including when localPath is still empty, sharing falls
                // back to the temp file.
                if (!File.Exists(localPath))
                {
                    localPath = _origpath;
                }
                await Share.RequestAsync(new ShareFileRequest
                {
                    Title = "试题",

                    File = new ShareFile(localPath)
                });
            }
            else
            {
                await Share.RequestAsync(new ShareFileRequest
                {
                    Title = "试题",

                    File = new ShareFile(_origpath)
                });
            }
        }
        void Save_Clicked(System.Object sender, System.EventArgs e)
        {
        }
    }
}
