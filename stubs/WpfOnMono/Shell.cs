// Stand-in for WPF's PresentationFramework when the tests run on Mono, which has no WPF. It only
// lets the classes that name WPF types in their fields or method signatures load there, so that their
// logic runs: template items return a Grid and a template document keeps a FixedDocument and a FixedPage
// for XPS output (their PDF and e-mail paths run; these constructors refuse), and the program's view
// models hold its window, dialogs and controls (with PresentationCore/ beside it: a control keeps its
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

        public event RoutedEventHandler Loaded;

        public event DependencyPropertyChangedEventHandler DataContextChanged;
    }

    public class PropertyPath
    {
    }

    public class Window : Controls.ContentControl
    {
        public Window Owner { get; set; }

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
    }

    public class ContentControl : Control
    {
    }

    public class UserControl : ContentControl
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

    /// <summary>
    /// No element here has a binding: XAML is never read.
    /// </summary>
    public static class BindingOperations
    {
        public static Binding GetBinding(DependencyObject target, DependencyProperty dp) => null;

        public static BindingExpressionBase SetBinding(DependencyObject target, DependencyProperty dp, BindingBase binding) => null;
    }
}
