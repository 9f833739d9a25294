/*
 * Edits a division exercise item. The constructor copies the item's values into the form controls.
 * Tapping a dividend or divisor cell opens a NumberRangePage, and the choice made there is held in
 * a pending field. Save checks the fields, writes everything back into the item and passes it to
 * the finish callback. Cancel passes null and false to the same callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Bellanex.MentalArithmetic;

namespace MAApp.Views.Items
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DivPage : ContentPage
    {
        /// <summary>
        /// Pending dividend choice from the range page. It stays null until the user picks one, so
        /// Save keeps the item's existing value.
        /// </summary>
        ArithItem Divident;
        ArithItem Dividor;

        /// <summary>
        /// Receives the edited item and true on save, or null and false on cancel, together with
        /// this page.
        /// </summary>
        Func<DivideArithItem, bool, ContentPage, Task> _finiishcb;

        private DivideArithItem Item
        {
            get;set;
        }

        public DivPage(DivideArithItem item, bool pushnav, Func<DivideArithItem, bool, ContentPage, Task> finiishcb)
        {
            InitializeComponent();

            // When pushnav is true, the cancel toolbar button is removed.
            if (pushnav)
            {
                ToolbarItems.Remove(btncancel);
            }   

            Item = item;
            _finiishcb = finiishcb;

            ecReqNum.Text = Item.ReqNumber.ToString();
            tcAddent.Detail = Item.Divident.Description;
            tcAddor.Detail = Item.Dividor.Description;
            ecSumMin.Text = Item.QuotientMinNum.ToString();
            // The stored maximum is exclusive, so it is shown minus one as an inclusive value: a
            // stored 10 displays 9.
            ecSumMax.Text = (Item.QuotientMaxNum - 1).ToString();
            scCarry.On = Item.AllowRemainder;

            if (Device.RuntimePlatform == Device.Android)
            {
                ecReqNum.HorizontalTextAlignment = TextAlignment.End;
                ecSumMin.HorizontalTextAlignment = TextAlignment.End;
                ecSumMax.HorizontalTextAlignment = TextAlignment.End;
            }
        }

        async void Save_Clicked(object sender, EventArgs e)
        {
            try
            {
                // int.Parse throws on empty or non-numeric text, and the catch below turns that
                // into an alert.
                if (int.Parse(ecSumMin.Text) > int.Parse(ecSumMax.Text))
                {
                    await DisplayAlert("星河", "商取值范围不正确", "好的");
                    return;
                }

                Item.ReqNumber = int.Parse(ecReqNum.Text);
                Item.Divident = Divident ?? Item.Divident;
                Item.Dividor = Dividor ?? Item.Dividor;
                Item.QuotientMinNum = int.Parse(ecSumMin.Text);
                // Adds one back to restore the exclusive bound, so entering 9 stores 10.
                Item.QuotientMaxNum = int.Parse(ecSumMax.Text) + 1;
                Item.AllowRemainder = scCarry.On;

                await _finiishcb?.Invoke(Item, true, this);
            }
            catch (Exception)
            {
                await DisplayAlert("星河", "参数不正确", "好的");
            }
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            await _finiishcb?.Invoke(null, false, this);
        }

        async void TcAddent_Tapped(object sender, EventArgs e)
        {
            // Starts from the pending choice, or the item's value if there is none, and edits a
            // copy so the item changes only on Save.
            var na = (Divident ?? Item.Divident) as NumberArithItem;
            var ir = new NumberArithItem { Min = na.Min, Max = na.Max, TailZero = na.TailZero };

            await Navigation.PushAsync(new NumberRangePage(ir,"被除数", (r) => 
            {
                Divident = r;
                tcAddent.Detail = Divident.Description;
            }));
        }

        async void TcAddor_Tapped(object sender, EventArgs e)
        {
            var na = (Dividor ?? Item.Dividor) as NumberArithItem;
            var ir = new NumberArithItem { Min = na.Min, Max = na.Max, TailZero = na.TailZero };

            await Navigation.PushAsync(new NumberRangePage(ir, "除数", (r) =>
            {
                Dividor = r;
                tcAddor.Detail = Dividor.Description;
            }));
        }
    }
}
