// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): Forms.Init, the
// activity that loads the Application, and the TableView renderers. The stand-in phone draws no
// native views, so the renderers are never asked for views here.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.OS;

namespace Xamarin.Forms
{
    public static class Forms
    {
        // Android: Init(activity, bundle); the iOS host calls Init()
        public static void Init(Context activity, Bundle bundle) => Init(Device.Android);

        public static void Init() => Init(Device.iOS);

        static void Init(string platform)
        {
            Device.RuntimePlatform = platform;
            Device.MainThread = SynchronizationContext.Current;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        // the Application made itself Application.Current; the phone shows it
        protected void LoadApplication(Application application)
        {
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color) =>
            new global::Android.Graphics.Color((int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255));
    }

    public class TableViewRenderer
    {
        public TableViewRenderer(Context context)
        {
            Context = context;
        }

        protected Context Context { get; }

        protected virtual TableViewModelRenderer GetModelRenderer(global::Android.Widget.ListView listView, TableView view) =>
            new TableViewModelRenderer(Context, listView, view);
    }

    public class TableViewModelRenderer
    {
        readonly List<Cell> cells = new List<Cell>();

        // each section is its header cell (a TextCell of the TableView's) and its cells
        public TableViewModelRenderer(Context context, global::Android.Widget.ListView listView, TableView view)
        {
            foreach (var section in view.Root)
            {
                cells.Add(new TextCell { Text = section.Title, Parent = view });
                cells.AddRange(section);
            }
        }

        public virtual global::Android.Views.View GetView(int position, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent) =>
            convertView ?? new global::Android.Widget.LinearLayout();

        protected Cell GetCellForPosition(int position) => cells[position];
    }
}
