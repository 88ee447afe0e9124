/*
 * Builds the ordered lists of calculation modules behind three kinds of loan engine: amortized
 * loans, scheduled loans and lines of credit. Each constructor fills its list once and the Modules
 * property returns that same list. The dailyAccrual flag chooses the daily module variants over
 * the monthly or scheduled ones. The amortized and scheduled engines keep a field pointing at the
 * RegularPaymentModule instance they put in the list, so DueDates and rpMod read from it. Only the
 * amortized engine also keeps its escrow due module, which GetEscrowCharge reads.
 */
using MoneylenderEntities3.Calculator;
using System;
using System.Collections.Generic;

public class AmortizedLoanEngine : ILoanEngine
{
    private List<ILoanModule> modules;
    private RegularPaymentModule regularPaymentModule;
    private IEscrowDueModule escrowDueModule;
    public AmortizedLoanEngine(Boolean dailyAccrual, Boolean scheduleFirst)
    {
        modules = new List<ILoanModule>();
        regularPaymentModule = new RegularPaymentModule();
        // The same escrow instance is added to the list below, so GetEscrowCharge reads the module
        // that the list holds. The explicit casts there compile for any interface pair, but they
        // only succeed at run time if the chosen class also implements ILoanModule.
        escrowDueModule = dailyAccrual ? new DailyEscrowDueModule() : (IEscrowDueModule) new MonthlyEscrowDueModule();
        // scheduleFirst only moves the regular payment module. When true it is first, ahead of
        // principal and interest. When false it sits after adjustments and just before the balance
        // module. Every other module keeps its position.
        if (scheduleFirst)
        {
            modules.Add(regularPaymentModule);
            modules.Add(new PrincipalModule());
            modules.Add(dailyAccrual ? new DailyInterestModule() : (ILoanModule)new MonthlyInterestModule());
            modules.Add(new PaymentModule());
            modules.Add(new FeeModule());
            modules.Add(new CustomChargeModule(1));
            modules.Add(new CustomChargeModule(2));
            modules.Add(new CustomChargeModule(3));
            modules.Add((ILoanModule)escrowDueModule);
            modules.Add(new EscrowDisbursementModule());
            modules.Add(new AdjustmentModule());
            modules.Add(new BalanceModule());
            // Both amortized orders pass true to the late fee module, while the line-of-credit
            // engine passes false.
            modules.Add(dailyAccrual ? (ILoanModule)new DailyLateFeeModule(true) : new MonthlyLateFeeModule(true));
            modules.Add(new DelinquencyModule());
            modules.Add(new PayoffModule());
        }
        else
        {
            modules.Add(dailyAccrual ? new DailyInterestModule() : (ILoanModule)new MonthlyInterestModule());
            modules.Add(new PrincipalModule());
            modules.Add(new PaymentModule());
            modules.Add(new FeeModule());
            modules.Add(new CustomChargeModule(1));
            modules.Add(new CustomChargeModule(2));
            modules.Add(new CustomChargeModule(3));
            modules.Add((ILoanModule)escrowDueModule);
            modules.Add(new EscrowDisbursementModule());
            modules.Add(new AdjustmentModule());
            modules.Add(regularPaymentModule);
            modules.Add(new BalanceModule());
            modules.Add(dailyAccrual ? (ILoanModule)new DailyLateFeeModule(true) : new MonthlyLateFeeModule(true));
            modules.Add(new DelinquencyModule());
            modules.Add(new PayoffModule());
        }
    }
    public List<ILoanModule> Modules
    {
        get
        {
            return modules;
        }
    }

    public bool HasDueDates
    {
        get
        {
            return true;
        }
    }

    public List<DateTime> DueDates
    {
        get
        {
            return regularPaymentModule.DueDates;
        }
    }

    public RegularPaymentModule rpMod
    {
        get
        {
            return regularPaymentModule;
        }
    }

    /// <summary>
    /// Delegates to the escrow module chosen in the constructor and returns 0.0 when that field is
    /// null.
    /// </summary>
    public double GetEscrowCharge(DateTime date)
    {
        return
            escrowDueModule != null
            ? escrowDueModule.CurrentEscrowCharge(date)
            : 0.0;
    }
}
class ScheduledLoanEngine : ILoanEngine
{
    private List<ILoanModule> modules;
    private RegularPaymentModule regularPaymentModule;
    public ScheduledLoanEngine(Boolean dailyAccrual)
    {
        modules = new List<ILoanModule>();
        // With monthly accrual this engine uses ScheduledInterestModule rather than
        // MonthlyInterestModule. It has no escrow due or disbursement modules.
        modules.Add(dailyAccrual ? (ILoanModule)new DailyInterestModule() : new ScheduledInterestModule());
        modules.Add(new PrincipalModule());
        modules.Add(new PaymentModule());
        modules.Add(new FeeModule());
        modules.Add(new CustomChargeModule(1));
        modules.Add(new CustomChargeModule(2));
        modules.Add(new CustomChargeModule(3));
        modules.Add(new AdjustmentModule());
        // The assignment inside Add makes the field and the list hold the same instance, which is
        // what DueDates and rpMod rely on.
        modules.Add(regularPaymentModule = new RegularPaymentModule());
        modules.Add(new BalanceModule());
        // Unlike the amortized engine, this engine always uses the daily late fee module, whatever
        // dailyAccrual is.
        modules.Add(new DailyLateFeeModule(true));
        modules.Add(new DelinquencyModule());
        modules.Add(new PayoffModule());
    }
    public List<ILoanModule> Modules
    {
        get
        {
            return modules;
        }
    }

    public bool HasDueDates
    {
        get
        {
            return true;
        }
    }

    public List<DateTime> DueDates
    {
        get
        {
            return regularPaymentModule.DueDates;
        }
    }

    public RegularPaymentModule rpMod
    {
        get
        {
            return regularPaymentModule;
        }
    }

    /// <summary>
    /// This engine carries no escrow modules, so the charge is zero for every date.
    /// </summary>
    public double GetEscrowCharge(DateTime date)
    {
        return
            0;
    }
}
public class LineOfCreditEngine : ILoanEngine
{
    private List<ILoanModule> modules;
    /// <summary>
    /// A line of credit has no regular payment, escrow, adjustment, delinquency or payoff module.
    /// Interest comes after the fee and custom charge modules here, not before them.
    /// </summary>
    public LineOfCreditEngine(Boolean dailyAccrual)
    {
        modules = new List<ILoanModule>();
        modules.Add(new PrincipalModule());
        modules.Add(new FeeModule());
        modules.Add(new CustomChargeModule(1));
        modules.Add(new CustomChargeModule(2));
        modules.Add(new CustomChargeModule(3));
        modules.Add(dailyAccrual ? (ILoanModule)new DailyInterestModule() : new MonthlyInterestModule());
        modules.Add(new PaymentModule());
        modules.Add(new BalanceModule());
        modules.Add(new DailyLateFeeModule(false));
    }

    public bool HasDueDates
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Returns null because this engine has no due dates, as HasDueDates reports. Callers must
    /// check that flag before using this property or rpMod.
    /// </summary>
    public List<DateTime> DueDates
    {
        get
        {
            return null;
        }
    }

    public List<ILoanModule> Modules
    {
        get
        {
            return modules;
        }
    }

    public RegularPaymentModule rpMod
    {
        get
        {
            return null;
        }
    }

    public double GetEscrowCharge(DateTime date)
    {
        return 0.0;
    }
}
