// Stand-in for Xamarin.Forms (Xamarin.Forms.Core): bindable objects and bindings, the application
// with its modal stack and alerts, Device, MessagingCenter, DependencyService, Command, Color.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class BindableObject
    {
        object bindingContext, seenContext;
        internal readonly List<(PropertyInfo Property, string Path)> Bindings = new List<(PropertyInfo, string)>();
        internal Element ParentElement;

        public object BindingContext
        {
            get => bindingContext ?? ParentElement?.BindingContext;
            set { bindingContext = value; ApplyBindings(); }
        }

        internal void ApplyBindings()
        {
            var context = BindingContext;
            if (Bindings.Count > 0 && context != seenContext)
            {
                if (seenContext is INotifyPropertyChanged old) old.PropertyChanged -= ContextChanged;
                if (context is INotifyPropertyChanged now) now.PropertyChanged += ContextChanged;
                seenContext = context;
            }
            foreach (var b in Bindings) b.Property.SetValue(this, Resolve(context, b.Path));
            if (this is Element e)
                foreach (var child in e.LogicalChildren) child.ApplyBindings();
        }

        void ContextChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (var b in Bindings.Where(b => b.Path.Split('.')[0] == e.PropertyName))
                b.Property.SetValue(this, Resolve(sender, b.Path));
        }

        static object Resolve(object context, string path)
        {
            if (path == ".") return context;
            foreach (var part in path.Split('.'))
                context = context?.GetType().GetProperty(part)?.GetValue(context);
            return context;
        }
    }

    public class Element : BindableObject
    {
        public Element Parent
        {
            get => ParentElement;
            set { ParentElement = value; ApplyBindings(); }
        }

        internal virtual IEnumerable<Element> LogicalChildren => Enumerable.Empty<Element>();
    }

    public class VisualElement : Element
    {
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Returns IsEnabled without moving focus, while in Xamarin.Forms Focus asks the platform
        /// to focus the element and reports whether it did.
        /// </summary>
        public bool Focus() => IsEnabled;
    }

    public class View : VisualElement
    {
    }

    public interface IAlert
    {
        string Title { get; }
        string Message { get; }
        string Cancel { get; }
        void Tap();
    }

    public class Application : Element
    {
        Page mainPage, top;
        internal readonly List<Page> ModalStack = new List<Page>();
        readonly List<IAlert> alerts = new List<IAlert>();

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; set; }

        public Page MainPage
        {
            get => mainPage;
            set { mainPage = value; value.Parent = this; UpdateTop(); }
        }

        public IReadOnlyList<IAlert> Alerts => alerts.ToList();

        internal Task ShowAlert(string title, string message, string cancel)
        {
            var alert = new Alert { Title = title, Message = message, Cancel = cancel, App = this };
            alerts.Add(alert);
            return alert.Done.Task;
        }

        // OnAppearing and OnDisappearing as a page comes to and leaves the top
        internal void UpdateTop()
        {
            Page page = ModalStack.LastOrDefault() ?? MainPage;
            while (true)
            {
                if (page is NavigationPage nav) page = nav.CurrentPage;
                else if (page is MasterDetailPage md && md.Detail != null) page = md.Detail;
                else break;
            }
            if (page == top) return;
            var old = top;
            top = page;
            old?.SendDisappearing();
            page?.SendAppearing();
        }

        class Alert : IAlert
        {
            public string Title { get; set; }
            public string Message { get; set; }
            public string Cancel { get; set; }
            public Application App;
            public readonly TaskCompletionSource<bool> Done = new TaskCompletionSource<bool>();

            public void Tap()
            {
                App.alerts.Remove(this);
                Done.SetResult(false);
            }
        }
    }

    public static class Device
    {
        public const string Android = "Android";
        public const string iOS = "iOS";

        public static string RuntimePlatform { get; internal set; }

        internal static SynchronizationContext MainThread;

        public static void BeginInvokeOnMainThread(Action action)
        {
            MainThread.Post(_ => action(), null);
        }

        public static void OpenUri(Uri uri)
        {
            // Prints the address to the console instead of handing it to the platform to open.
            Console.WriteLine("open: " + uri);
        }
    }

    public static class MessagingCenter
    {
        static readonly List<(WeakReference Subscriber, string Message, Type Sender, Type Args, Delegate Callback)> subscriptions =
            new List<(WeakReference, string, Type, Type, Delegate)>();

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback) where TSender : class
        {
            lock (subscriptions) subscriptions.Add((new WeakReference(subscriber), message, typeof(TSender), typeof(TArgs), callback));
        }

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
            List<Delegate> callbacks;
            lock (subscriptions)
                callbacks = subscriptions.Where(s => s.Subscriber.IsAlive && s.Message == message && s.Sender == typeof(TSender) && s.Args == typeof(TArgs))
                    .Select(s => s.Callback).ToList();
            foreach (Action<TSender, TArgs> callback in callbacks) callback(sender, args);
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType)
        {
            Implementor = implementorType;
        }

        internal Type Implementor { get; }
    }

    public static class DependencyService
    {
        static readonly List<Type> registered = new List<Type>();
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public static void Register<T>() where T : class
        {
            lock (registered) registered.Add(typeof(T));
        }

        // one global instance of the registered or [assembly: Dependency] type that implements T
        public static T Get<T>() where T : class
        {
            lock (registered)
            {
                var type = registered.Concat(AppDomain.CurrentDomain.GetAssemblies()
                        .SelectMany(a => a.GetCustomAttributes<DependencyAttribute>()).Select(d => d.Implementor))
                    .FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
                if (type == null) return null;
                if (!instances.TryGetValue(type, out var instance))
                    instances[type] = instance = Activator.CreateInstance(type, true);
                return (T)instance;
            }
        }
    }

    public class Command : ICommand
    {
        readonly Action action;

        public Command(Action execute)
        {
            action = execute;
        }

        /// <summary>
        /// Handlers are discarded, so subscribers are never told of a change, while Xamarin.Forms
        /// keeps them and raises the event on ChangeCanExecute.
        /// </summary>
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => action();
    }

    public struct Color
    {
        public Color(double r, double g, double b)
        {
            R = r;
            G = g;
            B = b;
        }

        public double R { get; }
        public double G { get; }
        public double B { get; }

        public static Color Black => new Color(0, 0, 0);
        public static Color Gray => FromRgb(128, 128, 128);

        public static Color FromRgb(int r, int g, int b) => new Color(r / 255.0, g / 255.0, b / 255.0);
    }

    public enum TextAlignment
    {
        Center,
        End
    }

    public class ToggledEventArgs : EventArgs
    {
        public ToggledEventArgs(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem)
        {
            SelectedItem = selectedItem;
        }

        public object SelectedItem { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class ExportRendererAttribute : Attribute
    {
        /// <summary>
        /// Both arguments are dropped, so this attribute registers no renderer.
        /// </summary>
        public ExportRendererAttribute(Type handler, Type target)
        {
        }
    }
}
