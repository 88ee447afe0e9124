using System;
using System.Linq.Expressions;

namespace MoneylenderInterface
{
    /// <summary>
    /// The one base of the program's view models (the other base-class names are aliases of it, see
    /// Aliases.cs). The setter is spelled many ways in the view models; each spelling stores the value
    /// and notifies the property named by the expression when it changed, returning whether it did.
    /// </summary>
    public abstract class ViewModelBase : Evlatia.ViewModelBase
    {
        protected bool Set<T>(Expression<Func<T>> property, ref T field, T value) => SetProperty(property, ref field, value);
        protected bool SetVal<T>(Expression<Func<T>> property, ref T field, T value) => SetProperty(property, ref field, value);
        protected bool SetValue<T>(Expression<Func<T>> property, ref T field, T value) => SetProperty(property, ref field, value);
        protected bool SetField<T>(Expression<Func<T>> property, ref T field, T value) => SetProperty(property, ref field, value);
        protected bool NotifyPropertyChanged<T>(Expression<Func<T>> property, ref T field, T value) => SetProperty(property, ref field, value);
        protected bool OnPropertyChanged<T>(Expression<Func<T>> property, ref T field, T value) => SetProperty(property, ref field, value);
        protected bool ChangeProperty<T>(Expression<Func<T>> property, ref T field, T value) => SetProperty(property, ref field, value);
        protected bool SetNotifyPropertyAction<T>(Expression<Func<T>> property, ref T field, T value) => SetProperty(property, ref field, value);
        protected bool DoPropertyValueChanged<T>(Expression<Func<T>> property, ref T field, T value) => SetProperty(property, ref field, value);
        protected bool SetAndRaiseIfChanged<T>(Expression<Func<T>> property, ref T field, T value) => SetProperty(property, ref field, value);

        /// <summary>
        /// Notifies the property named by the expression without setting anything.
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        // The spellings of the loan details panel, its dialogs and the escrow screens.
        protected bool SetAndNotify<T>(Expression<Func<T>> property, ref T field, T value) => SetProperty(property, ref field, value);
        protected bool SetConditionalProperty<T>(Expression<Func<T>> property, ref T field, T value) => SetProperty(property, ref field, value);
        protected bool UpdateAndNotify<T>(Expression<Func<T>> property, ref T field, T value) => SetProperty(property, ref field, value);
        protected void NotifyProperty<T>(Expression<Func<T>> property) => OnPropertyChanged(property);

        /// <summary>
        /// Sets the property as SetProperty does and, when it changed, also notifies the properties
        /// named in alsoNotify, which may be null.
        /// </summary>
        protected bool NotifyChanged<T>(Expression<Func<T>> property, ref T field, T value, string[] alsoNotify)
        {
            if (!SetProperty(property, ref field, value))
                return false;
            foreach (var name in alsoNotify ?? new string[0])
                OnPropertyChanged(name);
            return true;
        }

        // The spelling of the AutoPay window.
        protected bool RaiseAndSetIfChanged<T>(Expression<Func<T>> property, ref T field, T value) => SetProperty(property, ref field, value);

        /// <summary>
        /// Stores the value and notifies the property when it changed. A window, page or control (a
        /// DependencyObject) equals only itself, as WPF seals it to be, so it is compared by
        /// reference; other values as usual.
        /// </summary>
        protected new bool SetProperty<T>(Expression<Func<T>> property, ref T field, T value)
        {
            if (!(field is System.Windows.DependencyObject) || !(value is System.Windows.DependencyObject))
                return base.SetProperty(property, ref field, value);
            if (ReferenceEquals(field, value))
                return false;
            field = value;
            OnPropertyChanged(property);
            return true;
        }
    }
}
