using System.Windows;

namespace MoneylenderInterface.Tools
{
    /// <summary>
    /// Takes the account numbers of the loans to select (SelectFromListVM).
    /// </summary>
    public partial class SelectFromList : Window
    {
        public SelectFromList()
        {
            InitializeComponent();
        }

        private void Select_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
