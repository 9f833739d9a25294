/*
 * Form page that edits the settings of a SubArithItem through numeric fields and two switches. The
 * constructor copies the item into the controls, and Save_Clicked validates the fields and writes
 * them back. The carry switch handler keeps the carry field and the item's BorrowingNum in step.
 * Saving or cancelling hands control back through the callback given to the constructor.
 */
using MentalArithmetic;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.SfNumericUpDown.XForms;

namespace MAApp.Views.Items
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubItemPage : ContentPage
    {
        private SubArithItem Item { set; get; }

        /// <summary>
        /// Called with (item, true, page) on save and (null, false, page) on cancel.
        /// </summary>
        Func<SubArithItem, bool, ContentPage, Task> _finiishcb;

        public SubItemPage(SubArithItem item,  Func<SubArithItem, bool, ContentPage, Task> finiishcb)
        {
            InitializeComponent();

            Item = item;

            _finiishcb = finiishcb;

            numericReqNumber.Value = Item.ReqNumber;
            numericmin.Value = Item.MinNum;
            // MaxNum is an exclusive bound, so the field shows one less: a MaxNum of 100 displays
            // 99.
            numericmax.Value = Item.MaxNum-1;
            // A BorrowingNum of -1 means carrying is off, so the carry field is disabled and
            // empty.
            if(Item.BorrowingNum == -1)
            {
                swCarry.IsToggled = false;
                lbcarry.IsEnabled = false;
                numericcarry.Value = null;
                numericcarry.IsEnabled = false;
            }
            else
            {
                swCarry.IsToggled = true;
                lbcarry.IsEnabled = true;
                numericcarry.IsEnabled = true;
                numericcarry.Value = Item.BorrowingNum;
            }
            numerictailzero.Value = Item.TailZero;
            swNeg.IsToggled = Item.AllowNegative;
        }

        async void Save_Clicked(object sender, EventArgs e)
        {
            if (int.Parse(numericmin.Value.ToString()) > int.Parse(numericmax.Value.ToString()))
            {
                await DisplayAlert("道业惑", "除数取值范围不正确", "好的");
                return;
            }
            
            // The carry count may not exceed the digit count of the maximum: with a maximum of 99
            // (2 digits), a carry of 3 is rejected.
            if(swCarry.IsToggled && int.Parse(numericcarry.Value.ToString()) > numericmax.Value.ToString().Length)
            {
                await DisplayAlert("道业惑", "借位数目过大", "好的");
                numericcarry.Focus();
                return;
            }

            Item.ReqNumber = int.Parse(numericReqNumber.Value.ToString());
            Item.MinNum = int.Parse(numericmin.Value.ToString());
            // Adds back the 1 taken off in the constructor, so MaxNum stays exclusive.
            Item.MaxNum = int.Parse(numericmax.Value.ToString())+1;
            // When the switch is off, BorrowingNum was already set to -1 by SwCarry_Toggled.
            if (swCarry.IsToggled)
            {
                Item.BorrowingNum = int.Parse(numericcarry.Value.ToString());
                if(Item.BorrowingNum < -1)
                {
                    Item.BorrowingNum = -1;
                }
            }
            Item.AllowNegative = swNeg.IsToggled;
            Item.TailZero = int.Parse(numerictailzero.Value.ToString());

            await _finiishcb?.Invoke(Item,true,this);
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            await _finiishcb?.Invoke(null, false, this);
        }

        private void SwCarry_Toggled(object sender, ToggledEventArgs e)
        {
            if (swCarry.IsToggled)
            {
                lbcarry.IsEnabled = true;
                numericcarry.IsEnabled = true;
                if (Item.BorrowingNum != -1)
                {
                    numericcarry.Value = Item.BorrowingNum;
                }
                else
                {
                    // Turning carry on with no stored value defaults both the field and the item
                    // to 1.
                    numericcarry.Value = Item.BorrowingNum = 1;
                }
            }
            else
            {
                lbcarry.IsEnabled = false;
                numericcarry.IsEnabled = false;
                // Writes to Item as soon as the switch is turned off, not only on save.
                Item.BorrowingNum = -1;
                numericcarry.Value = null;
            }
        }
    }
}
