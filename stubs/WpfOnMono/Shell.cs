// Stand-in for WPF's PresentationFramework when the tests run on Mono, which has no WPF. It only
// lets the classes that name WPF types in their fields or method signatures load there (template
// items return a Grid; a template document keeps a FixedDocument and a FixedPage for XPS output),
// so that their PDF and e-mail paths run. It draws nothing: each constructor refuses. The tests
// copy it beside themselves; on Windows the real WPF in the GAC is loaded instead.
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
