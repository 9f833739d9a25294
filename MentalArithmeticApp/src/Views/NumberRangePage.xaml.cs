/*
 * Edits a NumberArithItem's minimum, exclusive maximum and trailing-zero count through three entry
 * fields. On save, the typed values are written back into that same item and checked, then the
 * page is popped and the item is handed to the callback.
 */
using Bellanex.MentalArithmetic;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MAApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NumberRangePage : ContentPage
    {
        private NumberArithItem _Num = null;
        private Action<NumberArithItem> _finiishcb = null;
        public NumberRangePage(NumberArithItem num, string label, Action<NumberArithItem> _action)
        {
            InitializeComponent();
            _Num = num;
            _finiishcb = _action;
            this.Title = label;
            ecMin.Text = _Num.Min.ToString();
            // Max is stored exclusive, so a stored 100 is shown as 99.
            ecMax.Text = (_Num.Max - 1).ToString();
            ecTailZero.Text = _Num.TailZero.ToString();
           
            if (Device.RuntimePlatform == Device.Android)
            {
                ecMax.HorizontalTextAlignment = TextAlignment.End;
                ecMin.HorizontalTextAlignment = TextAlignment.End;
                ecTailZero.HorizontalTextAlignment = TextAlignment.End;
            }
            
        }

        async void Savebtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The fields are assigned before the checks, so the item keeps the typed values
                // even when an alert rejects them.
                _Num.Min = int.Parse(ecMin.Text);
                // For example, typing 99 stores 100, so a minimum of 99 still passes the check
                // below.
                _Num.Max = int.Parse(ecMax.Text) + 1;
                _Num.TailZero = int.Parse(ecTailZero.Text);
                if (_Num.Max <= _Num.Min)
                {
                    await this.DisplayAlert("velvolix", "取值范围不正确", "好的");
                    return;
                }
                if (_Num.TailZero > 10)
                {
                    await this.DisplayAlert("velvolix", "末尾需为0的位数过大", "好的");
                    return;
                }
                // The trailing-zero count may not exceed the length of the typed maximum text, so
                // "500" allows up to 3.
                if (_Num.TailZero > ecMax.Text.Length)
                {
                    await this.DisplayAlert("velvolix", "参数不正确", "好的");
                    return;
                }
                await this.Navigation.PopAsync();
                _finiishcb?.Invoke(_Num);
            }
            catch (Exception)
            {
                // Empty, non-numeric or out-of-range text makes int.Parse throw and ends here.
                await this.DisplayAlert("velvolix", "参数不正确", "好的");
            }
        }
    }
}
