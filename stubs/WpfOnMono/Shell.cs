// Stand-in for WPF's PresentationFramework when the tests run on Mono, which has no WPF. It only
// lets the classes that name WPF types in their fields or method signatures load there, so that their
// logic runs: template items return a Grid and a template document keeps a FixedDocument and a FixedPage
// for XPS output (their PDF and e-mail paths run; these constructors refuse), and the program's view
// models hold its window, menus, dialogs and controls (with PresentationCore/ beside it: a control keeps its
// DataContext and is never loaded, no XAML is read, a window is never shown, and a dialog closes as
// cancelled unless a test answers it). It draws nothing. The tests copy it beside themselves; on Windows the real WPF in the GAC
// is loaded instead.
namespace System.Windows.Controls
{
    public class Grid
    {
        public Grid() { throw new PlatformNotSupportedException("WPF does not run on Mono."); }
    }
}

namespace System.Windows.Documents
{
    public class FixedDocument
    {
        public FixedDocument() { throw new PlatformNotSupportedException("WPF does not run on Mono."); }
    }

    public class FixedPage
    {
        public FixedPage() { throw new PlatformNotSupportedException("WPF does not run on Mono."); }
    }
}

namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
        public object DataContext { get; set; }

        public object ToolTip { get; set; }

        public Thickness Margin { get; set; }

        public double MaxWidth { get; set; }

        public Data.BindingExpression SetBinding(DependencyProperty dp, string path) => null;

        public event RoutedEventHandler Loaded;

        public event DependencyPropertyChangedEventHandler DataContextChanged;
    }

    public class PropertyPath
    {
    }

    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left; Top = top; Right = right; Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public enum HorizontalAlignment { Left, Center, Right, Stretch }

    public enum VerticalAlignment { Top, Center, Bottom, Stretch }

    public class Window : Controls.ContentControl
    {
        public Window Owner { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// How a test answers a dialog (it may fill in the dialog's DataContext first); unset, every
        /// dialog closes as cancelled.
        /// </summary>
        public static Func<Window, bool?> Answer;

        public bool? ShowDialog()
        {
            return Answer?.Invoke(this) ?? false;
        }

        public void Show()
        {
        }

        public void Close()
        {
        }
    }

    public class Application
    {
        public static void LoadComponent(object component, Uri resourceLocator)
        {
        }

        public static Application Current { get; set; }

        public Window MainWindow { get; set; }
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public HorizontalAlignment HorizontalContentAlignment { get; set; }

        public VerticalAlignment VerticalContentAlignment { get; set; }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }

        public double FontSize { get; set; }

        public TextWrapping TextWrapping { get; set; }
    }

    public class HeaderedItemsControl : ItemsControl
    {
        public object Header { get; set; }
    }

    public class MenuItem : HeaderedItemsControl
    {
        public Input.ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        public bool IsCheckable { get; set; }

        public bool IsChecked { get; set; }
    }

    public class Separator : Control
    {
    }

    public class UIElementCollection
    {
        private readonly Collections.Generic.List<UIElement> elements = new Collections.Generic.List<UIElement>();

        public virtual int Add(UIElement element)
        {
            elements.Add(element);
            return elements.Count - 1;
        }
    }

    public class ContentControl : Control
    {
    }

    public class UserControl : ContentControl
    {
    }

    public class Label : ContentControl
    {
    }

    public class ItemsControl : Control
    {
    }

    public class ListBox : Primitives.Selector
    {
    }

    public class PasswordBox : Control
    {
    }

    public class Panel : FrameworkElement
    {
        public UIElementCollection Children { get; } = new UIElementCollection();
    }

    public class StackPanel : Panel
    {
    }

    public class Page : FrameworkElement
    {
    }

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox));

        public string Text { get; set; }
    }

    public class TextChangedEventArgs : RoutedEventArgs
    {
    }

    public class ListView : ListBox
    {
    }

    public class ComboBox : Primitives.Selector
    {
    }

    public class DatePicker : Control
    {
    }

    public class RadioButton : Control
    {
    }
}

namespace System.Windows.Controls.Primitives
{
    public class Selector : ItemsControl
    {
    }
}

namespace System.Windows.Documents
{
    public class Run : DependencyObject
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(Run));
    }
}

namespace System.Windows.Data
{
    public enum BindingMode { TwoWay, OneWay, OneTime, OneWayToSource, Default }

    public enum UpdateSourceTrigger { Default, PropertyChanged, LostFocus, Explicit }

    public abstract class BindingBase
    {
        public string StringFormat { get; set; }
    }

    public class Binding : BindingBase
    {
        public PropertyPath Path { get; set; }
        public BindingMode Mode { get; set; }
        public UpdateSourceTrigger UpdateSourceTrigger { get; set; }
        public bool ValidatesOnExceptions { get; set; }
    }

    public abstract class BindingExpressionBase
    {
    }

    public class BindingExpression : BindingExpressionBase
    {
    }

    /// <summary>
    /// No element here has a binding: XAML is never read.
    /// </summary>
    public static class BindingOperations
    {
        public static Binding GetBinding(DependencyObject target, DependencyProperty dp) => null;

        public static BindingExpressionBase SetBinding(DependencyObject target, DependencyProperty dp, BindingBase binding) => null;
    }
}

namespace System.Windows.Shell
{
    /// <summary>
    /// The taskbar's list of recent files: there is no taskbar here.
    /// </summary>
    public sealed class JumpList
    {
        public static void AddToRecentCategory(string itemPath)
        {
        }
    }
}
