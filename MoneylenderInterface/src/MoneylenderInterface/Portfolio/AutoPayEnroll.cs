/*
 * Lets a user enroll the selected portfolio in AutoPay through a view model and the WPF dialog
 * window that shows it. The window hooks the view model's DialogOK event whenever its DataContext
 * changes and copies its password box into the view model. AutoPayCommand, given the parameter
 * "EnrollPortfolio", runs EnrollOnClick, which sends the email and password through the portfolio
 * access object and shows a message for each known reply. A successful reply sets Enrolled and
 * raises DialogOK, and the window then sets its DialogResult to true.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Portfolio;

#region AutoPayEnrollVM Class

public class AutoPayEnrollVM : ViewModelBase
{
    /// <summary>
    /// Set only by the constructor that takes a portfolio access object, and EnrollOnClick
    /// dereferences it, so enrolling needs a view model built with that constructor.
    /// </summary>
    private MoneylenderEntities3.IPortfolioAccess? _portfolioAccess;

    #region Private DialogOK Event Handler

    /// <summary>
    /// Backing delegate for DialogOK, kept as a field so that EnrollOnClick can invoke the handlers
    /// directly.
    /// </summary>
    private EventHandler? _dialogOK;
    public event EventHandler? DialogOK
    {
        add { _dialogOK += value; }
        remove { _dialogOK -= value; }
    }

    #endregion

    #region Public AutoPayEnrollVM Constructor

    /// <summary>
    /// Default constructor used for startup only.
    /// </summary>
    public AutoPayEnrollVM() { }

    #endregion

    #region Public AutoPayEnrollVM Constructor

    /// <summary>
    /// Constructor for the AutoPayEnroll dialog window.
    /// </summary>
    /// <param name="pa">The selected portfolio's PortfolioAccess object</param>
    public AutoPayEnrollVM(MoneylenderEntities3.IPortfolioAccess pa)
    {
        _portfolioAccess = pa;

        // Starts from the portfolio's saved AutoPay setting, so an already enrolled portfolio
        // shows as enrolled when the dialog opens.
        Enrolled = pa.PortfolioSettings.EnableAutoPay;
    }

    #endregion

    #region Private _AutoPayCommand

    private RelayCommand? _autoPayCommand;
    public RelayCommand AutoPayCommand
    {
        get
        {
            // Created on first access and reused after that, so every binding gets the same
            // command instance.
            _autoPayCommand ??= new RelayCommand(PlaceBid);

            return _autoPayCommand;
        }
    }

    #endregion

    #region Private PlaceBid Method

    private void PlaceBid(object s)
    {
        // The command parameter is cast to string, so "EnrollPortfolio" starts enrollment, while
        // null or any other string does nothing and a non-string parameter throws
        // InvalidCastException.
        switch ((string)s)
        {
            case "EnrollPortfolio":
                EnrollOnClick();
                break;
            default:
                break;
        }
    }

    #endregion

    #region EmailAddress Binding

    /// <summary>
    /// The EmailAddress textbox DataBinding
    /// </summary>
    private string? _emailAddress;
    public string? EmailAddress
    {
        get { return _emailAddress; }
        set { SetProperty(() => EmailAddress, ref _emailAddress, value); }
    }

    #endregion

    #region Password Binding

    /// <summary>
    /// The Password textbox DataBinding
    /// </summary>
    private string? _password;
    /// <summary>
    /// Filled by the window's PasswordBoxChanged handler each time the password box changes, not
    /// through a binding.
    /// </summary>
    public string? Password
    {
        get { return _password; }
        set { SetProperty(() => Password, ref _password, value); }
    }

    #endregion

    #region Enrolled Binding

    /// <summary>
    /// The Enrolled property.
    /// </summary>
    private bool _enrolled;
    public bool Enrolled
    {
        get { return _enrolled; }
        set { SetProperty(() => Enrolled, ref _enrolled, value); }
    }

    #endregion

    #region CanEnroll Binding

    /// <summary>
    /// The CanEnroll property
    /// </summary>
    private bool _canEnroll;
    public bool CanEnroll
    {
        get { return _canEnroll; }
        set { SetProperty(() => CanEnroll, ref _canEnroll, value); }
    }

    #endregion

    #region IsEligible Binding

    /// <summary>
    /// The IsEligible property
    /// </summary>
    private bool _isEligible;
    public bool IsEligible
    {
        get { return _isEligible; }
        set { SetProperty(() => IsEligible, ref _isEligible, value); }
    }

    #endregion

    #region CheckEligible Binding

    /// <summary>
    /// The CheckEligible property
    /// </summary>
    private bool _checkEligible;
    public bool CheckEligible
    {
        get { return _checkEligible; }
        set { SetProperty(() => CheckEligible, ref _checkEligible, value); }
    }

    #endregion

    #region Private EnrollOnClick Method

    /// <summary>
    /// Handles the Click event on the Enroll button.
    /// </summary>
    private void EnrollOnClick()
    {
        // Sends the entered email and password through the portfolio access object, and the
        // returned response value selects the message shown below.
        AutoPayIntercom.EnrollmentResponse et = _portfolioAccess!.AutoPayEnrollPortfolio(EmailAddress!, Password!);

        // Each response shows a message; an enrolment also marks the portfolio enrolled and
        // closes the dialog. A response value not listed below shows nothing.
        switch (et)
        {
            case AutoPayIntercom.EnrollmentResponse.RequestFailed:
                Common.MessageBoxExclaim("Unable to communicate with the AutoPay service.  Check your internet connection and firewall settings and try again.");
                break;
            case AutoPayIntercom.EnrollmentResponse.BadLogin:
                Common.MessageBoxExclaim("Unknown Email/Password combination.  Check your email and password and try again.");
                break;
            case AutoPayIntercom.EnrollmentResponse.NotEligible:
                Common.MessageBoxExclaim("You have not applied for AutoPay or your application has not yet been approved.  Complete your application by logging into you account and the Zaldelix Technological store and following the steps to apply.");
                break;
            case AutoPayIntercom.EnrollmentResponse.PortfolioFail:
            // A portfolio failure and an eligible account that was not enrolled both get the same
            // message.
            case AutoPayIntercom.EnrollmentResponse.EligibleNotEnrolled:
                Common.MessageBoxExclaim("Your account is eligible for AutoPay but this portfolio could not be enrolled.  Please contact Zaldelix Technological for more information.");
                break;
            case AutoPayIntercom.EnrollmentResponse.PortfolioSuccess:
            // SuccessNeedR2 is handled exactly like PortfolioSuccess.
            case AutoPayIntercom.EnrollmentResponse.SuccessNeedR2:
                Common.MessageBoxExclaim("AutoPay was successfully enabled on this portfolio.");
                // Enrolled is set before DialogOK is raised, so it is already true when the window
                // closes and the caller reads it.
                Enrolled = true;
                _dialogOK?.Invoke(this, EventArgs.Empty);
                break;
        }
    }

    #endregion
}

#endregion

#region AutoPayEnroll Class

public partial class AutoPayEnroll : Window
{
    #region Public AutoPayEnroll Constructor

    public AutoPayEnroll()
    {
        InitializeComponent();

        // Following DataContext changes lets the window attach to whichever view model it is
        // given, including one assigned after construction.
        DataContextChanged += OnDataContextChanged;
    }

    #endregion

    #region Private OnDataContextChanged Method

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // The old view model is detached first, so a view model that has been replaced can no
        // longer close this window.
        if (e.OldValue != null)
            (e.OldValue as AutoPayEnrollVM)!.DialogOK -= OnDialogOK;

        if (e.NewValue != null)
            (e.NewValue as AutoPayEnrollVM)!.DialogOK += OnDialogOK;
    }

    #endregion

    #region Private OnDialogOK Method

    private void OnDialogOK(object? sender, EventArgs e)
    {
        // When the window was opened with ShowDialog, setting DialogResult closes it and makes
        // ShowDialog return true.
        DialogResult = true;
    }

    #endregion

    #region Private PasswordBoxChanged Method

    private void PasswordBoxChanged(object sender, RoutedEventArgs e)
    {
        // PasswordBox.Password is not a dependency property, so it cannot be bound and is copied
        // by hand on each change. If the DataContext is not this view model, nothing is copied.
        var vm = DataContext as AutoPayEnrollVM;
        if (vm != null)
        {
            vm.Password = txtPassword.Password;
        }
    }

    #endregion

    #region Private RequestNavigate Method

    private void RequestNavigate(object sender, RoutedEventArgs e)
    {
        // Opens the AutoPay application page, where the user can apply before trying to enroll.
        Common.OpenURL(MoneylenderEntities3.Common.AutoPayApplyLink);
    }
    #endregion
}
#endregion
