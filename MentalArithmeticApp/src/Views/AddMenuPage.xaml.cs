/*
 * Creates a new arithmetic exercise item of one of five kinds from a popup menu. Each button
 * handler builds an item with fixed default ranges and opens the matching editor page modally,
 * wrapped in a NavigationPage. It then removes up to two popups from the popup stack. The editor
 * reports back through a callback: on a confirmed result the item is broadcast through
 * MessagingCenter under "AddItem", with this page as sender, and the editor's modal is popped in
 * either case.
 */
using Bellanex.MentalArithmetic;
using MAApp.ViewModels;
using MAApp.Views.Items;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MAApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddMenuPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        ItemsViewModel _viewModel;

        public AddMenuPage(ItemsViewModel viewModel)
        {
            _viewModel = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Addition defaults: both operands span 0..10, so raw sums could reach 20, but the sum
        /// range is set to 0..10; ReqNumber is 10.
        /// </summary>
        private async void AddButton_Clicked(object sender, EventArgs e)
        {
            var item1 = new AddArithItem()
            {
                Addend = new NumberArithItem() { Min = 0, Max = 10 },
                Addor = new NumberArithItem() { Min = 0, Max = 10 },
                CarryNum = -1,
                SumMin = 0,
                SumMax = 10,
                ReqNumber=10
            };
            // The callback sends x only when res is true, but always closes the modal through p's
            // navigation, so cancelling still dismisses the editor.
            await Navigation.PushModalAsync(new NavigationPage(new AddItemPage(item1, false, async (x, res, p) =>
            {
                if (res)
                {
                    MessagingCenter.Send(this, "AddItem", x);
                }
                await p.Navigation.PopModalAsync();
            })));


            // This runs only after the modal push has been awaited. Each pop is guarded: a null
            // PopupStack makes ?.Count null and the comparison false, and an empty stack also
            // skips. At most two popups are removed, without animation.
            if (PopupNavigation.Instance.PopupStack?.Count > 0)
                await PopupNavigation.Instance.PopAsync(false);
            if (PopupNavigation.Instance.PopupStack?.Count > 0)
                await PopupNavigation.Instance.PopAsync(false);
        }

        private async void SubButton_Clicked(object sender, EventArgs e)
        {
            // Subtraction defaults mirror addition: operands 0..10, difference 0..10, ReqNumber
            // 10.
            var item1 = new SubArithItem()
            {
                Minuend=new NumberArithItem() { Min = 0, Max = 10 },
                Subtrahend = new NumberArithItem() { Min = 0, Max = 10 },
                DifferenceMinNum=0,
                DifferenceMaxNum=10,
                BorrowingNum=-1,
                ReqNumber=10
            };
            // Same callback contract as the addition editor: publish x on confirmation, then pop
            // p's modal regardless.
            await Navigation.PushModalAsync(new NavigationPage(new Items.MinusPage(item1, false, async (x, res, p) =>
            {
                if (res)
                {
                    MessagingCenter.Send(this, "AddItem", x);
                }
                await p.Navigation.PopModalAsync();
            })));


            if (PopupNavigation.Instance.PopupStack?.Count > 0)
                await PopupNavigation.Instance.PopAsync(false);
            if (PopupNavigation.Instance.PopupStack?.Count > 0)
                await PopupNavigation.Instance.PopAsync(false);
        }


        private async void MulButton_Clicked(object sender, EventArgs e)
        {
            // Operands of 0..10 allow products up to 100, while the product range here is capped
            // at 0..82.
            var item1 = new MultipleArithItem()
            {
                Multiplicand = new NumberArithItem() { Min = 0, Max = 10 },
                Multiplier = new NumberArithItem() { Min = 0, Max = 10 },
                ProductMinNum = 0,
                ProductMaxNum = 82,
                CarryNum = -1,
                ReqNumber=10
            };
            await Navigation.PushModalAsync(new NavigationPage(new Items.MultiplePage(item1, false, async (x, res, p) =>
            {
                if (res)
                {
                    MessagingCenter.Send(this, "AddItem", x);
                }
                await p.Navigation.PopModalAsync();
            })));


            if (PopupNavigation.Instance.PopupStack?.Count > 0)
                await PopupNavigation.Instance.PopAsync(false);
            if (PopupNavigation.Instance.PopupStack?.Count > 0)
                await PopupNavigation.Instance.PopAsync(false);
        }


        private async void DivButton_Clicked(object sender, EventArgs e)
        {
            // The dividend spans 1..90, the divisor 1..10 and the quotient 0..10, with
            // AllowRemainder false. For example, 90/10 gives an exact 9, while 90/7 leaves a
            // remainder.
            var item1 = new DivideArithItem()
            {
                Divident = new NumberArithItem() { Min = 1, Max = 90 },
                Dividor = new NumberArithItem() { Min = 1, Max = 10 },
                QuotientMinNum = 0,
                QuotientMaxNum = 10,
                AllowRemainder = false,
                ReqNumber=10
            };
            // As with the other kinds, the division item is broadcast only when res is true.
            await Navigation.PushModalAsync(new NavigationPage(new DivPage(item1, false, async (x, res, p) =>
            {
                if (res)
                {
                    MessagingCenter.Send(this, "AddItem", x);
                }
                await p.Navigation.PopModalAsync();
            })));


            if (PopupNavigation.Instance.PopupStack?.Count > 0)
                await PopupNavigation.Instance.PopAsync(false);
            if (PopupNavigation.Instance.PopupStack?.Count > 0)
                await PopupNavigation.Instance.PopAsync(false);
        }


        private async void CompoundButton_Clicked(object sender, EventArgs e)
        {
            // Compound item with an operator count of 2..3, ReqNumber 5, and OneOperatorOnlyOnce
            // false.
            var item1 = new CompoundArithItem()
            {
                OneOperatorOnlyOnce=false,
                OperatorNumRange=new NumberArithItem() { Min=2, Max=3 },
                ReqNumber=5
            };
            // Operator templates are addition and subtraction, with operands and results limited
            // to 1..6. Unlike the single-kind items, these templates set no ReqNumber of their
            // own.
            item1.AllowedOperator = new List<ArithItem>()
                {
                    new AddArithItem{Addend=new NumberArithItem() { Min = 1, Max = 6 }, Addor=new NumberArithItem() { Min = 1, Max = 6 }, CarryNum=-1, SumMin=1, SumMax=6 },
                    new SubArithItem{ Minuend=new NumberArithItem() { Min = 1, Max = 6 }, Subtrahend=new NumberArithItem() { Min = 1, Max = 6 }, DifferenceMinNum =1, DifferenceMaxNum=6, BorrowingNum=-1 }
                };
            // The compound editor receives the fully populated item, including AllowedOperator,
            // before it is shown.
            await Navigation.PushModalAsync(new NavigationPage(new Items.CompoundPage(item1, false,async (x,res, p) =>
            {
                if (res)
                {
                    MessagingCenter.Send(this, "AddItem", x);
                }
                await p.Navigation.PopModalAsync();
            })));


            if (PopupNavigation.Instance.PopupStack?.Count > 0)
                await PopupNavigation.Instance.PopAsync(false);
            if (PopupNavigation.Instance.PopupStack?.Count > 0)
                await PopupNavigation.Instance.PopAsync(false);
        }
    }
}
