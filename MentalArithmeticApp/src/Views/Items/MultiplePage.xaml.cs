/*
 * Edits a MultipleArithItem's settings on a form and passes the result to a callback supplied by
 * the caller. The constructor copies the item's values into the entries and the switch.
 * Save_Clicked validates the entries and writes them back onto the same item. The two tap handlers
 * open NumberRangePage on copies of the factor ranges and keep the chosen ranges in pending fields
 * until Save. The callback gets the item and true on save, or null and false on cancel, along with
 * this page. The product maximum is shown inclusive but stored exclusive, and a CarryNum of -1
 * means carry is off.
 */
using System;
using Bellanex.MentalArithmetic;
using MAApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MAApp.Views.Items
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiplePage : ContentPage
    {
        private MultipleArithItem Item { get; set; }

        public MultiplePage(MultipleArithItem item, bool pushnav, Func<MultipleArithItem, bool, ContentPage, System.Threading.Tasks.Task> finiishcb)
        {
            this.InitializeComponent();
            if (pushnav)
            {
                // When pushnav is true the cancel toolbar item is removed. The rest of the setup
                // is the same either way.
                this.ToolbarItems.Remove(btncancel);
            }
            this.Item = item;
            _finiishcb = finiishcb;

            this.ecReqNum.Text = this.Item.ReqNumber.ToString();
            this.tcAddent.Detail = this.Item.Multiplicand.Description;
            this.tcAddor.Detail = this.Item.Multiplier.Description;
            this.ecSumMin.Text = this.Item.ProductMinNum.ToString();
            // ProductMaxNum is an exclusive bound, so the entry shows one less. A stored 100
            // appears as 99, and Save adds the 1 back.
            this.ecSumMax.Text = (this.Item.ProductMaxNum - 1).ToString();
            // A value of -1 marks carry as off, so the switch is cleared and the entry is emptied
            // and disabled, with a gray label on Android.
            if (this.Item.CarryNum == -1)
            {
                this.scCarry.On = false;
                this.eccarry.Text = "";
                this.eccarry.IsEnabled = false;
                if (Device.RuntimePlatform == Device.Android)
                {
                    this.eccarry.LabelColor = Color.Gray;
                }
            }
            else
            {
                this.scCarry.On = true;
                this.eccarry.IsEnabled = true;
                this.eccarry.Text = this.Item.CarryNum.ToString();
                if (Device.RuntimePlatform == Device.Android)
                {
                    this.eccarry.LabelColor = Color.Black;
                }
            }
            // The handler is attached after the initial On value is set, so setting that value
            // above does not run it.
            this.scCarry.OnChanged += SwCarry_Toggled;

            // On Android the numeric entries are right-aligned.
            if (Device.RuntimePlatform == Device.Android)
            {
                ecReqNum.HorizontalTextAlignment = TextAlignment.End;
                ecSumMin.HorizontalTextAlignment = TextAlignment.End;
                ecSumMax.HorizontalTextAlignment = TextAlignment.End;
                eccarry.HorizontalTextAlignment = TextAlignment.End;
            }
        }

        /// <summary>
        /// These hold factor ranges picked in NumberRangePage. They stay null until the user picks
        /// one, and Save keeps the item's current factor for any that are still null.
        /// </summary>
        ArithItem Multiplicand = null;
        ArithItem Multiplier = null;
        Func<MultipleArithItem, bool, ContentPage, System.Threading.Tasks.Task> _finiishcb;

        async void Save_Clicked(object sender, EventArgs e)
        {
            try
            {
                // int.Parse throws on empty or non-numeric text, and the catch turns that into the
                // general parameter alert. A minimum above the maximum gets its own alert and
                // returns before the item is touched.
                if (int.Parse(ecSumMin.Text) > int.Parse(ecSumMax.Text))
                {
                    await DisplayAlert("晨星", "积取值范围不正确", "好的");
                    return;
                }

                this.Item.ReqNumber = int.Parse(ecReqNum.Text);
                this.Item.Multiplicand = this.Multiplicand ?? this.Item.Multiplicand;
                this.Item.Multiplier = this.Multiplier ?? this.Item.Multiplier;
                this.Item.ProductMinNum = int.Parse(ecSumMin.Text);
                // The inclusive maximum typed by the user is turned back into the exclusive stored
                // bound, so 99 becomes 100.
                this.Item.ProductMaxNum = int.Parse(ecSumMax.Text) + 1;
                if (scCarry.On == false)
                {
                    this.Item.CarryNum = -1;
                }
                else
                {
                    this.Item.CarryNum = int.Parse(eccarry.Text);
                    // Values below -1 are clamped to -1, which means the same as carry switched
                    // off.
                    if (this.Item.CarryNum < -1)
                    {
                        this.Item.CarryNum = -1;
                    }
                }

                await _finiishcb?.Invoke(this.Item, true, this);
            }
            catch (Exception)
            {
                await DisplayAlert("晨星", "参数不正确", "好的");
            }
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            // Cancel passes null and false so the caller knows that nothing was saved.
            await _finiishcb?.Invoke(null, false, this);
        }

        void SwCarry_Toggled(object sender, ToggledEventArgs e)
        {
            if (scCarry.On)
            {
                this.eccarry.IsEnabled = true;
                // Turning carry on restores the stored value, or starts at 1 when the item had
                // carry off (-1).
                if (this.Item.CarryNum != -1)
                {
                    this.eccarry.Text = this.Item.CarryNum.ToString();
                }
                else
                {
                    this.eccarry.Text = "1";
                }
                if (Device.RuntimePlatform == Device.Android)
                {
                    this.eccarry.LabelColor = Color.Black;
                }
            }
            else
            {
                this.eccarry.IsEnabled = false;
                this.eccarry.Text = "";
                if (Device.RuntimePlatform == Device.Android)
                {
                    this.eccarry.LabelColor = Color.Gray;
                }
            }
        }

        async void TcAddent_Tapped(object sender, EventArgs e)
        {
            // NumberRangePage edits a new NumberArithItem built from Min, Max and TailZero, so the
            // item is unchanged until Save. An earlier pick, if there is one, is the starting
            // point.
            var sitem = (this.Multiplicand ?? this.Item.Multiplicand) as NumberArithItem;
            var edit = new NumberArithItem()
            {
                Min = sitem.Min,
                Max = sitem.Max,
                TailZero = sitem.TailZero
            };
            await this.Navigation.PushAsync(new NumberRangePage(edit, "被乘数",
                (x) => {
                    // The chosen range is only kept as pending and shown in the cell detail.
                    this.Multiplicand = x;
                    tcAddent.Detail = this.Multiplicand.Description;
                }));
        }

        async void TcAddor_Tapped(object sender, EventArgs e)
        {
            // This follows the same flow as the multiplicand tap, but for the multiplier.
            var sitem = (this.Multiplier ?? this.Item.Multiplier) as NumberArithItem;
            var edit = new NumberArithItem()
            {
                Min = sitem.Min,
                Max = sitem.Max,
                TailZero = sitem.TailZero
            };
            await this.Navigation.PushAsync(new NumberRangePage(edit, "乘数",
                (x) => {
                    this.Multiplier = x;
                    tcAddor.Detail = this.Multiplier.Description;
                }));
        }
    }
}
