// Stand-in for HandyControl's XAML controls (WPF): Tag, TabControl, TextBox, PropertyGrid and
// Pagination, found through the HandyControl XAML namespace.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Data;
using HandyControl.Data;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Controls
{
    public class Tag : ContentControl
    {
        /// <summary>
        /// ShowCloseButton is a plain property in this stub and draws no close button. In
        /// HandyControl it is a dependency property that shows one, so a binding set on it in XAML
        /// works there but fails here.
        /// </summary>
        public bool ShowCloseButton { get; set; }
    }

    /// <summary>
    /// This stub adds nothing to the WPF TabControl. HandyControl's TabControl adds options such as
    /// closable and draggable tabs.
    /// </summary>
    public class TabControl : System.Windows.Controls.TabControl
    {
    }

    public class TextBox : System.Windows.Controls.TextBox
    {
    }

    /// <summary>
    /// One labelled editor per public read/write property of SelectedObject, bound two-way: a text
    /// box for text and numbers, a check box for bool and a drop-down for enums.
    /// </summary>
    public class PropertyGrid : ContentControl
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
            nameof(SelectedObject), typeof(object), typeof(PropertyGrid), new PropertyMetadata(null, (d, e) => ((PropertyGrid)d).OnApplyTemplate()));

        public object SelectedObject
        {
            get => GetValue(SelectedObjectProperty);
            set => SetValue(SelectedObjectProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            // Only readable and writable properties get a row here, each labelled with its own
            // name, and attributes such as Browsable, DisplayName and Category are ignored.
            // HandyControl's PropertyGrid honours those attributes and groups rows by category.
            var properties = SelectedObject?.GetType().GetProperties().Where(p => p.CanRead && p.CanWrite).ToArray() ?? Array.Empty<System.Reflection.PropertyInfo>();
            foreach (var property in properties)
            {
                var row = grid.RowDefinitions.Count;
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                var label = new TextBlock { Text = property.Name, Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };
                var binding = new Binding(property.Name) { Source = SelectedObject, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                FrameworkElement editor;
                if (property.PropertyType == typeof(bool))
                {
                    editor = new CheckBox();
                    editor.SetBinding(CheckBox.IsCheckedProperty, binding);
                }
                else if (property.PropertyType.IsEnum)
                {
                    editor = new ComboBox { ItemsSource = Enum.GetValues(property.PropertyType) };
                    editor.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, binding);
                }
                else
                {
                    editor = new System.Windows.Controls.TextBox();
                    editor.SetBinding(System.Windows.Controls.TextBox.TextProperty, binding);
                }
                editor.Margin = new Thickness(4);
                Grid.SetRow(label, row);
                Grid.SetRow(editor, row);
                Grid.SetColumn(editor, 1);
                grid.Children.Add(label);
                grid.Children.Add(editor);
            }
            Content = new ScrollViewer { Content = grid, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }
    }

    /// <summary>
    /// Previous and next buttons around the page number; a page change raises PageUpdated.
    /// </summary>
    public class Pagination : ContentControl
    {
        public static readonly DependencyProperty MaxPageCountProperty = DependencyProperty.Register(
            nameof(MaxPageCount), typeof(int), typeof(Pagination), new PropertyMetadata(1, (d, e) => ((Pagination)d).Refresh()));

        public static readonly DependencyProperty PageIndexProperty = DependencyProperty.Register(
            nameof(PageIndex), typeof(int), typeof(Pagination),
            new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((Pagination)d).Refresh()));

        private readonly TextBlock _text = new TextBlock { Margin = new Thickness(8, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center };

        public Pagination()
        {
            var previous = new Button { Content = "<", Padding = new Thickness(8, 2, 8, 2) };
            var next = new Button { Content = ">", Padding = new Thickness(8, 2, 8, 2) };
            previous.Click += (s, e) => Move(-1);
            next.Click += (s, e) => Move(1);
            var panel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
            panel.Children.Add(previous);
            panel.Children.Add(_text);
            panel.Children.Add(next);
            Content = panel;
            Refresh();
        }

        public event EventHandler<FunctionEventArgs<int>> PageUpdated;

        public int MaxPageCount
        {
            get => (int)GetValue(MaxPageCountProperty);
            set => SetValue(MaxPageCountProperty, value);
        }

        public int PageIndex
        {
            get => (int)GetValue(PageIndexProperty);
            set => SetValue(PageIndexProperty, value);
        }

        private void Move(int step)
        {
            var page = PageIndex + step;
            if (page < 1 || page > MaxPageCount) return;
            PageIndex = page;
            PageUpdated?.Invoke(this, new FunctionEventArgs<int>(page));
        }

        private void Refresh()
        {
            _text.Text = PageIndex + " / " + MaxPageCount;
        }
    }
}
