/*
 * Builds two menu entries, binds them to the list view with the first one preselected, and passes
 * each selection's item id as an int to the main page's navigation method. The main page is looked
 * up from the running application at each selection.
 */
using MAApp.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MAApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(true)]
    public partial class MenuPage : ContentPage
    {
        List<HomeMenuItem> menuItems;
        MainPage RootPage => Application.Current.MainPage as MainPage;
        public MenuPage()
        {
            InitializeComponent();

            menuItems = new List<HomeMenuItem>
            {
                new HomeMenuItem {Id = MenuItemType.Browse, Title="口算生成" },
              new HomeMenuItem {Id = MenuItemType.About, Title="关于道业惑" }
            };


            ListViewMenu.ItemsSource = menuItems;
            // The selection is set before the handler below is attached, so this preselection does
            // not trigger navigation.
            ListViewMenu.SelectedItem = menuItems[0];

            ListViewMenu.ItemSelected += async (sender, e) =>
            {
                // A cleared selection arrives as null and is ignored.
                if (e.SelectedItem == null)
                    return;

                var id = (int)((HomeMenuItem)e.SelectedItem).Id;
                  await   RootPage.NavigateFromMenu(id);
            };
        }
    }
}
