/*
 * Holds the inputs for importing a loan (payment count, schedule type, first-payment and start
 * dates, date choices and a new payment amount) together with a list of LoanPayment entries and
 * the currently selected entry. The private fields back the public properties. One command object,
 * built on first use, receives a string parameter and passes control to one of four private
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Evlatia.Scheduling;
using MoneylenderInterface;


public class LoanImport : ViewModelBase
{
    int _paymentCount;
    ScheduleTypes _paymentSchedule;
    DateTime _firstPayment;
    DateTime _startDate;
    List<DateTime> _dateChoices;
    double _newPayment;
    LoanPayment _selectedPayment;
    RelayCommand _doSomething;
    /// <summary>
    /// Payments starts as an empty collection, so it is non-null before anything assigns it.
    /// </summary>
    ObservableCollection<LoanPayment> _payments = new ObservableCollection<LoanPayment>();

    public LoanImport()
    {
    }

    public int PaymentCount
    {
        get { return _paymentCount; }
        // Every setter except Payments goes through SetProperty, passing a lambda that names the
        // property along with the backing field and the new value.
        set { SetProperty(() => PaymentCount, ref _paymentCount, value); }
    }

    public ScheduleTypes PaymentSchedule
    {
        get { return _paymentSchedule; }
        set { SetProperty(() => PaymentSchedule, ref _paymentSchedule, value); }
    }

    public DateTime FirstPayment
    {
        get { return _firstPayment; }
        set { SetProperty(() => FirstPayment, ref _firstPayment, value); }
    }

    public DateTime StartDate
    {
        get { return _startDate; }
        set { SetProperty(() => StartDate, ref _startDate, value); }
    }

    public List<DateTime> DateChoices
    {
        get { return _dateChoices; }
        set { SetProperty(() => DateChoices, ref _dateChoices, value); }
    }

    public double NewPayment
    {
        get { return _newPayment; }
        set { SetProperty(() => NewPayment, ref _newPayment, value); }
    }

    public ObservableCollection<LoanPayment> Payments
    {
        get { return _payments; }
        set { _payments = value; }
    }

    public LoanPayment SelectedPayment
    {
        get { return _selectedPayment; }
        set { SetProperty(() => SelectedPayment, ref _selectedPayment, value); }
    }

    public RelayCommand DoSomething
    {
        get
        {
            // The RelayCommand is created on the first read and then cached, so every later read
            // returns the same instance.
            if (_doSomething == null)
                _doSomething = new RelayCommand(new Action<object>(ExecuteCommand));
            return _doSomething;
        }
    }

    private void ExecuteCommand(object parameter)
    {
        // The parameter is cast to string, so a non-string parameter throws InvalidCastException.
        // A null or unlisted string matches no case and does nothing.
        switch ((string)parameter)
        {
            case "Calculate":
                Calculate();
                break;
            case "Payment":
                AddPayment();
                break;
            case "Set":
                SetPayment();
                break;
            case "Delete":
                DeletePayment();
                break;
        }
    }

    private void Calculate()
    {
    }

    private void AddPayment()
    {
        // Clears the selection through the property setter, so the change goes through SetProperty
        // like any other assignment.
        SelectedPayment = null;
    }

    private void SetPayment()
    {
    }

    private void DeletePayment()
    {
    }

    /// <summary>
    /// A nested data holder whose Amount and Starting properties read and write their fields
    /// directly, without SetProperty.
    /// </summary>
    public class LoanPayment
    {
        double _acceptedAmount;
        DateTime _paymentDate;

        public double Amount
        {
            get { return _acceptedAmount; }
            set { _acceptedAmount = value; }
        }

        public DateTime Starting
        {
            get { return _paymentDate; }
            set { _paymentDate = value; }
        }

        public LoanPayment()
        {
        }
    }
}
