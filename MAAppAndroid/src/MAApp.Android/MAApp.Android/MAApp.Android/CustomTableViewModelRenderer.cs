/*
 * Restyles the Android rows a Xamarin.Forms TableView draws for section headers: after the base
 * renderer builds a row, rows whose cell is exactly a TextCell outside every section get padded
 * black title text and a grey background.
 */
using Android.Content;
using Android.Widget;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace MAApp.Droid
{
    public class CustomTableViewModelRenderer : TableViewModelRenderer
    {
        public CustomTableViewModelRenderer(Context context, Android.Widget.ListView listView, TableView view) : base(context, listView, view)
        {
        }

        /// <summary>
        /// True only when the parent is a TableView and no section holds the cell; with no
        /// TableView parent the result is null, which becomes false.
        /// </summary>
        bool IsHeader(Cell cell)
        {
            var container = cell.Parent as TableView;

            return (container?.Root.All(section => !section.Contains(cell))).GetValueOrDefault();
        }

        public override Android.Views.View GetView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            var view = base.GetView(position, convertView, parent);
            var cell = GetCellForPosition(position);
            // An exact type check, so TextCell subclasses keep the default look.
            if (cell.GetType() != typeof(Xamarin.Forms.TextCell))
            {
                return view;
            }
            if (IsHeader(cell))
            {
         
                var layout = (LinearLayout)view;
                // Assumes the row's first child holds, at index 1, a LinearLayout whose first
                // child is the title TextView; any other layout makes a cast throw.
                var innerView = (TextView)((LinearLayout)((LinearLayout)layout.GetChildAt(0))
                    .GetChildAt(1)).GetChildAt(0);

                // Adds 30 to the top padding and sets the bottom padding to 0.
                innerView.SetPadding(innerView.PaddingLeft, innerView.PaddingTop + 30, innerView.PaddingRight, 0);
                innerView.SetTextColor(Xamarin.Forms.Color.Black.ToAndroid());

                for (int i = 0; i < layout.ChildCount; i++)
                {
                    var v = layout.GetChildAt(i);
                    v.SetBackgroundColor(Xamarin.Forms.Color.FromRgb(212, 212, 212).ToAndroid());
                }
            }
            return view;

        }
    }
}
