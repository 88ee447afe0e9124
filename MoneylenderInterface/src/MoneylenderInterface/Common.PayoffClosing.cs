using System.Windows;
using MoneylenderBusiness.Generic;

namespace MoneylenderInterface
{
    /// <summary>
    /// The names the payoff calculator, the refinance calculator and the closing pages give the
    /// shared display and input helper (see CreateBinding): each sets up the binding its XAML gives
    /// the element's property.
    /// </summary>
    public static partial class Common
    {
        public static void Bind(DependencyObject target, DependencyProperty property, bool display) => target.CreateBinding(property, display);
        public static void SetupTextDisplay(DependencyObject target, DependencyProperty property, bool display) => target.CreateBinding(property, display);
        public static void LockText(DependencyObject target, DependencyProperty property, bool display) => target.CreateBinding(property, display);
    }
}
