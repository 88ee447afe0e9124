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
