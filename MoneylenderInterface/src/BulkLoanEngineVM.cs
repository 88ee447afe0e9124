/*
 * Applies one chosen loan calculation engine and one overpayment carry-forward setting to a set of
 * loans. The two-argument constructor stores the portfolio and the selected loan ids and sets
 * LoanCount from the selection. ApplyChanges asks for confirmation, then reads, updates, writes
 * and recalculates each loan in turn. The parameterless constructor leaves Portfolio and
 * SelectedLoans null, so ApplyChanges only works on an instance built with the two-argument
 * constructor.
 */
using Moneylender2;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using System;

public class BulkLoanEngineVM : NotifyBase
{
    private IPortfolioAccess Portfolio;
    private Guid[] SelectedLoans;
    private int _loanCount;
    private bool _overpaymentCarry = false;
    private LoanType _loanEngine = LoanType.Amortized;

    public BulkLoanEngineVM() { }
    public BulkLoanEngineVM(Guid[] Selection, IPortfolioAccess PortfolioRef)
    {
        Portfolio = PortfolioRef;
        SelectedLoans = Selection;
        // Assigned through the property rather than the field, so the count goes through
        // SetNotifyPropertyAction like every later change.
        LoanCount = Selection.Length;
    }

    public int LoanCount
    {
        get { return _loanCount; }
        set { SetNotifyPropertyAction(() => LoanCount, ref _loanCount, value); }
    }

    public bool OverpaymentCarry
    {
        get { return _overpaymentCarry; }
        set { SetNotifyPropertyAction(() => OverpaymentCarry, ref _overpaymentCarry, value); }
    }

    public LoanType NewEngine
    {
        get { return _loanEngine; }
        set { SetNotifyPropertyAction(() => NewEngine, ref _loanEngine, value); }
    }

    public void ApplyChanges()
    {
        // make sure
        var enumConv = new Evlatia.ValueConverters.EnumDescriptionTypeConverter(typeof(MoneylenderEntities3.Records.LoanType));
        // Turns the enum value into its description text for the prompt; with LoanCount 1 the
        // message reads "Set all 1 loan to use the ... engine?", and with 3 it reads "3 loans".
        var engineType = enumConv.ConvertToString(NewEngine);
        if (!MoneylenderInterface.Common.GetConfirmation("Set all " + LoanCount + " loan" + (LoanCount == 1 ? "" : "s") +
            " to use the " + engineType + " engine?", "Confirm Delete"))
            return;

        // for each.
        foreach (var id in SelectedLoans)
        {
            var loan = Portfolio.Read<Loan>(id);
            loan.LoanType = NewEngine;
            loan.OverpaymentsCarryForward = OverpaymentCarry;
            // calculateLoan is given only the id, so the changed loan is written to the portfolio
            // before the recalculation runs.
            Portfolio.Write(loan);
            Portfolio.calculateLoan(id);
        }
    }
}
