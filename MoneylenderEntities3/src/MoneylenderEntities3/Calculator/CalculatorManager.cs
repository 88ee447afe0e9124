/*
 * Picks a calculation engine for a loan from its LoanType and uses it to recalculate stored loans,
 * project payment schedules and search for level payment amounts, alongside the rate factors and
 * payment formulas that price a single period. CreateCalculator is the one factory:
 * RecalculateLoan, the schedule builders, GetCalculator and RecalculateAndSave all reach an engine
 * through it, and it returns null for loan types it does not list. Each schedule builder copies
 * the loan, attaches a LoanRecordSet as the calculator's ProjectedSchedule, runs the repayment
 * module's PreInitialize, Initialize and GetScheduledPayments in that order, recalculates, and
 * then trims overshooting payments from the end. FindLevelPaymentAmount calls the fixed-amount
 * builder over and over, narrowing the amount between bounds. The payment formulas build on
 * GetPeriodRateFactor, which builds on GetDailyRateFactor, and the one-line members near the end
 * forward to these methods under other names.
 */
using MoneylenderEntities3.Records;
using Evlatia;
using Evlatia.Scheduling;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MoneylenderEntities3.Calculator
{
    public static class CalculatorManager
    {
        /// <summary>
        /// Backing store for CalculationSettings; it stays null until the first read or an explicit
        /// assignment.
        /// </summary>
        private static CalculationPreferences calculationSettings;

        /// <summary>
        /// Created on first read. Because the setter accepts null, a later read after a null
        /// assignment builds a fresh default CalculationPreferences instead of returning null.
        /// </summary>
        public static CalculationPreferences CalculationSettings
        {
            get
            {
                if (calculationSettings == null)
                {
                    calculationSettings = new CalculationPreferences();
                }
                return calculationSettings;
            }
            set => calculationSettings = value;
        }

        /// <summary>
        /// Recalculates a stored loan from fromDate, or from fromDate up to toDate when one is
        /// given. It does nothing when the loan type has no engine.
        /// </summary>
        public static void RecalculateLoan(IPortfolioAccess portfolio, Loan loan,
            DateTime fromDate,
            DateTime? toDate = null)
        {
            // A start date in the future is pulled back to today, so recalculation never starts
            // later than today.
            if (fromDate > DateTime.Today)
            {
                fromDate = DateTime.Today;
            }

            // Recalculation starts one day before the requested date, e.g. a fromDate of the 15th
            // starts it on the 14th. MinValue is skipped because AddDays(-1) on it would throw
            // ArgumentOutOfRangeException.
            if (fromDate > DateTime.MinValue)
            {
                fromDate = fromDate.AddDays(-1.0);
            }

            var calculator = CreateCalculator(portfolio, loan);
            // CreateCalculator returns null for loan types outside its switch, and then nothing is
            // recalculated.
            if (calculator == null)
            {
                return;
            }


            // Without an end date the single-argument overload is used, and it picks its own end
            // point.
            if (toDate != null)
            {
                calculator.RunRecalculation(fromDate, (DateTime)toDate);
            }
            else
            {
                calculator.RunRecalculation(fromDate);
            }
        }


        /// <summary>
        /// Projects a full payment schedule from the engine's due dates and scheduled amounts,
        /// keeping any prepaid-interest payments the record set already holds, then trims it so the
        /// final payment brings the balance to exactly zero.
        /// </summary>
        public static LoanRecordSet BuildAmortizationSchedule(IPortfolioAccess portfolio,
            Loan loan)
        {
            var loanCopy = new Loan();
            // The engine and record set receive loanCopy, a separate Loan object filled by
            // CopyPublicProperties, rather than the caller's loan.
            Common.CopyPublicProperties(loan, loanCopy, Array.Empty<string>());
            var schedule = new LoanRecordSet(portfolio, loanCopy);
            LoanCalculatorContext calculator = CreateCalculator(portfolio, loanCopy);
            // The projected schedule is attached before the engine is queried, so the later
            // recalculation writes its results into this record set.
            calculator.ProjectedSchedule = schedule;
            // A loan whose engine has no due dates gets an empty payment list and no
            // recalculation.
            if (!calculator.CurrentEngine.HasDueDates)
            {
                schedule.ReplacePaymentsClearEscrow(new List<Payment>());
                return schedule;
            }

            var payments = new List<Payment>();
            // PreInitialize and then Initialize must run before GetScheduledPayments, since the
            // repayment module produces its dates only after both setup calls.
            calculator.CurrentEngine.rpMod.PreInitialize(calculator, portfolio, loanCopy);
            calculator.CurrentEngine.rpMod.Initialize(calculator, portfolio, loanCopy);
            // Each scheduled item becomes a Regular payment carrying the engine's date and amount.
            foreach (RepaymentScheduleModule.ScheduledPaymentItem scheduled in calculator.CurrentEngine.rpMod.GetScheduledPayments()
            )
            {
                payments.Add(new Payment
                {
                    Amount = scheduled.Amount,
                    PaymentDate = scheduled.Date,
                    PaymentType = PaymentTypes.Regular,
                    Returned = false
                });
            }

            // Prepaid-interest payments already in the record set are copied in, so they survive
            // the replacement of the payment list below.
            foreach (Payment prepaid in from payment in schedule.Payments
                     where payment.PaymentType == PaymentTypes.PrepaidInterest
                     select payment)
            {
                payments.Add(new Payment
                {
                    Amount = prepaid.Amount,
                    PaymentDate = prepaid.PaymentDate,
                    Description = prepaid.Description,
                    PaymentType = prepaid.PaymentType,
                    Returned = false
                });
            }

            // OrderBy is a stable sort, so on a shared date the regular payment, added first,
            // stays ahead of the prepaid-interest one.
            payments = payments.OrderBy(payment => payment.PaymentDate).ToList();
            schedule.ReplacePaymentsClearEscrow(payments);
            // Runs from the earliest date to 200 years past today, so every projected payment
            // falls inside the recalculated span.
            calculator.RunRecalculation(DateTime.MinValue, DateTime.Today.AddYears(200));

            // Removes trailing payments that were not needed at all. A payment of 100 left at
            // balance -150 overshot by more than its whole amount and is dropped. At balance -40
            // it was partly needed, so it is kept and trimming stops.
            for (int index = schedule.Payments.Count - 1; index >= 0; index--)
            {
                if (!(schedule.Payments[index].LoanBalance < -schedule.Payments[index].Amount))
                {
                    break;
                }

                schedule.Payments.RemoveAt(index);
            }

            // The last kept payment absorbs what is left of the balance: amount 100 at balance -40
            // becomes 60 with principal reduced by 40; a positive balance of 5 would raise it to
            // 105. The balance is then zero.
            Payment last = schedule.Payments.LastOrDefault();
            if (last != null)
            {
                last.Amount += last.LoanBalance;
                last.Principal += last.LoanBalance;
                last.LoanBalance = 0.0;
            }

            return schedule;
        }

        /// <summary>
        /// Same projection as the overload above, but every regular payment is fixed at
        /// paymentAmount. FindLevelPaymentAmount uses it to test candidate amounts.
        /// </summary>
        public static LoanRecordSet BuildAmortizationSchedule(IPortfolioAccess portfolio, Loan loan,
            double paymentAmount)
        {
            var loanCopy = new Loan();
            Common.CopyPublicProperties(loan, loanCopy, Array.Empty<string>());
            var schedule = new LoanRecordSet(portfolio, loanCopy);
            LoanCalculatorContext calculator =
                CreateCalculator(portfolio, loanCopy);
            calculator.ProjectedSchedule = schedule;
            if (!calculator.CurrentEngine.HasDueDates)
            {
                schedule.ReplacePaymentsClearEscrow(new List<Payment>());
                return schedule;
            }

            var payments = new List<Payment>();

            calculator.CurrentEngine.rpMod.PreInitialize(calculator, portfolio, loanCopy);
            calculator.CurrentEngine.rpMod.Initialize(calculator, portfolio, loanCopy);
            // The first payment setting gets the fixed amount after Initialize has run and before
            // GetScheduledPayments generates the dates.
            calculator.CurrentEngine.rpMod.PaymentSettingList[0].PaymentAmount = paymentAmount;
            foreach (RepaymentScheduleModule.ScheduledPaymentItem scheduled in calculator.CurrentEngine.rpMod.GetScheduledPayments())
            {
                // Every regular payment uses paymentAmount, not the scheduled item's own amount.
                payments.Add(new Payment
                {
                    Amount = paymentAmount,
                    PaymentDate = scheduled.Date,
                    PaymentType = PaymentTypes.Regular,
                    Returned = false
                });
            }

            foreach (Payment prepaid in from payment in schedule.Payments where payment.PaymentType == PaymentTypes.PrepaidInterest
                     select payment)
            {
                payments.Add(new Payment
                {
                    Amount = prepaid.Amount,
                    PaymentDate = prepaid.PaymentDate,
                    Description = prepaid.Description,
                    PaymentType = prepaid.PaymentType,
                    Returned = false
                });
            }

            payments = payments.OrderBy(payment => payment.PaymentDate).ToList();
            schedule.ReplacePaymentsClearEscrow(payments);
            // This overload recalculates to DateTime.MaxValue rather than to a date 200 years out.
            calculator.RunRecalculation(DateTime.MinValue, DateTime.MaxValue);

            // Same trimming as the other builders: trailing payments that overshoot by more than
            // their own amount are dropped, and the last kept one absorbs the residual balance.
            for (int index = schedule.Payments.Count - 1; index >= 0; index--)
            {
                if (!(schedule.Payments[index].LoanBalance < -schedule.Payments[index].Amount))
                {
                    break;
                }

                schedule.Payments.RemoveAt(index);
            }

            Payment last = schedule.Payments.LastOrDefault();
            if (last != null)
            {
                last.Amount += last.LoanBalance;
                last.Principal += last.LoanBalance;
                last.LoanBalance = 0.0;
            }

            return schedule;
        }

        /// <summary>
        /// Keeps the payments already in the record set and adds engine-scheduled payments only
        /// from a computed begin date onward, then recalculates and trims the result like the full
        /// projection.
        /// </summary>
        public static LoanRecordSet BuildRemainingSchedule(IPortfolioAccess portfolio,
            Loan loan)
        {
            var loanCopy = new Loan();
            Common.CopyPublicProperties(loan, loanCopy, Array.Empty<string>());
            var schedule = new LoanRecordSet(portfolio, loanCopy);
            LoanCalculatorContext calculator = CreateCalculator(portfolio, loanCopy);
            calculator.ProjectedSchedule = schedule;
            if (!calculator.CurrentEngine.HasDueDates)
            {
                schedule.ReplacePaymentsClearEscrow(new List<Payment>());
                return schedule;
            }

            // Starts from the payments the record set already holds for the loan copy.
            List<Payment> payments = schedule.Payments;
            schedule.AmortizationPaymentBeginDate = DateTime.Today.AddDays(1.0);
            if (payments.Any())
            {
                DateTime dayAfterLastPayment =
                    payments.Max(payment => payment.PaymentDate).AddDays(1.0);
                if (dayAfterLastPayment > schedule.AmortizationPaymentBeginDate)
                {
                    schedule.AmortizationPaymentBeginDate = dayAfterLastPayment.AddDays(1.0);
                }

                // This assignment sets the begin date to the later of the day after the latest
                // payment and tomorrow. With the latest payment on the 10th and today the 5th it
                // is the 11th; with the latest on the 3rd it is the 6th.
                schedule.AmortizationPaymentBeginDate = Common.LaterOf(
                    payments.Max(payment => payment.PaymentDate).AddDays(1.0),
                    DateTime.Today.AddDays(1.0));
            }
            else
            {
                // With no payments yet, scheduling starts today, so an item due today is included.
                schedule.AmortizationPaymentBeginDate = DateTime.Today;
            }

            calculator.CurrentEngine.rpMod.PreInitialize(calculator, portfolio, loanCopy);
            calculator.CurrentEngine.rpMod.Initialize(calculator, portfolio, loanCopy);
            // Only scheduled items dated on or after the begin date are appended, so they never
            // duplicate dates already covered by existing payments.
            foreach (RepaymentScheduleModule.ScheduledPaymentItem scheduled in calculator.CurrentEngine.rpMod.GetScheduledPayments()
                         .Where(item =>
                             item.Date >= schedule.AmortizationPaymentBeginDate))
            {
                payments.Add(new Payment
                {
                    Amount = scheduled.Amount,
                    PaymentDate = scheduled.Date,
                    PaymentType = PaymentTypes.Regular,
                    Returned = false
                });
            }

            // Existing and new payments are merged into one date-ordered list before it replaces
            // the record set's payments.
            payments = payments.OrderBy(payment => payment.PaymentDate).ToList();
            schedule.ReplacePaymentsOnly(payments);
            calculator.RunRecalculation(DateTime.MinValue, DateTime.MaxValue);

            // Trailing overshooting payments are dropped and the last one is adjusted to end at
            // zero, as in BuildAmortizationSchedule.
            for (int index = schedule.Payments.Count - 1; index >= 0; index--)
            {
                if (!(schedule.Payments[index].LoanBalance <
                      -schedule.Payments[index].Amount))
                {
                    break;
                }

                schedule.Payments.RemoveAt(index);
            }

            Payment last = schedule.Payments.LastOrDefault();
            if (last != null)
            {
                last.Amount += last.LoanBalance;
                last.Principal += last.LoanBalance;
                last.LoanBalance = 0.0;
            }

            return schedule;
        }

        /// <summary>
        /// Public access to the factory. It returns null for loan types CreateCalculator does not
        /// handle.
        /// </summary>
        public static LoanCalculatorContext GetCalculator(
            IPortfolioAccess portfolio, Loan loan)
        {
            return CreateCalculator(portfolio, loan);
        }

        private static LoanCalculatorContext CreateCalculator(
            IPortfolioAccess portfolio, Loan loan)
        {
            // Several loan types share one engine class and are told apart by constructor flags in
            // the helpers below. Any type not listed yields null.
            switch (loan.LoanType)
            {
                case LoanType.ExplicitAmortization:
                    return CreateExplicitAmortizationCalculator(portfolio, loan);
                case LoanType.Amortized:
                case LoanType.AmortizedSuspense:
                case LoanType.AmortizedDailyInterest:
                case LoanType.Payday:
                    return CreateAmortizedCalculator(portfolio, loan);
                case LoanType.Informal:
                    return CreateInformalCalculator(portfolio, loan);
                case LoanType.LineOfCreditADB:
                case LoanType.LineOfCreditDaily:
                    return CreateLineOfCreditCalculator(portfolio, loan);
                case LoanType.Precomputed:
                    return CreatePrecomputedCalculator(portfolio, loan);
                case LoanType.FixedSchedule:
                    return CreateFixedScheduleCalculator(portfolio, loan);
                default:
                    return null;
            }
        }

        private static LoanCalculatorContext CreateAmortizedCalculator(IPortfolioAccess portfolio,
            Loan loan)
        {
            var calculator = new LoanCalculatorContext(portfolio, loan);
            // The daily-interest flag is true only for AmortizedDailyInterest, so Amortized,
            // AmortizedSuspense and Payday loans all get false.
            calculator.SetEngine(new AmortizedEngine(loan.LoanType == LoanType.AmortizedDailyInterest,
                loan.MatchMlp2DailyCalculations));
            return calculator;
        }

        private static LoanCalculatorContext CreateLineOfCreditCalculator(IPortfolioAccess portfolio,
            Loan loan)
        {
            var calculator = new LoanCalculatorContext(portfolio, loan);
            // The flag is true only for LineOfCreditDaily, so LineOfCreditADB loans get false.
            calculator.SetEngine(new CreditLineEngine(loan.LoanType == LoanType.LineOfCreditDaily));
            return calculator;
        }

        private static LoanCalculatorContext CreateInformalCalculator(IPortfolioAccess portfolio,
            Loan loan)
        {
            var calculator = new LoanCalculatorContext(portfolio, loan);
            // Informal, fixed-schedule and explicit-amortization engines take their daily-interest
            // flag from loan.UsesDailyInterest, not from the loan type.
            calculator.SetEngine(new InformalLoanEngine(loan.UsesDailyInterest));
            return calculator;
        }

        private static LoanCalculatorContext CreatePrecomputedCalculator(IPortfolioAccess portfolio,
            Loan loan)
        {
            var calculator = new LoanCalculatorContext(portfolio, loan);
            calculator.SetEngine(new PrecomputedLoanEngine());
            return calculator;
        }

        private static LoanCalculatorContext CreateFixedScheduleCalculator(IPortfolioAccess portfolio,
            Loan loan)
        {
            var calculator = new LoanCalculatorContext(portfolio, loan);
            calculator.SetEngine(new FixedScheduleLoanEngine(loan.UsesDailyInterest));
            return calculator;
        }

        private static LoanCalculatorContext CreateExplicitAmortizationCalculator(IPortfolioAccess portfolio,
            Loan loan)
        {
            var calculator = new LoanCalculatorContext(portfolio, loan);
            calculator.SetEngine(new ExplicitAmortizationLoanEngine(loan.UsesDailyInterest,
                loan.MatchMlp2DailyCalculations));
            return calculator;
        }

        /// <summary>
        /// Rounds the raw annuity payment to the given number of decimals using Math.Round's
        /// default midpoint-to-even rule.
        /// </summary>
        public static double CalculatePaymentAmount(double principal, double rate,
            ScheduleTypes scheduleType, int paymentCount, DailyInterestModifier dailyInterestModifier,
            int decimals, DailyInterestModifier defaultModifier)
        {
            return Math.Round(
                CalculateRawPaymentAmount(principal, rate, scheduleType,
                    paymentCount, dailyInterestModifier, defaultModifier), decimals);
        }

        /// <summary>
        /// Level payment for an ordinary annuity: principal × r(1+r)^n / ((1+r)^n − 1). For 1000 at
        /// 12 percent Monthly, the factor 0.0833… gives r = 0.01, and with n = 12 the result is
        /// about 88.85.
        /// </summary>
        public static double CalculateRawPaymentAmount(double principal, double rate,
            ScheduleTypes scheduleType, int paymentCount, DailyInterestModifier dailyInterestModifier,
            DailyInterestModifier defaultModifier)
        {
            // At zero rate the annuity formula would divide zero by zero, so principal is split
            // evenly instead. A paymentCount of zero gives an infinite or NaN result rather than
            // an exception, since this is double division.
            if (rate == 0.0)
            {
                return principal / paymentCount;
            }

            double periodRate = GetPeriodRateFactor(scheduleType, dailyInterestModifier, defaultModifier) *
                                rate / 100;
            double factor = periodRate * Math.Pow(1.0 + periodRate, paymentCount) /
                            (Math.Pow(1.0 + periodRate, paymentCount) - 1.0);
            return principal * factor;
        }

        /// <summary>
        /// Interest for one period on amount, e.g. 1000 at 12 percent Monthly gives 0.0833… × 0.12
        /// × 1000 = 10.00 with two decimals.
        /// </summary>
        public static double CalculatePeriodInterest(double amount, double rate,
            ScheduleTypes scheduleType, DailyInterestModifier dailyInterestModifier, int decimals,
            DailyInterestModifier defaultModifier)
        {
            return Math.Round(GetPeriodRateFactor(scheduleType, dailyInterestModifier, defaultModifier) *
                              rate / 100 * amount, decimals);
        }

        /// <summary>
        /// Finds a payment that pays off principal over paymentCount periods once per-period
        /// rounding, extra first-period days and optional skipping of first-period interest are
        /// simulated, searching until successive guesses differ by no more than one unit of the
        /// last decimal.
        /// </summary>
        public static double CalculateLevelPaymentAmount(double principal, double rate,
            ScheduleTypes scheduleType, int paymentCount, DailyInterestModifier dailyInterestModifier,
            int extraDays, bool chargeFirstPeriodInterest, int decimals,
            DailyInterestModifier defaultModifier)
        {
            if (rate == 0.0)
            {
                return Math.Round(principal / paymentCount, decimals);
            }

            double periodRate =
                GetPeriodRateFactor(scheduleType, dailyInterestModifier, defaultModifier) *
                rate / 100.0;
            // Interest for the extra days uses the daily factor and is added to the first period
            // only, e.g. 10 days at 12 percent on 1000 with a 365-day basis is about 3.29.
            double extraInterest = Math.Round(
                extraDays * GetPeriodRateFactor(ScheduleTypes.Daily, dailyInterestModifier,
                    defaultModifier) * rate / 100.0 * principal,
                decimals);
            // The plain annuity payment is the starting guess.
            double payment = CalculatePaymentAmount(principal, rate, scheduleType,
                paymentCount, dailyInterestModifier, decimals, defaultModifier);
            // previousPayment starts at MinValue so the first loop test always passes. The bounds
            // start at the extremes to mean "not found yet".
            double previousPayment = double.MinValue;
            double upperBound = double.MaxValue;
            double lowerBound = double.MinValue;
            // With decimals 2 the tolerance is 0.01.
            double tolerance = Math.Pow(0.1, decimals);
            while (Math.Abs(payment - previousPayment) > tolerance)
            {
                double balance = principal;
                double accruedInterest = 0.0;
                // Simulates the whole term. Interest the payment cannot cover is carried forward
                // in accruedInterest, and that period pays no principal.
                for (int i = 0; i < paymentCount; i++)
                {
                    double interest = Math.Round(periodRate * balance, decimals);
                    // In the first period the regular interest is dropped unless
                    // chargeFirstPeriodInterest is set, and the extra-days interest is always
                    // added.
                    if (i == 0)
                    {
                        if (!chargeFirstPeriodInterest)
                        {
                            interest = 0.0;
                        }

                        interest += extraInterest;
                    }

                    accruedInterest += Math.Round(interest, decimals);
                    double principalPaid;
                    if (payment > accruedInterest)
                    {
                        principalPaid = Math.Round(payment - accruedInterest, decimals);
                        accruedInterest = 0.0;
                    }
                    else
                    {
                        accruedInterest -= payment;
                        principalPaid = 0.0;
                    }

                    balance -= principalPaid;
                }

                // A positive residual balance means the guess was too low and becomes the lower
                // bound. A negative residual means it was too high and becomes the upper bound.
                if (balance > 0.0 && payment > lowerBound)
                {
                    lowerBound = payment;
                }

                if (balance < 0.0 && payment < upperBound)
                {
                    upperBound = payment;
                }

                previousPayment = payment;
                // Once both bounds exist, the next guess is their midpoint. Before that, the
                // residual is spread over the payments, e.g. a residual of 12 over 12 payments
                // raises the guess by 1. A residual of exactly zero leaves the guess unchanged and
                // ends the loop.
                if (upperBound != double.MaxValue && lowerBound != double.MinValue)
                {
                    payment = (upperBound + lowerBound) / 2.0;
                }
                else
                {
                    payment += balance / paymentCount;
                }
            }

            return Math.Round(payment, decimals);
        }

        /// <summary>
        /// Searches for a rounded payment amount whose projected schedule has exactly the loan's
        /// PaymentCount payments with a final payment no larger than the one before it. It returns
        /// 0 when the record set does not hold exactly one regular payment or the projection is
        /// empty.
        /// </summary>
        public static double FindLevelPaymentAmount(LoanRecordSet schedule)
        {
            if (schedule.RegularPayments.Count != 1)
            {
                return 0.0;
            }

            // The first projection uses the engine's own amounts, and its first payment amount
            // seeds the search.
            LoanRecordSet projected = BuildAmortizationSchedule(schedule.LoanPortfolio,
                schedule.Loan);
            if (projected.Payments.Count < 1)
            {
                return 0.0;
            }

            // Later projections reuse projected.Loan, the copy made by the first build, while the
            // target count is read from schedule.Loan.
            projected = BuildAmortizationSchedule(projected.LoanPortfolio,
                projected.Loan, projected.Payments[0].Amount);
            int expectedCount = schedule.Loan.PaymentCount;
            int actualCount = projected.Payments.Count;
            double lastDifference = double.MaxValue;
            // With one payment or fewer on either side, lastDifference stays MaxValue, which
            // counts as "last payment too large" when the counts match.
            if (expectedCount > 1 && actualCount > 1)
            {
                lastDifference = projected.Payments[actualCount - 1].Amount - projected.Payments[actualCount - 2].Amount;
            }

            double amount = projected.Payments[0].Amount;
            bool hasUpperBound = false;
            bool hasLowerBound = false;
            double upperBound = double.MaxValue;
            double lowerBound = 0.0;
            bool done = false;
            int iterations = 0;
            while (!done)
            {
                double step = 0.0;
                // Too many payments, or a final payment larger than the one before, means the
                // amount is too low. It becomes the lower bound, and the step is the last
                // difference spread over the payments.
                if (actualCount > expectedCount || (actualCount == expectedCount && lastDifference > 0.0))
                {
                    lowerBound = amount;
                    step = Math.Abs(lastDifference) / actualCount;
                    hasLowerBound = true;
                }
                else if (actualCount < expectedCount || (actualCount == expectedCount && lastDifference < 0.0))
                {
                    // Too few payments, or a smaller final payment, means the amount is too high.
                    // With amount 100, 12 expected, 11 actual and lastDifference −30, the step is
                    // −(100 × 1 + 30) / 12 ≈ −10.83.
                    upperBound = amount;
                    step = -((amount * (expectedCount - actualCount) - lastDifference) / expectedCount);
                    hasUpperBound = true;
                }

                if (hasUpperBound & hasLowerBound)
                {
                    // When the step is at least as wide as the bracket, e.g. bounds 95 and 100
                    // with a step of 7, the midpoint 97.5 is tried. Otherwise amount plus step is
                    // clamped into the bracket.
                    if (upperBound + step - lowerBound <= 0.0 || lowerBound + step - upperBound >= 0.0)
                    {
                        amount = (upperBound + lowerBound) / 2.0;
                    }
                    else
                    {
                        amount = Math.Min(upperBound, Math.Max(lowerBound, amount + step));
                    }
                }
                else
                {
                    amount += step;
                }

                // The portfolio's payment rounding is applied to every candidate, so the search
                // moves in rounded amounts.
                amount = schedule.LoanPortfolio.PortfolioSettings.RoundPayment(amount);
                // Rounding back onto a bound means no further progress is possible, so the search
                // stops there.
                if (amount == upperBound || amount == lowerBound)
                {
                    break;
                }

                // At most 50 further projections are built before the search gives up.
                if (++iterations > 50)
                {
                    break;
                }

                projected = BuildAmortizationSchedule(projected.LoanPortfolio,
                    projected.Loan, amount);
                expectedCount = schedule.Loan.PaymentCount;
                actualCount = projected.Payments.Count;
                if (expectedCount > 1 && actualCount > 1)
                {
                    lastDifference = projected.Payments[actualCount - 1].Amount -
                                     projected.Payments[actualCount - 2].Amount;
                }
            }

            return schedule.LoanPortfolio.PortfolioSettings.RoundPayment(amount);
        }

        /// <summary>
        /// Multiplier that turns an annual percentage rate into a per-period rate after dividing by
        /// 100. Daily, Weekly and Biweekly scale the day-basis factor by 1, 7 and 14; the other
        /// schedules use fixed values, with Once and Annually both giving 1.0.
        /// </summary>
        public static double GetPeriodRateFactor(ScheduleTypes scheduleType,
            DailyInterestModifier dailyInterestModifier,
            DailyInterestModifier defaultModifier)
        {
            switch (scheduleType)
            {
                case ScheduleTypes.Monthly:
                    return 0.08333333333333333;
                case ScheduleTypes.Once:
                    return 1.0;
                case ScheduleTypes.Daily:
                    return GetDailyRateFactor(dailyInterestModifier, defaultModifier);
                case ScheduleTypes.Weekly:
                    return GetDailyRateFactor(dailyInterestModifier, defaultModifier) * 7.0;
                case ScheduleTypes.Biweekly:
                    return GetDailyRateFactor(dailyInterestModifier, defaultModifier) * 14.0;
                case ScheduleTypes.Semimonthly:
                    return 0.041666666666666664;
                case ScheduleTypes.Quarterly:
                    return 0.25;
                case ScheduleTypes.Bimonthly:
                    return 0.16666666666666666;
                case ScheduleTypes.Biennially:
                    return 2.0;
                case ScheduleTypes.Semiannually:
                    return 0.5;
                case ScheduleTypes.Annually:
                    return 1.0;
                default:
                    // Any schedule not listed throws, so callers such as CalculatePaymentAmount
                    // fail for it instead of using a default.
                    throw new Exception("APR Interest schedule not supported for schedule " +
                                        scheduleType.ToString());
            }
        }

        /// <summary>
        /// Returns 1 divided by the day-count basis: 366, 365.25, 365, 360 or 336. Default uses
        /// defaultModifier in its place, and 365 days when that is Default too.
        /// </summary>
        public static double GetDailyRateFactor(DailyInterestModifier dailyInterestModifier,
            DailyInterestModifier defaultModifier)
        {
            switch (dailyInterestModifier)
            {
                // The fallback call passes Days365 as its own default, so this recursion goes at
                // most two calls deep.
                case DailyInterestModifier.Default:
                    return GetDailyRateFactor(defaultModifier, DailyInterestModifier.Days365);
                case DailyInterestModifier.Days366:
                    return 0.00273224043715847;
                case DailyInterestModifier.Days36525:
                    return 0.0027378507871321013;
                case DailyInterestModifier.Days365:
                    return 0.0027397260273972603;
                case DailyInterestModifier.Days360:
                    return 0.002777777777777778;
                case DailyInterestModifier.Days336:
                    return 0.002976190476190476;
                // Values outside the listed members throw.
                default:
                    throw new Exception("Attempt to use unsupported daily modified interest.");
            }
        }

        /// <summary>
        /// Fixed per-schedule multiplier, independent of the day-count modifier. Unlike
        /// GetPeriodRateFactor it never throws: Daily, Once and any unlisted schedule all return
        /// 1.0.
        /// </summary>
        public static double GetPeriodDayFactor(ScheduleTypes scheduleType)
        {
            switch (scheduleType)
            {
                case ScheduleTypes.Annually:
                    return 0.002777777777777778;
                case ScheduleTypes.Biennially:
                    return 0.001388888888888889;
                case ScheduleTypes.Bimonthly:
                    return 0.016666666666666666;
                case ScheduleTypes.Biweekly:
                    return 0.07142857142857142;
                case ScheduleTypes.Daily:
                    return 1.0;
                case ScheduleTypes.Monthly:
                    return 0.03333333333333333;
                case ScheduleTypes.Once:
                    return 1.0;
                case ScheduleTypes.Quarterly:
                    return 0.011111111111111112;
                case ScheduleTypes.Semiannually:
                    return 0.005555555555555556;
                case ScheduleTypes.Semimonthly:
                    return 0.06666666666666667;
                case ScheduleTypes.Weekly:
                    return 0.14285714285714285;
                default:
                    return 1.0;
            }
        }

        /// <summary>
        /// Fraction of a year per period, with the same fixed values as GetPeriodRateFactor for the
        /// calendar-based schedules. It throws for unlisted schedules.
        /// </summary>
        public static double GetPeriodYearFraction(ScheduleTypes scheduleType)
        {
            switch (scheduleType)
            {
                case ScheduleTypes.Monthly:
                    return 0.08333333333333333;
                case ScheduleTypes.Once:
                    return 1.0;
                // Daily, Weekly and Biweekly use fixed constants here rather than scaling the
                // day-count factor, so they do not follow the DailyInterestModifier. Daily equals
                // the Days365 value from GetDailyRateFactor.
                case ScheduleTypes.Daily:
                    return 0.0027397260273972603;
                case ScheduleTypes.Weekly:
                    return 0.019230769230769232;
                case ScheduleTypes.Biweekly:
                    return 0.038461538461538464;
                case ScheduleTypes.Semimonthly:
                    return 0.041666666666666664;
                case ScheduleTypes.Quarterly:
                    return 0.25;
                case ScheduleTypes.Bimonthly:
                    return 0.16666666666666666;
                case ScheduleTypes.Biennially:
                    return 2.0;
                case ScheduleTypes.Semiannually:
                    return 0.5;
                case ScheduleTypes.Annually:
                    return 1.0;
                default:
                    throw new Exception("APR Interest schedule not supported for schedule " +
                                        scheduleType.ToString());
            }
        }

        // Names the modules and the API handler call.
        public static double GetDailyModifier(DailyInterestModifier dailyInterestModifier, DailyInterestModifier defaultModifier) { return GetDailyRateFactor(dailyInterestModifier, defaultModifier); }
        /// <summary>
        /// This overload returns the daily factor, while the three-argument overload below returns
        /// the per-period factor for a schedule.
        /// </summary>
        public static double GetDailyFactor(DailyInterestModifier dailyInterestModifier, DailyInterestModifier defaultModifier) { return GetDailyRateFactor(dailyInterestModifier, defaultModifier); }
        public static double GetDailyFactor(ScheduleTypes scheduleType, DailyInterestModifier dailyInterestModifier, DailyInterestModifier defaultModifier) { return GetPeriodRateFactor(scheduleType, dailyInterestModifier, defaultModifier); }
        /// <summary>
        /// Can return null, as GetCalculator does, for loan types without an engine.
        /// </summary>
        public static LoanCalculatorContext GetLoanCalculator(IPortfolioAccess portfolio, Loan loan) { return GetCalculator(portfolio, loan); }
        public static double GetPeriodInterestAmount(double amount, double rate, ScheduleTypes scheduleType, DailyInterestModifier dailyInterestModifier, int decimals, DailyInterestModifier defaultModifier) { return CalculatePeriodInterest(amount, rate, scheduleType, dailyInterestModifier, decimals, defaultModifier); }
        public static double GetAmortizedPaymentAmount(double principal, double rate, ScheduleTypes scheduleType, int paymentCount, DailyInterestModifier dailyInterestModifier, int decimals, DailyInterestModifier defaultModifier) { return CalculatePaymentAmount(principal, rate, scheduleType, paymentCount, dailyInterestModifier, decimals, defaultModifier); }

        // Names the statements, reports and the loan details panel call.
        public static LoanRecordSet GetAmortizationSchedule(IPortfolioAccess portfolio, Loan loan) { return BuildAmortizationSchedule(portfolio, loan); }
        /// <summary>
        /// Despite its name, it returns the projected amortization schedule from
        /// BuildAmortizationSchedule, not a calculator.
        /// </summary>
        public static LoanRecordSet CreateLoanCalculator(IPortfolioAccess portfolio, Loan loan) { return BuildAmortizationSchedule(portfolio, loan); }
        public static double GetYearsPerPeriod(ScheduleTypes scheduleType) { return GetPeriodYearFraction(scheduleType); }
        /// <summary>
        /// Returns the same year fraction as GetYearsPerPeriod.
        /// </summary>
        public static double BetaRatio(ScheduleTypes scheduleType) { return GetPeriodYearFraction(scheduleType); }
        public static double GetPeriodsPerDay(ScheduleTypes scheduleType) { return GetPeriodDayFactor(scheduleType); }
        /// <summary>
        /// Returns the same value as GetPeriodsPerDay.
        /// </summary>
        public static double AccrualBasis(ScheduleTypes scheduleType) { return GetPeriodDayFactor(scheduleType); }
        public static double GetDailyInterestFactor(DailyInterestModifier dailyInterestModifier, DailyInterestModifier defaultModifier) { return GetDailyRateFactor(dailyInterestModifier, defaultModifier); }
        public static double GetIntervalFactor(DailyInterestModifier dailyInterestModifier, DailyInterestModifier defaultModifier) { return GetDailyRateFactor(dailyInterestModifier, defaultModifier); }
        public static bool IsAmortizingLoan(Loan loan) { return IsAmortizing(loan); }

        /// <summary>
        /// True only for five loan types. Payday and ExplicitAmortization loans return false even
        /// though CreateCalculator gives them amortizing-style engines, and a null loan also
        /// returns false.
        /// </summary>
        public static bool IsAmortizing(Loan loan)
        {
            if (loan == null)
            {
                return false;
            }

            switch (loan.LoanType)
            {
                case LoanType.Amortized:
                case LoanType.AmortizedSuspense:
                case LoanType.AmortizedDailyInterest:
                case LoanType.Precomputed:
                case LoanType.FixedSchedule:
                    return true;
                default:
                    return false;
            }
        }

        public static void RecalculateAndSave(IPortfolioAccess portfolio, Loan loan)
        {
            // A loan type with no calculator makes CreateCalculator return null, and the loan is
            // written as it is.
            CreateCalculator(portfolio, loan)?.RecalculateAndStore(portfolio);
            // Write runs after the recalculation, so it sees the loan in its state after
            // RecalculateAndStore has finished.
            portfolio.Write(loan);
        }

        /// <summary>
        /// The loan calculated and saved, with its records (the daily transaction report reads its
        /// payments).
        /// </summary>
        public static LoanRecordSet Calculate(IPortfolioAccess portfolio, Loan loan)
        {
            RecalculateAndSave(portfolio, loan);
            // The record set is built only after the save, from the same portfolio and loan.
            return new LoanRecordSet(portfolio, loan);
        }
    }
}
