/*
 * Edits a subtraction exercise item. The constructor copies the item's values into the form. The
 * two tap handlers pick new operand ranges on a NumberRangePage and hold them in fields.
 * Save_Clicked parses the form back into the item and calls the finish callback with true.
 * Cancel_Clicked calls it with null and false.
 */
using Bellanex.MentalArithmetic;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MAApp.Views.Items
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class MinusPage : ContentPage
  {
    /// <summary>
    /// Stay null until the user picks a new range, so saving keeps the item's existing operands
    /// unless one was changed.
    /// </summary>
    ArithItem Minuend = null;
    ArithItem Subtrahend = null;
    Func<SubArithItem, bool, ContentPage, Task> _finiishcb;
    private SubArithItem Item { get; set; }
    public MinusPage(SubArithItem item, bool pushnav, Func<SubArithItem, bool, ContentPage, Task> finiishcb)
    {
      InitializeComponent();
      // A pushed page relies on back navigation, so the cancel toolbar button is removed.
      if (pushnav)
      {
        ToolbarItems.Remove(btncancel);
      }
      Item = item;
      _finiishcb = finiishcb;
      ecReqNum.Text = Item.ReqNumber.ToString();
      tcAddent.Detail = Item.Minuend.Description;
      tcAddor.Detail = Item.Subtrahend.Description;
      ecSumMin.Text = Item.DifferenceMinNum.ToString();
      // DifferenceMaxNum is stored one past the largest allowed difference; a stored 11 shows as
      // 10, and saving adds the 1 back.
      ecSumMax.Text = (Item.DifferenceMaxNum - 1).ToString();
      // A BorrowingNum of -1 means borrowing is switched off, so the switch and its entry start
      // disabled.
      if (Item.BorrowingNum == -1)
      {
        scCarry.On = false;
        eccarry.Text = "";
        eccarry.IsEnabled = false;
        if (Device.RuntimePlatform == Device.Android)
        {
          eccarry.LabelColor = Color.Gray;
        }
      }
      else
      {
        scCarry.On = true;
        eccarry.IsEnabled = true;
        eccarry.Text = Item.BorrowingNum.ToString();
        if (Device.RuntimePlatform == Device.Android)
        {
          eccarry.LabelColor = Color.Black;
        }
      }
      // Subscribing after the initial On value is set means that assignment does not run
      // SwCarry_Toggled.
      scCarry.OnChanged += SwCarry_Toggled;
      if (Device.RuntimePlatform == Device.Android)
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
        // Equal bounds pass; any non-numeric text throws and is reported by the catch below.
        if (int.Parse(ecSumMin.Text) > int.Parse(ecSumMax.Text))
        {
          await DisplayAlert("口算练习", "差取值范围不正确", "好的");
          return;
        }
        Item.ReqNumber = int.Parse(ecReqNum.Text);
        Item.Minuend = Minuend ?? Item.Minuend;
        Item.Subtrahend = Subtrahend ?? Item.Subtrahend;
        Item.DifferenceMinNum = int.Parse(ecSumMin.Text);
        Item.DifferenceMaxNum = int.Parse(ecSumMax.Text) + 1;
        if (scCarry.On)
        {
          Item.BorrowingNum = int.Parse(eccarry.Text);
          // Any value below -1 is clamped to -1, which also turns borrowing off.
          if (Item.BorrowingNum < -1)
          {
            Item.BorrowingNum = -1;
          }
        }
        else
        {
          Item.BorrowingNum = -1;
        }
        await _finiishcb?.Invoke(Item, true, this);
      }
      catch (Exception)
      {
        await DisplayAlert("口算练习", "参数不正确", "好的");
      }
    }

    async void Cancel_Clicked(object sender, EventArgs e)
    {
      await _finiishcb?.Invoke(null, false, this);
    }

    void SwCarry_Toggled(object sender, ToggledEventArgs e)
    {
      if (scCarry.On)
      {
        eccarry.IsEnabled = true;
        // Restores the value the item was opened with, or 1 when it had borrowing off, not any
        // text typed before toggling.
        if (Item.BorrowingNum != -1)
        {
          eccarry.Text = Item.BorrowingNum.ToString();
        }
        else
        {
          eccarry.Text = "1";
        }
        if (Device.RuntimePlatform == Device.Android)
        {
          eccarry.LabelColor = Color.Black;
        }
      }
      else
      {
        eccarry.IsEnabled = false;
        eccarry.Text = "";
        if (Device.RuntimePlatform == Device.Android)
        {
          eccarry.LabelColor = Color.Gray;
        }
      }
    }

    async void TcAddent_Tapped(object sender, EventArgs e)
    {
      // A fresh copy is passed so the range page cannot change the current operand until its
      // callback runs.
      NumberArithItem item = (Minuend ?? Item.Minuend) as NumberArithItem;
      NumberArithItem ai = new NumberArithItem
      {
        Min = item.Min,
        Max = item.Max,
        TailZero = item.TailZero
      };
      await Navigation.PushAsync(new NumberRangePage(ai, "被减数", x =>
      {
        // Only recorded here; it reaches Item when Save_Clicked runs.
        Minuend = x;
        tcAddent.Detail = Minuend.Description;
      }));
    }
    async void TcAddor_Tapped(object sender, EventArgs e)
    {
      NumberArithItem item = (Subtrahend ?? Item.Subtrahend) as NumberArithItem;
      NumberArithItem ai = new NumberArithItem
      {
        Min = item.Min,
        Max = item.Max,
        TailZero = item.TailZero
      };
      await Navigation.PushAsync(new NumberRangePage(ai, "减数", x =>
      {
        Subtrahend = x;
        tcAddor.Detail = Subtrahend.Description;
      }));
    }
  }
}
