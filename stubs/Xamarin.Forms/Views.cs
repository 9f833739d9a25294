// Stand-in for Xamarin.Forms (Xamarin.Forms.Core): the views, layouts, lists, tables and cells the app uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    class ElementCollection<T> : Collection<T> where T : Element
    {
        readonly Element owner;

        public ElementCollection(Element owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            item.Parent = owner;
        }
    }

    public class Label : View
    {
        public string Text { get; set; }
    }

    /// <summary>
    /// Image here has no Source or Aspect property, unlike Xamarin.Forms.
    /// </summary>
    public class Image : View
    {
    }

    public class Button : View
    {
        public string Text { get; set; }

        public ICommand Command { get; set; }

        public event EventHandler Clicked;

        /// <summary>
        /// Raises Clicked and runs Command with a null argument without consulting CanExecute,
        /// unlike Xamarin.Forms, which passes CommandParameter and keeps the button disabled while
        /// CanExecute is false.
        /// </summary>
        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            Command?.Execute(null);
        }
    }

    public class Switch : View
    {
        bool toggled;

        public bool IsToggled
        {
            get => toggled;
            set
            {
                if (toggled == value) return;
                toggled = value;
                Toggled?.Invoke(this, new ToggledEventArgs(value));
            }
        }

        public event EventHandler<ToggledEventArgs> Toggled;
    }

    [ContentProperty("Children")]
    public class Layout<T> : View where T : View
    {
        public Layout()
        {
            Children = new ElementCollection<T>(this);
        }

        public IList<T> Children { get; }

        internal override IEnumerable<Element> LogicalChildren => Children;
    }

    public class StackLayout : Layout<View>
    {
    }

    public class Grid : Layout<View>
    {
    }

    public class FlexLayout : Layout<View>
    {
    }

    [ContentProperty("Content")]
    public class ScrollView : View
    {
        View content;

        public View Content
        {
            get => content;
            set { content = value; value.Parent = this; }
        }

        internal override IEnumerable<Element> LogicalChildren => new[] { content };
    }

    public class DataTemplate
    {
        readonly Func<object> load;

        public DataTemplate(Func<object> loadTemplate)
        {
            load = loadTemplate;
        }

        public object CreateContent() => load();
    }

    public class ListView : View
    {
        object selected;

        public IEnumerable ItemsSource { get; set; }

        public DataTemplate ItemTemplate { get; set; }

        public ICommand RefreshCommand { get; set; }

        public bool IsRefreshing { get; set; }

        public object SelectedItem
        {
            get => selected;
            set
            {
                if (Equals(selected, value)) return;
                selected = value;
                ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(value));
            }
        }

        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;

        // one row a item, made from the template with the item as its binding context
        public IEnumerable<(object Item, Cell Cell)> TemplatedItems =>
            (ItemsSource ?? new object[0]).Cast<object>().ToList().Select(item =>
            {
                // With no ItemTemplate this throws, unlike Xamarin.Forms, which shows each item as
                // a TextCell of its ToString; rows come back as item and cell pairs rather than a
                // TemplatedItemsList, and each enumeration runs the template again.
                var cell = (Cell)ItemTemplate.CreateContent();
                cell.BindingContext = item;
                cell.Parent = this;
                return (item, cell);
            });
    }

    [ContentProperty("Root")]
    public class TableView : View
    {
        TableRoot root;

        public TableRoot Root
        {
            get => root;
            set
            {
                root = value;
                foreach (var cell in value.SelectMany(s => s)) cell.Parent = this;
            }
        }

        internal override IEnumerable<Element> LogicalChildren => root.SelectMany(s => s);
    }

    public class TableRoot : List<TableSection>
    {
    }

    public class TableSection : List<Cell>
    {
        public string Title { get; set; }
    }

    public class Cell : Element
    {
        public Cell()
        {
            ContextActions = new ElementCollection<MenuItem>(this);
        }

        public bool IsEnabled { get; set; } = true;

        public IList<MenuItem> ContextActions { get; }

        internal override IEnumerable<Element> LogicalChildren => ContextActions;
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        View view;

        public View View
        {
            get => view;
            set { view = value; value.Parent = this; }
        }

        internal override IEnumerable<Element> LogicalChildren => base.LogicalChildren.Append(view);
    }

    public class TextCell : Cell
    {
        public string Text { get; set; }

        public string Detail { get; set; }

        public event EventHandler Tapped;

        public void SendTapped() => Tapped?.Invoke(this, EventArgs.Empty);
    }

    public class EntryCell : Cell
    {
        public string Label { get; set; }

        public string Text { get; set; }

        public Color LabelColor { get; set; }

        public TextAlignment HorizontalTextAlignment { get; set; }
    }

    public class SwitchCell : Cell
    {
        bool on;

        public string Text { get; set; }

        public bool On
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                OnChanged?.Invoke(this, new ToggledEventArgs(value));
            }
        }

        public event EventHandler<ToggledEventArgs> OnChanged;
    }

    public class MenuItem : Element
    {
        public string Text { get; set; }

        public object CommandParameter { get; set; }

        public event EventHandler Clicked;

        public void Activate() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class ToolbarItem : MenuItem
    {
    }
}
