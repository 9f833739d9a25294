/*
 * Edits a DivideArithItem's settings in a form. The constructor copies the item's values into the
 * controls. Save checks the three min/max ranges and writes the control values back into the same
 * item. Both buttons then hand control to the callback supplied by the caller, and only a
 * successful save changes the item.
 */
using MentalArithmetic;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MAApp.Views.Items
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DivItemPage : ContentPage
    {
        private DivideArithItem Item { set; get; }
        /// <summary>
        /// Invoked with the edited item and true on save, or with null and false on cancel, plus
        /// this page.
        /// </summary>
        private Func<DivideArithItem, bool, ContentPage, Task> _finiishcb;
        public DivItemPage(DivideArithItem item, Func<DivideArithItem, bool, ContentPage, Task> finiishcb)
        {
            InitializeComponent();

            this.Item = item;
            this._finiishcb = finiishcb;
            this.numericReqNumber.Value = this.Item.ReqNumber;

            this.Dividentmin.Value = this.Item.DividentMinNum;
            // Each stored maximum sits one above the value shown in its control, so a
            // DividentMaxNum of 100 appears as 99.
            this.Dividentmax.Value = this.Item.DividentMaxNum - 1;
            this.Dividormin.Value = this.Item.DividorMinNum;
            this.Dividormax.Value = this.Item.DividorMaxNum - 1;
            this.Quotientmin.Value = this.Item.QuotientMinNum;
            this.Quotientmax.Value = this.Item.QuotientMaxNum - 1;

            this.numerictailzero.Value = this.Item.TailZero;

            this.swNeg.IsToggled = this.Item.AllowRemainder;
        }


        async void Save_Clicked(object sender, EventArgs e)
        {
            // Equal min and max pass. All three checks run before any field is written, so a
            // rejected save leaves the item untouched.
            if (int.Parse(this.Dividentmin.Value.ToString()) > int.Parse(this.Dividentmax.Value.ToString()))
            {
                await DisplayAlert("道业惑", "被除数取值范围不正确", "好的");
                return;
            }

            if (int.Parse(this.Dividormin.Value.ToString()) > int.Parse(this.Dividormax.Value.ToString()))
            {
                await DisplayAlert("道业惑", "除数取值范围不正确", "好的");
                return;
            }

            if (int.Parse(this.Quotientmin.Value.ToString()) > int.Parse(this.Quotientmax.Value.ToString()))
            {
                await DisplayAlert("道业惑", "商取值范围不正确", "好的");
                return;
            }

            this.Item.ReqNumber = int.Parse(this.numericReqNumber.Value.ToString());

            this.Item.DividentMinNum = int.Parse(this.Dividentmin.Value.ToString());
            // Adds back the one subtracted in the constructor, so a shown 99 is stored as 100.
            this.Item.DividentMaxNum = int.Parse(this.Dividentmax.Value.ToString()) + 1;
            this.Item.DividorMinNum = int.Parse(this.Dividormin.Value.ToString());
            this.Item.DividorMaxNum = int.Parse(this.Dividormax.Value.ToString()) + 1;
            this.Item.QuotientMinNum = int.Parse(this.Quotientmin.Value.ToString());
            this.Item.QuotientMaxNum = int.Parse(this.Quotientmax.Value.ToString()) + 1;
            this.Item.AllowRemainder = this.swNeg.IsToggled;
            this.Item.TailZero = int.Parse(this.numerictailzero.Value.ToString());

            if (_finiishcb != null)
                await _finiishcb(this.Item, true, this);
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            if (_finiishcb != null)
                await _finiishcb(null, false, this);
        }
    }
}
