// Stand-in for Xamarin.Forms (Xamarin.Forms.Core): pages and navigation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> NavigationStack { get; }
        IReadOnlyList<Page> ModalStack { get; }
        Task PushAsync(Page page, bool animated = true);
        Task<Page> PopAsync(bool animated = true);
        Task PushModalAsync(Page page);
        Task<Page> PopModalAsync();
    }

    public class Page : VisualElement
    {
        public string Title { get; set; }

        public IList<ToolbarItem> ToolbarItems { get; } = new List<ToolbarItem>();

        public INavigation Navigation => new Navigator(this);

        public Task DisplayAlert(string title, string message, string cancel) => Application.Current.ShowAlert(title, message, cancel);

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        public void SendAppearing() => OnAppearing();

        public void SendDisappearing() => OnDisappearing();

        class Navigator : INavigation
        {
            readonly Page page;

            public Navigator(Page page)
            {
                this.page = page;
            }

            NavigationPage Owner
            {
                get
                {
                    for (Element e = page; e != null; e = e.Parent)
                        if (e is NavigationPage nav) return nav;
                    throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
                }
            }

            public IReadOnlyList<Page> NavigationStack => Owner.Stack.ToList();

            public IReadOnlyList<Page> ModalStack => Application.Current.ModalStack.ToList();

            /// <summary>
            /// The animated flag is ignored here and in PopAsync, and both return tasks that are
            /// already complete, whereas Xamarin.Forms completes them only once the navigation has
            /// been carried out.
            /// </summary>
            public Task PushAsync(Page newPage, bool animated = true)
            {
                Owner.Push(newPage);
                Application.Current.UpdateTop();
                return Task.CompletedTask;
            }

            public Task<Page> PopAsync(bool animated = true)
            {
                var stack = Owner.Stack;
                Page popped = null;
                if (stack.Count > 1)
                {
                    popped = stack[stack.Count - 1];
                    stack.RemoveAt(stack.Count - 1);
                }
                Application.Current.UpdateTop();
                return Task.FromResult(popped);
            }

            public Task PushModalAsync(Page modal)
            {
                modal.Parent = Application.Current;
                Application.Current.ModalStack.Add(modal);
                Application.Current.UpdateTop();
                return Task.CompletedTask;
            }

            public Task<Page> PopModalAsync()
            {
                var modals = Application.Current.ModalStack;
                var popped = modals.LastOrDefault();
                if (popped != null) modals.Remove(popped);
                Application.Current.UpdateTop();
                return Task.FromResult(popped);
            }
        }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        View content;

        public View Content
        {
            get => content;
            // Setting Content to null throws here, since the setter writes Parent on the value,
            // unlike Xamarin.Forms, which accepts null.
            set { content = value; value.Parent = this; }
        }

        internal override IEnumerable<Element> LogicalChildren => new Element[] { content }.Where(c => c != null);
    }

    public class NavigationPage : Page
    {
        internal readonly List<Page> Stack = new List<Page>();

        public NavigationPage(Page root)
        {
            Push(root);
        }

        public Page CurrentPage => Stack.Last();

        internal void Push(Page page)
        {
            Stack.Add(page);
            page.Parent = this;
        }

        internal override IEnumerable<Element> LogicalChildren => Stack;
    }

    public enum MasterBehavior
    {
        /// <summary>
        /// The stub has only this member, while Xamarin.Forms also defines Default, Split,
        /// SplitOnPortrait and Popover.
        /// </summary>
        SplitOnLandscape
    }

    public class MasterDetailPage : Page
    {
        Page master, detail;

        public MasterBehavior MasterBehavior { get; set; }

        public bool IsPresented { get; set; }

        public Page Master
        {
            get => master;
            set { master = value; value.Parent = this; }
        }

        public Page Detail
        {
            get => detail;
            set
            {
                detail = value;
                value.Parent = this;
                Application.Current?.UpdateTop();
            }
        }

        internal override IEnumerable<Element> LogicalChildren => new[] { master, detail }.Where(p => p != null);
    }
}
