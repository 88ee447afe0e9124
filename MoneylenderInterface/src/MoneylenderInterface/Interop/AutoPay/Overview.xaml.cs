/*
 * Page whose constructor loads its XAML and then passes three named controls to
 * Common.BindToDependencyProperty.
 */
using AutoPayIntercom;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace MoneylenderInterface.Interop.AutoPay
{
    public partial class Overview : Page
    {
        public Overview()
        {
            // This must run first, because the named controls used below exist only after the XAML
            // is loaded.
            InitializeComponent();

            Common.BindToDependencyProperty(
                AutoPayAmount,
                TextBox.TextProperty,
                false
            );
            // CreatedDate and Additional get Run.TextProperty, not the TextBox.TextProperty used
            // for AutoPayAmount.
            Common.BindToDependencyProperty
            (
                CreatedDate,
                Run.TextProperty,
                false
            );

            Common.BindToDependencyProperty
            (
                Additional,
                Run.TextProperty,
                false
            );
        }
    }
}
