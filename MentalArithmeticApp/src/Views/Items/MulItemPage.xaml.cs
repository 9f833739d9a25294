/*
 * Edits a MultipleArithItem through a form. The constructor copies the item's values into the
 * numeric fields, Save_Clicked checks them and writes them back, and Save and Cancel both return
 * control through the callback given to the constructor. The stored MaxNum is an exclusive bound:
 * the form shows MaxNum - 1, and saving adds 1 back. A CarryNum of -1 means carry is off, and the
 * carry field is then disabled and empty.
 */
using MentalArithmetic;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MAApp.Views.Items
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MulItemPage : ContentPage
    {
        MultipleArithItem Item { get; set; }

        /// <summary>
        /// Receives the edited item (null on cancel), whether it was saved, and this page; when it
        /// is null, Save and Cancel return nothing.
        /// </summary>
        Func<MultipleArithItem, bool, ContentPage, Task> _finiishcb;
        public MulItemPage (MultipleArithItem item, Func<MultipleArithItem, bool, ContentPage, Task> finiishcb)
		{
			InitializeComponent ();
            Item = item;
            _finiishcb = finiishcb;

            numericReqNumber.Value = Item.ReqNumber;
            numericmin.Value = Item.MinNum;
            // For example, a stored MaxNum of 100 is shown as 99.
            numericmax.Value = Item.MaxNum - 1;


            if (Item.CarryNum == -1)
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
                numericcarry.Value =Item.CarryNum;
            }
            numerictailzero.Value = Item.TailZero;
        }

        async void Save_Clicked(object sender, EventArgs e)
        {
            if (int.Parse(numericmin.Value.ToString()) > int.Parse(numericmax.Value.ToString()))
            {
                await DisplayAlert("道业惑", "乘数取值范围不正确", "好的");
                return;
            }
            if (swCarry.IsToggled)
            {
                // The carry count may not exceed the number of characters in the shown maximum, so
                // with 99 a carry of 3 is rejected.
                if(int.Parse(numericcarry.Value.ToString()) > numericmax.Value.ToString().Length)
                {
                    await DisplayAlert("道业惑", "进位数目过大", "好的");
                    numericcarry.Focus();
                    return;
                }
            }
            Item.ReqNumber = int.Parse(numericReqNumber.Value.ToString());
            Item.MinNum = int.Parse(numericmin.Value.ToString());
            // Turns the shown inclusive maximum back into the exclusive bound, so 99 is stored as
            // 100.
            Item.MaxNum = int.Parse(numericmax.Value.ToString()) + 1;
            if (swCarry.IsToggled)
            {
                Item.CarryNum = int.Parse(numericcarry.Value.ToString());
                // Any value below -1 is stored as -1, which means carry is off.
                if (Item.CarryNum < -1)
                    Item.CarryNum = -1;
            }
            Item.TailZero = int.Parse(numerictailzero.Value.ToString());
            //reback
            if (_finiishcb != null)
                await _finiishcb(Item, true, this);
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            if (_finiishcb != null)
                await _finiishcb(null, false, this);
        }



        void SwCarry_Toggled(object sender, ToggledEventArgs e)
        {
            if (swCarry.IsToggled)
            {
                lbcarry.IsEnabled = true;
                numericcarry.IsEnabled = true;
                if(Item.CarryNum != -1)
                    numericcarry.Value = Item.CarryNum;
                else
                {
                    // With no stored count, switching carry on starts at 1; this writes to Item at
                    // once, not only on Save.
                    Item.CarryNum = 1;
                    numericcarry.Value = Item.CarryNum;
                }
                    
            }
            else
            {
                lbcarry.IsEnabled = false;
                numericcarry.IsEnabled = false;
                // Switching off clears the count on Item immediately.
                Item.CarryNum = -1;
                numericcarry.Value = null;
            }
            
        }
    }
}
