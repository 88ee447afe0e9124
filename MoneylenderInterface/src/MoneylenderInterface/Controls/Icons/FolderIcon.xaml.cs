/*
 * A WPF user control drawn by its XAML markup that exposes one brush-valued dependency property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MoneylenderInterface.Controls.Icons
{
    /// <summary>
    /// Interaction logic for FolderIcon.xaml
    /// </summary>
    public partial class FolderIcon : UserControl
    {
        public Brush StrokeBrush
        {
            get { return (Brush)GetValue(StrokeBrushProperty); }
            // XAML and bindings set the value through SetValue directly, so any logic added to
            // this wrapper would be skipped.
            set { SetValue(StrokeBrushProperty, value); }
        }

        /// <summary>
        /// Reads Brushes.Transparent until a value is set.
        /// </summary>
        public static readonly DependencyProperty StrokeBrushProperty =
            DependencyProperty.Register("StrokeBrush", typeof(Brush), typeof(UserControl), new PropertyMetadata(Brushes.Transparent));

        public FolderIcon()
        {
            InitializeComponent();
        }
    }
}
