// Stand-in for WPF's PresentationCore, for the tests only: Mono has no WPF, and a view model that holds a
// window or control in a field cannot even be loaded without the classes of that field. These are the
// classes and members the tested view models reach, drawing nothing. The tests copy this assembly next to
// themselves; on Windows the real one from the GAC is used instead.
namespace System.Windows.Media
{
    public abstract class Visual : DependencyObject
    {
    }

    public abstract class Brush
    {
    }
}

namespace System.Windows
{
    public class UIElement : Media.Visual
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(UIElement));

        public event DependencyPropertyChangedEventHandler IsVisibleChanged;
    }

    public enum TextWrapping { WrapWithOverflow, NoWrap, Wrap }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
}
