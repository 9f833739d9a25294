// The stand-in phone: a device with the app installed. It launches the Android head's main launcher
// activity as Android does (or, with --ios, does the iOS host's part itself), runs the app on one UI
// thread, shows the top screen as text and takes a user's commands, one a line, from standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfNumericUpDown.XForms;
using Syncfusion.SfPdfViewer.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.ProgressBar;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Device
{
    public static class Phone
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static DateTime lastWork = DateTime.Now;
        static volatile bool settling = true;
        static object shownTop;

        // one thing on the screen: its line, and what a tap, a set or a hold does to it
        class Thing
        {
            public string Line;
            public string[] Keys = new string[0];
            public Action Tap;
            public Action<string> Set;
            public Cell Row;
        }

        class UiContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
        }

        public static int Main(string[] args)
        {
            var ui = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new UiContext());
                foreach (var work in queue.GetConsumingEnumerable())
                {
                    try
                    {
                        work();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("crash: " + e);
                        Environment.Exit(1);
                    }
                    lastWork = DateTime.Now;
                    if (!settling && Application.Current != null && Top() != shownTop) Print();
                }
            }) { IsBackground = true };
            ui.Start();
            Run(() => Launch(args.Contains("--ios")));
            Settle();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                Console.WriteLine("> " + line);
                var words = line.Split(' ', 2);
                if (words[0] == "quit") break;
                settling = words[0] != "wait";
                if (words[0] == "wait") Wait(words[1]);
                else Run(() => Command(words[0], words.Length > 1 ? words[1] : ""));
                Settle();
            }
            return 0;
        }

        static void Launch(bool ios)
        {
            if (ios)
            {
                // A real iOS host would also hand the App to Xamarin.Forms to show in a window,
                // but here only Forms.Init and the App constructor run.
                Forms.Init();
                new MAApp.App();
                return;
            }
            var activity = Assembly.Load("MAApp.Android").GetTypes()
                .Single(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true);
            activity.GetMethod("OnCreate", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(Activator.CreateInstance(activity), new object[] { null });
        }

        static void Run(Action action)
        {
            using (var done = new ManualResetEventSlim())
            {
                queue.Add(() =>
                {
                    try
                    {
                        action();
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
        }

        // let the app finish what the last command started (at most 5 s), then show the screen
        static void Settle()
        {
            settling = true;
            var start = DateTime.Now;
            while ((DateTime.Now - lastWork).TotalMilliseconds < 250 && (DateTime.Now - start).TotalSeconds < 5) Thread.Sleep(50);
            Run(Print);
            settling = false;
        }

        static void Wait(string text)
        {
            var until = DateTime.Now.AddSeconds(60);
            var seen = false;
            while (!seen && DateTime.Now < until)
            {
                Run(() => seen = Screen().Any(t => t.Line.Contains(text)));
                if (!seen) Thread.Sleep(100);
            }
            if (!seen) Console.WriteLine($"never showed: {text}");
        }

        static void Command(string verb, string arg)
        {
            var app = Application.Current;
            var main = (MasterDetailPage)app.MainPage;
            var alert = app.Alerts.LastOrDefault();
            var screen = Screen();
            Thing Find(string key, Func<Thing, bool> can) =>
                screen.FirstOrDefault(t => t.Keys.Contains(key) && can(t)) ?? throw new ArgumentException($"no {key} on the screen");
            try
            {
                switch (verb)
                {
                    case "tap" when alert != null:
                        if (alert.Cancel != arg) throw new ArgumentException($"no {arg} on the alert");
                        alert.Tap();
                        break;
                    case "tap":
                        Find(arg, t => t.Tap != null).Tap();
                        break;
                    case "set":
                        var set = arg.Split(' ', 2);
                        Find(set[0], t => t.Set != null).Set(set.Length > 1 ? set[1] : "");
                        break;
                    // On a device, a long press opens the row's context menu and the user picks
                    // from it, but here the named action is activated at once.
                    case "hold":
                        var hold = arg.Split(' ', 2);
                        var row = Find(hold[0], t => t.Row != null).Row;
                        (row.ContextActions.FirstOrDefault(m => m.Text == hold[1]) ?? throw new ArgumentException($"no {hold[1]} on the row")).Activate();
                        break;
                    case "refresh":
                        var list = Descendants(TopPage()).OfType<ListView>().First();
                        list.IsRefreshing = true;
                        list.RefreshCommand?.Execute(null);
                        break;
                    case "menu":
                        main.IsPresented = true;
                        break;
                    case "back":
                        var page = TopPage();
                        // When nothing can be popped, back does nothing here, while on Android a
                        // back press at the root closes the activity.
                        if (PopupNavigation.Instance.PopupStack.Count > 0) PopupNavigation.Instance.PopAsync();
                        else if (page.Navigation.NavigationStack.Count > 1) page.Navigation.PopAsync();
                        else if (page.Navigation.ModalStack.Count > 0) page.Navigation.PopModalAsync();
                        break;
                    case "look":
                        break;
                    default:
                        throw new ArgumentException("unknown command " + verb);
                }
            }
            catch (ArgumentException e)
            {
                Console.WriteLine(e.Message);
            }
        }

        // what a user sees on top: an alert, else the top popup, else the top modal page,
        // else the side menu when it is open, else the current page of the main page's detail
        static object Top() => (object)Application.Current.Alerts.LastOrDefault() ?? TopPage();

        static Page TopPage()
        {
            var main = (MasterDetailPage)Application.Current.MainPage;
            Page page = PopupNavigation.Instance.PopupStack.LastOrDefault()
                ?? main.Navigation.ModalStack.LastOrDefault() ?? (main.IsPresented ? main.Master : main.Detail);
            return page is NavigationPage nav ? nav.CurrentPage : page;
        }

        static void Print()
        {
            shownTop = Top();
            Console.WriteLine("----");
            foreach (var thing in Screen()) Console.WriteLine(thing.Line);
            Console.WriteLine("----");
        }

        static List<Thing> Screen()
        {
            var things = new List<Thing>();
            if (Top() is IAlert alert)
            {
                things.Add(new Thing { Line = $"alert: {alert.Title}" });
                things.Add(new Thing { Line = alert.Message });
                things.Add(new Thing { Line = $"[{alert.Cancel}]" });
                return things;
            }
            var page = TopPage();
            if (page.Title != null) things.Add(new Thing { Line = $"== {page.Title} ==" });
            foreach (var item in page.ToolbarItems)
                things.Add(new Thing { Line = $"[{item.Text}]" + Named(item), Keys = Keys(item, item.Text), Tap = item.Activate });
            Show(page, things);
            return things;
        }

        static void Show(Element e, List<Thing> things)
        {
            var off = e is VisualElement v && !v.IsEnabled || e is Cell c && !c.IsEnabled ? " (disabled)" : "";
            switch (e)
            {
                case Label label when !string.IsNullOrEmpty(label.Text):
                    things.Add(new Thing { Line = label.Text + Named(e) });
                    break;
                case Button button:
                    things.Add(new Thing { Line = $"[{button.Text}]" + Named(e), Keys = Keys(e, button.Text), Tap = button.SendClicked });
                    break;
                case Switch sw:
                    things.Add(new Thing { Line = $"switch: {OnOff(sw.IsToggled)}" + Named(e), Keys = Keys(e), Set = s => sw.IsToggled = s == "on" });
                    break;
                case SfRadioButton radio:
                    things.Add(new Thing { Line = $"({(radio.IsChecked == true ? "x" : " ")}) {radio.Text}" + Named(e), Keys = Keys(e, radio.Text), Set = s => radio.IsChecked = s == "on" });
                    break;
                case SfNumericUpDown number:
                    things.Add(new Thing { Line = $"number: {number.Value}" + Named(e) + off, Keys = Keys(e), Set = s => number.Value = double.Parse(s) });
                    break;
                case SfCircularProgressBar progress:
                    things.Add(new Thing { Line = $"progress: {progress.Progress:0}%" });
                    break;
                case SfPdfViewer viewer:
                    things.Add(new Thing { Line = $"document: {viewer.DocumentName}, {viewer.PageCount} pages" });
                    break;
                case ListView list:
                    foreach (var (item, cell) in list.TemplatedItems)
                    {
                        var texts = Descendants(cell).OfType<Label>().Select(l => l.Text).ToList();
                        // A tap here only sets SelectedItem, while a real tap on a Xamarin.Forms
                        // ListView also raises ItemTapped, which never happens here.
                        things.Add(new Thing { Line = "- " + string.Join(" | ", texts), Keys = texts.Take(1).ToArray(), Tap = () => list.SelectedItem = item, Row = cell });
                    }
                    break;
                case TableView table:
                    foreach (var section in table.Root)
                    {
                        if (!string.IsNullOrEmpty(section.Title)) things.Add(new Thing { Line = $"-- {section.Title} --" });
                        foreach (var cell in section) Show(cell, things);
                    }
                    break;
                case TextCell text:
                    things.Add(new Thing { Line = $"{text.Text}: {text.Detail}" + Named(e) + off, Keys = Keys(e, text.Text), Tap = () => { if (text.IsEnabled) text.SendTapped(); } });
                    break;
                case EntryCell entry:
                    things.Add(new Thing { Line = $"{entry.Label} [{entry.Text}]" + Named(e) + off, Keys = Keys(e, entry.Label), Set = s => entry.Text = s });
                    break;
                case SwitchCell sw:
                    things.Add(new Thing { Line = $"{sw.Text}: {OnOff(sw.On)}" + Named(e) + off, Keys = Keys(e, sw.Text), Set = s => sw.On = s == "on" });
                    break;
                case ContentPage page:
                    Show(page.Content, things);
                    break;
                default:
                    foreach (var child in Children(e)) Show(child, things);
                    break;
            }
        }

        static IEnumerable<Element> Children(Element e) => e switch
        {
            ScrollView scroll => new[] { scroll.Content },
            Layout<View> layout => layout.Children,
            ViewCell cell => new[] { cell.View },
            ContentPage page => new[] { page.Content },
            _ => new Element[0]
        };

        static IEnumerable<Element> Descendants(Element e) => Children(e).SelectMany(c => Descendants(c).Prepend(c));

        static string OnOff(bool on) => on ? "on" : "off";

        static string Named(object e) => XamlLoader.NameOf(e) is string name ? $" ({name})" : "";

        static string[] Keys(object e, params string[] texts) => texts.Append(XamlLoader.NameOf(e)).Where(k => k != null).ToArray();
    }
}
