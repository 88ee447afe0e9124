using System.Windows;


namespace MoneylenderInterface.Portfolio
{
    /// <summary>
    ///     Interaction logic for MetroSelectLenderDialog.xaml
    /// </summary>
    public partial class ChooseLenderMetro2Dialog : Window
    {
        // Methods
        public ChooseLenderMetro2Dialog()
        {
            // The window defines no content or behaviour beyond its XAML.
            this.InitializeComponent();
        }
    }
}
