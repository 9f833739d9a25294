/*
 * Lets the user edit one AddArithItem: a required count, the two operand ranges, the sum range and
 * an optional carry count. The constructor copies the item into the entry cells. The tap handlers
 * open NumberRangePage on copies of the operand ranges and keep the results in Addend and Addor.
 * Save parses every cell back into the item and hands it to the callback passed in.
 */
using Bellanex.MentalArithmetic;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MAApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [DesignTimeVisible(true)]
    public partial class AddItemPage : ContentPage
    {
        /// <summary>
        /// Operand ranges picked on NumberRangePage. They stay null until a range is picked and
        /// reach Item only in Save_Clicked.
        /// </summary>
        private ArithItem Addend = null, Addor = null;
        private AddArithItem Item { get; set; }
        /// <summary>
        /// Called with the item, true and this page after a save, or with null, false and this page
        /// on cancel.
        /// </summary>
        private Func<AddArithItem, bool, ContentPage, Task> _finiishcb;

        public AddItemPage(AddArithItem item, bool pushnav, Func<AddArithItem, bool, ContentPage, Task> finiishcb)
        {
            InitializeComponent();
            if (pushnav)
            {
                ToolbarItems.Remove(btncancel);
            }
            Item = item;
            _finiishcb = finiishcb;
            ecReqNum.Text = Item.ReqNumber.ToString();
            tcAddent.Detail = Item.Addend.Description;
            tcAddor.Detail = Item.Addor.Description;
            ecSumMin.Text = Item.SumMin.ToString();
            // SumMax is held one above the largest sum shown, so a stored 100 appears as 99.
            // Save_Clicked adds the 1 back.
            ecSumMax.Text = (Item.SumMax - 1).ToString();
            // A CarryNum of -1 means no carry count is set, shown as the switch off and an empty,
            // disabled cell.
            if (Item.CarryNum == -1)
            {
                scCarry.On = false;
                eccarry.Text = "";
                eccarry.IsEnabled = false;
                if (Device.RuntimePlatform == "Android")
                {
                    eccarry.LabelColor = Color.Gray;
                }
            }
            else
            {
                scCarry.On = true;
                eccarry.IsEnabled = true;
                eccarry.Text = Item.CarryNum.ToString();
                if (Device.RuntimePlatform == "Android")
                {
                    eccarry.LabelColor = Color.Black;
                }
            }
            // Subscribed only after the switch's starting state is set, so that assignment does
            // not run the handler.
            scCarry.OnChanged += SwCarry_Toggled;

            if (Device.RuntimePlatform == "Android")
            {
                ecReqNum.HorizontalTextAlignment = TextAlignment.End;
                ecSumMin.HorizontalTextAlignment = TextAlignment.End;
                ecSumMax.HorizontalTextAlignment = TextAlignment.End;
                eccarry.HorizontalTextAlignment = TextAlignment.End;
            }
        }
        async void Save_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The range check runs before anything is written, so a minimum above the maximum
                // leaves Item untouched. Any unparsable cell throws and lands in the catch, which
                // shows one general alert.
                if (int.Parse(ecSumMin.Text) > int.Parse(ecSumMax.Text))
                {
                    await DisplayAlert("velvolix", "和取值范围不正确", "好的");
                    return;
                }
                Item.ReqNumber = int.Parse(ecReqNum.Text);
                // A null field means that operand was not edited, so the item's own range is kept.
                Item.Addend = Addend ?? Item.Addend;
                Item.Addor = Addor ?? Item.Addor;
                Item.SumMin = int.Parse(ecSumMin.Text);
                Item.SumMax = int.Parse(ecSumMax.Text) + 1;
                if (scCarry.On)
                {
                    Item.CarryNum = int.Parse(eccarry.Text);
                    // Any carry entry below -1 is stored as -1, the same as turning the switch
                    // off.
                    if (Item.CarryNum < -1)
                        Item.CarryNum = -1;
                }
                else
                {
                    Item.CarryNum = -1;
                }
                await _finiishcb?.Invoke(Item, true, this);
            }
            catch (Exception)
            {
                await DisplayAlert("velvolix", "参数不正确", "好的");
            }
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            await _finiishcb?.Invoke(null, false, this);
        }
        void SwCarry_Toggled(object sender, EventArgs e)
        {
            if (scCarry.On)
            {
                eccarry.IsEnabled = true;
                // Turning the switch back on restores the item's carry count, or offers 1 when
                // none is set.
                if (Item.CarryNum != -1)
                    eccarry.Text = Item.CarryNum.ToString();
                else
                    eccarry.Text = "1";
                if (Device.RuntimePlatform == "Android")
                {
                    eccarry.LabelColor = Color.Black;
                }
            }
            else
            {
                eccarry.IsEnabled = false;
                eccarry.Text = "";
                if (Device.RuntimePlatform == "Android")
                {
                    eccarry.LabelColor = Color.Gray;
                }
            }
        }

        async void TcAddent_Tapped(object sender, EventArgs e)
        {
            var x = (Addend ?? Item.Addend) as NumberArithItem;
            // The range page edits a fresh copy of Min, Max and TailZero, so the shown item is
            // unchanged until the callback stores the result in Addend.
            NumberArithItem backup = new NumberArithItem();
            backup.Min = x.Min;
            backup.Max = x.Max;
            backup.TailZero = x.TailZero;
            await Navigation.PushAsync(new NumberRangePage(backup, "被加数", (y) =>
            {
                Addend = y;
                tcAddent.Detail = Addend.Description;
            }));
        }

        async void TcAddor_Tapped(object sender, EventArgs e)
        {
            var x = (Addor ?? Item.Addor) as NumberArithItem;
            NumberArithItem backup = new NumberArithItem();
            backup.Min = x.Min;
            backup.Max = x.Max;
            backup.TailZero = x.TailZero;
            await Navigation.PushAsync(new NumberRangePage(backup, "加数", (y) =>
            {
                Addor = y;
                tcAddor.Detail = Addor.Description;
            }));
        }
    }
}
