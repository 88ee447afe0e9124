// Stand-in for WPF's PresentationFramework, for the tests only (see PresentationCore.cs): the window and
// control classes the tested view models hold in fields, with the members those tests reach. Nothing is
// drawn and no XAML is loaded: a control keeps its DataContext and never becomes loaded, and a dialog,
// which no one can answer here, closes as cancelled.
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

        public bool? ShowDialog()
        {
            return false;
        }
    }

    public class Application
    {
        public static void LoadComponent(object component, Uri resourceLocator)
        {
        }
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

    public class Panel : FrameworkElement
    {
    }

    public class StackPanel : Panel
    {
    }
}

namespace System.Windows.Controls.Primitives
{
    public class Selector : ItemsControl
    {
    }
}
