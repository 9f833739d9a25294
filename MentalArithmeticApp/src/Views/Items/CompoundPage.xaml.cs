/*
 * Edits a compound arithmetic exercise item on a form. The settings are the question count, the
 * range of operators per question, forced brackets, one use per operator, and which of addition,
 * subtraction, multiplication and division are allowed, each with its operand and result ranges.
 * The constructor copies the item's values into the controls and deep clones each operator's
 * operands into page fields, so the tapped handlers only change those copies. Save_Clicked
 * validates the text, writes it back into the same item and passes it to the callback, while
 * Cancel_Clicked passes null. Each operator switch handler enables or disables its group of
 * controls and resets that group's range fields to defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Force.DeepCloner;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Bellanex.MentalArithmetic;

namespace MAApp.Views.Items
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompoundPage : ContentPage
    {
        /// <summary>
        /// The item being edited; Save_Clicked writes into this same instance before handing it to
        /// the callback, and Cancel_Clicked leaves it unmodified.
        /// </summary>
        CompoundArithItem Item;

        /// <summary>
        /// Working copies of the addition operands, null until the constructor finds an addition
        /// entry or Scadd_OnChanged runs with the switch on, which fills a missing one with Min 1,
        /// Max 6.
        /// </summary>
        ArithItem Addend;
        ArithItem Addor;

        /// <summary>
        /// Working copies of the subtraction operands, filled the same way by the constructor or
        /// Scsub_OnChanged.
        /// </summary>
        ArithItem Minuend;
        ArithItem Subtrahend;

        /// <summary>
        /// Working copies of the multiplication operands; Scsmul_OnChanged's defaults are Min 1,
        /// Max 10.
        /// </summary>
        ArithItem Multiplicand;
        ArithItem Multiplier;

        /// <summary>
        /// Working copies of the division operands; Scdiv_OnChanged's defaults are Min 1, Max 90
        /// for the first and Min 1, Max 10 for the second.
        /// </summary>
        ArithItem Divident;
        ArithItem Dividor;

        /// <summary>
        /// Receives the edited item, true and this page on save, or null, false and this page on
        /// cancel; closing or popping the page is left to the callback.
        /// </summary>
        private Func<CompoundArithItem, bool, ContentPage, Task> _finiishcb;
        public CompoundPage(CompoundArithItem item, bool pushnav, Func<CompoundArithItem, bool, ContentPage, Task> finiishcb)
        {
            InitializeComponent();
            // When pushnav is true the cancel toolbar button is removed, so Cancel_Clicked can no
            // longer be reached from the toolbar.
            if (pushnav)
            {
                ToolbarItems.Remove(btncancel);
            }
            Item = item;
            _finiishcb = finiishcb;

            ecReqNum.Text = Item.ReqNumber.ToString();
            ecOperatorMin.Text = Item.OperatorNumRange.Min.ToString();
            // Stored maximums are exclusive and the form shows the inclusive value. A stored Max
            // of 4 displays as 3, and Save_Clicked adds the 1 back. Every ...Max entry below uses
            // the same shift.
            ecOperatorMax.Text = (Item.OperatorNumRange.Max - 1).ToString();
            scOneOperatorOnlyOnce.On = Item.OneOperatorOnlyOnce;
            scForceBracket.On = Item.ForceBracket;
            // Only operator types present in AllowedOperator turn their switch on here; a missing
            // type leaves its switch untouched and its operand fields null.
            foreach(var i in Item.AllowedOperator)
            {
                switch(i)
                {
                    case AddArithItem add:
                        // Deep clones keep the operand edits made on this page away from the
                        // item's existing operators until save replaces the whole list.
                        Addend = add.Addend.DeepClone();
                        Addor = add.Addor.DeepClone();
                        scadd.On = true;
                        // Called explicitly after setting On. It resets the sum entries to 0 and 5
                        // and, through the carry handler, the carry entry to 1, which is why the
                        // stored values are written after it.
                        Scadd_OnChanged(null, null);
                        tcAddent.Detail = add.Addend.Description;
                        tcAddor.Detail = add.Addor.Description;
                        ecSumMin.Text = add.SumMin.ToString();
                        ecSumMax.Text = (add.SumMax - 1).ToString();
                        // A CarryNum below 0 means no carry requirement, and 0 or more turns the
                        // carry switch on and shows the count. For example, CarryNum 2 gives
                        // switch on with "2", and -1 gives switch off with an empty entry.
                        scCarryadd.On = (add.CarryNum >= 0);
                        ScCarryadd_OnChanged(null, null);
                        if (add.CarryNum >= 0) eccarryadd.Text = add.CarryNum.ToString();
                        break;
                    case SubArithItem sub:
                        Minuend = sub.Minuend.DeepClone();
                        Subtrahend = sub.Subtrahend.DeepClone();
                        scsub.On = true;
                        // Same order as addition: the handler's defaults come first and are then
                        // overwritten by the stored differences and borrow count.
                        Scsub_OnChanged(null, null);
                        tcMinuend.Detail = sub.Minuend.Description;
                        tcSubtrahend.Detail = sub.Subtrahend.Description;
                        ecDifferenceMinNum.Text = sub.DifferenceMinNum.ToString();
                        ecDifferenceMaxNum.Text = (sub.DifferenceMaxNum - 1).ToString();
                        // BorrowingNum follows the CarryNum rule: negative leaves the switch off,
                        // 0 or more shows the count.
                        scMinborrow.On = (sub.BorrowingNum >= 0);
                        ScMinborrow_OnChanged(null, null);
                        if (sub.BorrowingNum >= 0) ecMinborrow.Text = sub.BorrowingNum.ToString();
                        break;
                    case MultipleArithItem mul:
                        Multiplicand = mul.Multiplicand.DeepClone();
                        Multiplier = mul.Multiplier.DeepClone();
                        scsmul.On = true;
                        // The multiplication handler sets product defaults 0 and 81, which the
                        // stored range then overwrites.
                        Scsmul_OnChanged(null, null);
                        tcMultiplicand.Detail = mul.Multiplicand.Description;
                        tcMultiplier.Detail = mul.Multiplier.Description;
                        ecProductMin.Text = mul.ProductMinNum.ToString();
                        ecProductMax.Text = (mul.ProductMaxNum - 1).ToString();
                        scCarrymul.On = (mul.CarryNum >= 0);
                        ScCarrymul_OnChanged(null, null);
                        if (mul.CarryNum >= 0) eccarrymul.Text = mul.CarryNum.ToString();
                        break;
                    // Division has no carry or borrow setting, so only its operands and quotient
                    // range are copied.
                    case DivideArithItem div:
                        Divident = div.Divident.DeepClone();
                        Dividor = div.Dividor.DeepClone();
                        scdiv.On = true;
                        Scdiv_OnChanged(null, null);
                        tcDivident.Detail = div.Divident.Description;
                        tcDividor.Detail = div.Dividor.Description;
                        ecQuotientMin.Text = div.QuotientMinNum.ToString();
                        ecQuotientMax.Text = (div.QuotientMaxNum - 1).ToString();
                        break;
                }
            }
            // On Android the numeric entries are centred; other platforms keep the alignment the
            // page declares.
            if (Device.RuntimePlatform == "Android")
            {
                ecReqNum.HorizontalTextAlignment = TextAlignment.Center;
                ecOperatorMin.HorizontalTextAlignment = TextAlignment.Center;
                ecOperatorMax.HorizontalTextAlignment = TextAlignment.Center;

                ecSumMin.HorizontalTextAlignment = TextAlignment.Center;
                ecSumMax.HorizontalTextAlignment = TextAlignment.Center;
                eccarryadd.HorizontalTextAlignment = TextAlignment.Center;

                ecDifferenceMinNum.HorizontalTextAlignment = TextAlignment.Center;
                ecDifferenceMaxNum.HorizontalTextAlignment = TextAlignment.Center;
                ecMinborrow.HorizontalTextAlignment = TextAlignment.Center;

                ecProductMin.HorizontalTextAlignment = TextAlignment.Center;
                ecProductMax.HorizontalTextAlignment = TextAlignment.Center;
                eccarrymul.HorizontalTextAlignment = TextAlignment.Center;

                ecQuotientMin.HorizontalTextAlignment = TextAlignment.Center;
                ecQuotientMax.HorizontalTextAlignment = TextAlignment.Center;
            }
        }

        /// <summary>
        /// Runs every range check first and stops at the first failing one with an alert, leaving
        /// Item untouched; only after all pass are values written back. Any exception, such as
        /// int.Parse on empty or non-numeric text, lands in the outer catch and shows the generic
        /// invalid-parameter alert.
        /// </summary>
        async void Save_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Comparisons use the inclusive displayed values, so an equal minimum and maximum
                // such as 2 and 2 pass.
                if (int.Parse(ecOperatorMin.Text) > int.Parse(ecOperatorMax.Text))
                {
                    await DisplayAlert("口算助手", "运算符数目取值范围不正确", "好的");
                    return;
                }
                // Each result range is checked only while its operator switch is on; text in a
                // disabled group is not parsed here.
                if (scadd.On && int.Parse(ecSumMin.Text) > int.Parse(ecSumMax.Text))
                {
                    await DisplayAlert("口算助手", "和取值范围不正确", "好的");
                    return;
                }
                if (scsub.On && int.Parse(ecDifferenceMinNum.Text) > int.Parse(ecDifferenceMaxNum.Text))
                {
                    await DisplayAlert("口算助手", "差取值范围不正确", "好的");
                    return;
                }
                if (scsmul.On && int.Parse(ecProductMin.Text) > int.Parse(ecProductMax.Text))
                {
                    await DisplayAlert("口算助手", "积取值范围不正确", "好的");
                    return;
                }
                if (scdiv.On && int.Parse(ecQuotientMin.Text) > int.Parse(ecQuotientMax.Text))
                {
                    await DisplayAlert("口算助手", "商取值范围不正确", "好的");
                    return;
                }
                // Counts the enabled operators and rejects a maximum operator count larger than
                // that count. With add and subtract on (i = 2) and a maximum of 3, the alert
                // fires, while a maximum of 2 passes. The minimum is not compared.
                if (scOneOperatorOnlyOnce.On)
                {
                    int i = 0;
                    if (scadd.On) i++;
                    if (scsub.On) i++;
                    if (scsmul.On) i++;
                    if (scdiv.On) i++;
                    if (i < int.Parse(ecOperatorMax.Text))
                    {
                        await DisplayAlert("口算助手", $"当前仅有{i}个运算符可供使用，而设定的运算符数目最大可以达到{ecOperatorMax.Text}，无法同时满足每个运算符只使用一次的条件", "好的");
                        return;
                    }
                }

                Item.ReqNumber = int.Parse(ecReqNum.Text);
                Item.ForceBracket = scForceBracket.On;
                // A new range object replaces the old one, with Max stored as exclusive, so a
                // displayed 1 to 3 is saved as Min 1, Max 4.
                Item.OperatorNumRange = new NumberArithItem()
                {
                    Min = int.Parse(ecOperatorMin.Text),
                    Max = int.Parse(ecOperatorMax.Text) + 1,
                };
                Item.OneOperatorOnlyOnce = scOneOperatorOnlyOnce.On;
                // Rebuilt from scratch in the fixed order add, subtract, multiply, divide;
                // operators whose switch is off are dropped from the item.
                var l = new List<ArithItem>();
                if (scadd.On)
                {
                    // The item's existing addition entry, read only as a fallback where an operand
                    // field is null; GetArithItem throws when there is none, and the empty catch
                    // leaves bak null.
                    AddArithItem bak = null;
                    try
                    {
                        bak = GetArithItem<AddArithItem>();
                    }
                    catch (Exception)
                    {
                    }
                    AddArithItem add = new AddArithItem();
                    // Uses the page's working copy first, so operand changes made through
                    // TcAddent_Tapped and TcAddor_Tapped are what get saved.
                    add.Addend = this.Addend ?? bak.Addend;
                    add.Addor = this.Addor ?? bak.Addor;
                    add.SumMin = int.Parse(ecSumMin.Text);
                    // The inclusive displayed maximum becomes exclusive again, for example "5" is
                    // stored as 6.
                    add.SumMax = int.Parse(ecSumMax.Text) + 1;
                    // -1 is the no-carry value. With the switch on, the entered count is used and
                    // anything below -1 is raised to -1, so "-5" becomes -1 while "0" stays 0.
                    add.CarryNum = -1;
                    if (scCarryadd.On)
                    {
                        add.CarryNum = int.Parse(eccarryadd.Text);
                        if(add.CarryNum < -1)
                        {
                            add.CarryNum = -1;
                        }
                    }                    
                    l.Add(add);
                }

                if (scsub.On)
                {
                    // Same fallback lookup as for addition, against the item's existing
                    // subtraction entry.
                    SubArithItem bak = null;
                    try
                    {
                        bak = GetArithItem<SubArithItem>();
                    }
                    catch (Exception)
                    {
                    }
                    SubArithItem sub = new SubArithItem();
                    sub.Minuend = this.Minuend ?? bak.Minuend;
                    sub.Subtrahend = this.Subtrahend ?? bak.Subtrahend;
                    sub.DifferenceMinNum = int.Parse(ecDifferenceMinNum.Text);
                    sub.DifferenceMaxNum = int.Parse(ecDifferenceMaxNum.Text) + 1;
                    // Same -1 convention and clamping as CarryNum above.
                    sub.BorrowingNum = -1;
                    if (scMinborrow.On)
                    {
                        sub.BorrowingNum = int.Parse(ecMinborrow.Text);
                        if(sub.BorrowingNum < -1)
                        {
                            sub.BorrowingNum = -1;
                        }
                    }
                    l.Add(sub);
                }

                if (scsmul.On)
                {
                    // Same fallback lookup, against the item's existing multiplication entry.
                    MultipleArithItem bak = null;
                    try
                    {
                        bak = GetArithItem<MultipleArithItem>();
                    }
                    catch (Exception)
                    {
                    }
                    MultipleArithItem mul = new MultipleArithItem();
                    mul.Multiplicand = this.Multiplicand ?? bak.Multiplicand;
                    mul.Multiplier = this.Multiplier ?? bak.Multiplier;
                    mul.ProductMinNum = int.Parse(ecProductMin.Text);
                    mul.ProductMaxNum = int.Parse(ecProductMax.Text) + 1;
                    mul.CarryNum = -1;
                    if (scCarrymul.On)
                    {
                        mul.CarryNum = int.Parse(eccarrymul.Text);
                        if (mul.CarryNum < -1)
                        {
                            mul.CarryNum = -1;
                        }
                    }
                    l.Add(mul);
                }

                if (scdiv.On)
                {
                    // Same fallback lookup, against the item's existing division entry.
                    DivideArithItem bak = null;
                    try
                    {
                        bak = GetArithItem<DivideArithItem>();
                    }
                    catch (Exception)
                    {
                    }
                    DivideArithItem div = new DivideArithItem();
                    div.Divident = this.Divident ?? bak.Divident;
                    div.Dividor = this.Dividor ?? bak.Dividor;
                    div.QuotientMinNum = int.Parse(ecQuotientMin.Text);
                    div.QuotientMaxNum = int.Parse(ecQuotientMax.Text) + 1;
                    // Division entries are always saved without remainders; the form has no
                    // control for it.
                    div.AllowRemainder = false;
                    l.Add(div);
                }
                Item.AllowedOperator = l;
                // True marks a save. An exception thrown by the awaited callback is also caught
                // below and shown as the generic alert.
                await (_finiishcb?.Invoke(Item, true, this));
            }
            catch (Exception)
            {
                await DisplayAlert("口算助手", "参数不正确", "好的");
            }
        }

        /// <summary>
        /// Looks in the item's saved operator list, not the page's working fields, and returns the
        /// first entry of type T. Enumerable.First throws InvalidOperationException when none
        /// matches, which the save blocks catch.
        /// </summary>
        T GetArithItem<T>() where T : ArithItem
        {
            return (T)Item.AllowedOperator.First(x => x is T);
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            // Item is not passed and was never modified, because only Save_Clicked writes to it;
            // the working copies simply stay on this page.
            await (_finiishcb?.Invoke(null, false, this));
        }

        /// <summary>
        /// Turning addition on keeps existing operands and creates a range only where one is null,
        /// but always resets the sum entries to 0 and 5. Turning it off disables the controls and
        /// keeps their text, which Save_Clicked then skips.
        /// </summary>
        void Scadd_OnChanged(object sender, ToggledEventArgs e)
        {
            if (scadd.On)
            {
                tcAddent.IsEnabled = true;
                tcAddor.IsEnabled = true;
                ecSumMin.IsEnabled = true;
                ecSumMax.IsEnabled = true;
                scCarryadd.IsEnabled = true;
                Addend = Addend ?? new NumberArithItem() { Min = 1, Max = 6 };
                Addor = Addor ?? new NumberArithItem() { Min = 1, Max = 6 };
                ecSumMin.Text = "0";
                ecSumMax.Text = "5";
                tcAddent.Detail = Addend.Description;
                tcAddor.Detail = Addor.Description;
            }
            else
            {
                tcAddent.IsEnabled = false;
                tcAddor.IsEnabled = false;
                ecSumMin.IsEnabled = false;
                ecSumMax.IsEnabled = false;
                scCarryadd.IsEnabled = false;
            }
            // Runs in both branches so the carry entry is re-synced with its own switch, resetting
            // it to "1" or empty regardless of whether the group is enabled.
            ScCarryadd_OnChanged(null, null);
        }

        /// <summary>
        /// Passes NumberRangePage a fresh copy of Min, Max and TailZero so the range page never
        /// edits Addend itself. The lambda it receives replaces Addend with the returned item and
        /// refreshes the cell text. Addend must be a NumberArithItem, since the cast result is
        /// dereferenced.
        /// </summary>
        async void TcAddent_Tapped(object sender, EventArgs e)
        {
            var now = Addend as NumberArithItem;
            NumberArithItem tmp = new NumberArithItem()
            {
                Min = now.Min,
                Max = now.Max,
                TailZero = now.TailZero,
            };
            await Navigation.PushAsync(new NumberRangePage(tmp, "被加数", (x) =>
            {
                this.Addend = x;
                tcAddent.Detail = Addend.Description;
            }));
        }

        /// <summary>
        /// Same copy-and-replace pattern as TcAddent_Tapped, for the second addition operand.
        /// </summary>
        async void TcAddor_Tapped(object sender, EventArgs e)
        {
            var now = Addor as NumberArithItem;
            NumberArithItem tmp = new NumberArithItem()
            {
                Min = now.Min,
                Max = now.Max,
                TailZero = now.TailZero,
            };
            await Navigation.PushAsync(new NumberRangePage(tmp, "加数", (x) =>
            {
                this.Addor = x;
                tcAddor.Detail = Addor.Description;
            }));
        }

        /// <summary>
        /// On resets the entry to "1" and off clears it, so callers that restore a stored count
        /// must set it after calling this. On Android the label turns black when enabled and gray
        /// when disabled.
        /// </summary>
        void ScCarryadd_OnChanged(object sender, ToggledEventArgs e)
        {
            if (scCarryadd.On)
            {
                eccarryadd.IsEnabled = true;
                eccarryadd.Text = "1";
                if (Device.RuntimePlatform == "Android")
                {
                    eccarryadd.LabelColor = Color.Black;
                }
            }
            else
            {
                eccarryadd.IsEnabled = false;
                eccarryadd.Text = "";
                if (Device.RuntimePlatform == "Android")
                {
                    eccarryadd.LabelColor = Color.Gray;
                }
            }
        }

        /// <summary>
        /// Same pattern as Scadd_OnChanged for subtraction: operand defaults Min 1, Max 6 only
        /// where null, and difference entries always reset to 0 and 5.
        /// </summary>
        void Scsub_OnChanged(object sender, ToggledEventArgs e)
        {
            if (scsub.On)
            {
                tcMinuend.IsEnabled = true;
                tcSubtrahend.IsEnabled = true;
                ecDifferenceMinNum.IsEnabled = true;
                ecDifferenceMaxNum.IsEnabled = true;
                scMinborrow.IsEnabled = true;
                Minuend = Minuend ?? new NumberArithItem() { Min = 1, Max = 6 };
                Subtrahend = Subtrahend ?? new NumberArithItem() { Min = 1, Max = 6 };
                ecDifferenceMinNum.Text = "0";
                ecDifferenceMaxNum.Text = "5";
                tcMinuend.Detail = Minuend.Description;
                tcSubtrahend.Detail = Subtrahend.Description;
            }
            else
            {
                tcMinuend.IsEnabled = false;
                tcSubtrahend.IsEnabled = false;
                ecDifferenceMinNum.IsEnabled = false;
                ecDifferenceMaxNum.IsEnabled = false;
                scMinborrow.IsEnabled = false;
            }
            ScMinborrow_OnChanged(null, null);
        }

        /// <summary>
        /// Copy-and-replace pattern for the subtraction's first operand; the returned item becomes
        /// Minuend and its description is shown.
        /// </summary>
        async void TcMinuend_Tapped(object sender, EventArgs e)
        {
            var now = Minuend as NumberArithItem;
            NumberArithItem tmp = new NumberArithItem()
            {
                Min = now.Min,
                Max = now.Max,
                TailZero = now.TailZero,
            };
            await Navigation.PushAsync(new NumberRangePage(tmp, "被减数", (x) =>
            {
                this.Minuend = x;
                tcMinuend.Detail = Minuend.Description;
            }));
        }

        /// <summary>
        /// Copy-and-replace pattern for the subtraction's second operand.
        /// </summary>
        async void TcSubtrahend_Tapped(object sender, EventArgs e)
        {
            var now = Subtrahend as NumberArithItem;
            NumberArithItem tmp = new NumberArithItem()
            {
                Min = now.Min,
                Max = now.Max,
                TailZero = now.TailZero,
            };
            await Navigation.PushAsync(new NumberRangePage(tmp, "减数", (x) =>
            {
                this.Subtrahend = x;
                tcSubtrahend.Detail = Subtrahend.Description;
            }));
        }

        /// <summary>
        /// Mirrors ScCarryadd_OnChanged for the borrow entry: "1" when on, empty when off, with the
        /// same Android label colours.
        /// </summary>
        void ScMinborrow_OnChanged(object sender, ToggledEventArgs e)
        {
            if (scMinborrow.On)
            {
                ecMinborrow.IsEnabled = true;
                ecMinborrow.Text = "1";
                if (Device.RuntimePlatform == "Android")
                {
                    ecMinborrow.LabelColor = Color.Black;
                }
            }
            else
            {
                ecMinborrow.IsEnabled = false;
                ecMinborrow.Text = "";
                if (Device.RuntimePlatform == "Android")
                {
                    ecMinborrow.LabelColor = Color.Gray;
                }
            }
        }

        /// <summary>
        /// Multiplication uses wider defaults: operands Min 1, Max 10 where null, and product
        /// entries reset to 0 and 81 on every switch-on.
        /// </summary>
        void Scsmul_OnChanged(object sender, ToggledEventArgs e)
        {
            if (scsmul.On)
            {
                tcMultiplicand.IsEnabled = true;
                tcMultiplier.IsEnabled = true;
                ecProductMin.IsEnabled = true;
                ecProductMax.IsEnabled = true;
                scCarrymul.IsEnabled = true;
                Multiplicand = Multiplicand ?? new NumberArithItem() { Min = 1, Max = 10 };
                Multiplier = Multiplier ?? new NumberArithItem() { Min = 1, Max = 10 };
                ecProductMin.Text = "0";
                ecProductMax.Text = "81";
                tcMultiplicand.Detail = Multiplicand.Description;
                tcMultiplier.Detail = Multiplier.Description;
            }
            else
            {
                tcMultiplicand.IsEnabled = false;
                tcMultiplier.IsEnabled = false;
                ecProductMin.IsEnabled = false;
                ecProductMax.IsEnabled = false;
                scCarrymul.IsEnabled = false;
            }
            ScCarrymul_OnChanged(null, null);
        }

        /// <summary>
        /// Copy-and-replace pattern for the first multiplication operand.
        /// </summary>
        async void TcMultiplicand_Tapped(object sender, EventArgs e)
        {
            var now = Multiplicand as NumberArithItem;
            NumberArithItem tmp = new NumberArithItem()
            {
                Min = now.Min,
                Max = now.Max,
                TailZero = now.TailZero,
            };
            await Navigation.PushAsync(new NumberRangePage(tmp, "被乘数", (x) =>
            {
                this.Multiplicand = x;
                tcMultiplicand.Detail = Multiplicand.Description;
            }));
        }

        /// <summary>
        /// Copy-and-replace pattern for the second multiplication operand.
        /// </summary>
        async void TcMultiplier_Tapped(object sender, EventArgs e)
        {
            var now = Multiplier as NumberArithItem;
            NumberArithItem tmp = new NumberArithItem()
            {
                Min = now.Min,
                Max = now.Max,
                TailZero = now.TailZero,
            };
            await Navigation.PushAsync(new NumberRangePage(tmp, "乘数", (x) =>
            {
                this.Multiplier = x;
                tcMultiplier.Detail = Multiplier.Description;
            }));
        }

        /// <summary>
        /// Mirrors ScCarryadd_OnChanged for the multiplication carry entry.
        /// </summary>
        void ScCarrymul_OnChanged(object sender, ToggledEventArgs e)
        {
            if (scCarrymul.On)
            {
                eccarrymul.IsEnabled = true;
                eccarrymul.Text = "1";
                if (Device.RuntimePlatform == "Android")
                {
                    eccarrymul.LabelColor = Color.Black;
                }
            }
            else
            {
                eccarrymul.IsEnabled = false;
                eccarrymul.Text = "";
                if (Device.RuntimePlatform == "Android")
                {
                    eccarrymul.LabelColor = Color.Gray;
                }
            }
        }

        /// <summary>
        /// Division has no sub-switch, so nothing is chained after the branch. The defaults are
        /// dividend Min 1, Max 90 and divisor Min 1, Max 10 where null, with quotient entries reset
        /// to 0 and 9.
        /// </summary>
        void Scdiv_OnChanged(object sender, ToggledEventArgs e)
        {
            if (scdiv.On)
            {
                tcDivident.IsEnabled = true;
                tcDividor.IsEnabled = true;
                ecQuotientMin.IsEnabled = true;
                ecQuotientMax.IsEnabled = true;
                Divident = Divident ?? new NumberArithItem() { Min = 1, Max = 90 };
                Dividor = Dividor ?? new NumberArithItem() { Min = 1, Max = 10 };
                ecQuotientMin.Text = "0";
                ecQuotientMax.Text = "9";
                tcDivident.Detail = Divident.Description;
                tcDividor.Detail = Dividor.Description;
            }
            else
            {
                tcDivident.IsEnabled = false;
                tcDividor.IsEnabled = false;
                ecQuotientMin.IsEnabled = false;
                ecQuotientMax.IsEnabled = false;
            }
        }

        /// <summary>
        /// Copy-and-replace pattern for the dividend.
        /// </summary>
        async void TcDivident_Tapped(object sender, EventArgs e)
        {
            var now = Divident as NumberArithItem;
            NumberArithItem tmp = new NumberArithItem()
            {
                Min = now.Min,
                Max = now.Max,
                TailZero = now.TailZero,
            };
            await Navigation.PushAsync(new NumberRangePage(tmp, "被除数", (x) =>
            {
                this.Divident = x;
                tcDivident.Detail = Divident.Description;
            }));
        }

        /// <summary>
        /// Copy-and-replace pattern for the divisor.
        /// </summary>
        async void TcDividor_Tapped(object sender, EventArgs e)
        {
            var now = Dividor as NumberArithItem;
            NumberArithItem tmp = new NumberArithItem()
            {
                Min = now.Min,
                Max = now.Max,
                TailZero = now.TailZero,
            };
            await Navigation.PushAsync(new NumberRangePage(tmp, "除数", (x) =>
            {
                this.Dividor = x;
                tcDividor.Detail = Dividor.Description;
            }));
        }

        /// <summary>
        /// Only warns when brackets are turned off and does not undo the change; turning them on
        /// shows nothing. The alert explains that dropping brackets can push an intermediate result
        /// past the set range, as "7+(9-8)" becomes "7+9-8" and reaches 16 on the way. Save_Clicked
        /// reads the switch's final state.
        /// </summary>
        async void ScForceBracket_OnChanged(object sender, ToggledEventArgs e)
        {
            if(!scForceBracket.On)
            {
                await DisplayAlert("口算助手", "取消括号有可能导致中间结果超出预设范围，\n比如限定10以内的加减法，\"7+(9-8)=\"去掉括号后变成\"7+9-8=\"，导致中间结果出现16，超过设定的最大值10\n如确实需要限定数值范围并同时取消括号，可以保留括号并生成word文件，然后尝试人工去掉部分括号", "知道了");
            }
        }
    }
}
