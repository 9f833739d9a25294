/*
 * Holds the arithmetic items shown in the list and keeps them in step with the data store. Items
 * that arrive in AddMenuPage messages are added to both the observable list and the store.
 * Deletions and explicit saves rewrite the store from a snapshot of the list, and the load command
 * refills the list from the store.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Bellanex.MentalArithmetic;
using MAApp.Views;
using Xamarin.Forms;

namespace MAApp.ViewModels
{
    public class ItemsViewModel : BaseViewModel
    {
        public ObservableCollection<ArithItem> Items { get; set; }
        public Command LoadItemsCommand { get; set; }

        public ItemsViewModel()
        {
            Title = "晨星口算生成";
            Items = new ObservableCollection<ArithItem>();
            LoadItemsCommand = new Command(ExecuteLoadItemsCommand);

            // MessagingCenter matches on the argument type, so each item subclass needs its own
            // subscription under the same message name. All of them share one callback.
            MessagingCenter.Subscribe<AddMenuPage, AddArithItem>(this, "AddItem", AddCallBack);
            MessagingCenter.Subscribe<AddMenuPage, SubArithItem>(this, "AddItem", AddCallBack);
            MessagingCenter.Subscribe<AddMenuPage, MultipleArithItem>(this, "AddItem", AddCallBack);
            MessagingCenter.Subscribe<AddMenuPage, DivideArithItem>(this, "AddItem", AddCallBack);
            MessagingCenter.Subscribe<AddMenuPage, CompoundArithItem>(this, "AddItem", AddCallBack);
        }

        void AddCallBack(AddMenuPage obj, ArithItem item)
        {
            Items.Add(item);
            DataStore.AddItemAsync(item);
        }

        public void Save()
        {
            DataStore.Save(Items.ToList());
        }

        public void Delete(ArithItem item)
        {
            // The store is rewritten only when the item was actually in the list.
            if (Items.Remove(item))
            {
                DataStore.Save(Items.ToList());
            }
        }

        void ExecuteLoadItemsCommand()
        {
            // IsBusy stops a second load from starting while one is running. It is reset in
            // finally even when the read fails.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                Items.Clear();
                var items = DataStore.GetItemsAsync();
                foreach (var item in items)
                {
                    Items.Add(item);
                }
            }
            catch (Exception)
            {
                // The store throws before returning anything, so the list stays empty after the
                // Clear above and the user only sees this alert.
                Application.Current.MainPage.DisplayAlert("星禾", "读取已保存的题型失败", "好的");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
