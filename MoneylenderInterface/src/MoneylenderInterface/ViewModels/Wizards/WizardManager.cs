/*
 * Runs modal wizards that create borrowers, lenders and four kinds of loan: amortized, line of
 * credit, informal and cash. Each loan wizard follows the same path. It starts from a template, or
 * from a copy of Common.currentSettings when none is given. A TransferTemplate or ConvertTemplate
 * overload copies that template into a backplane view model, and Common.ShowDialog shows it. Only
 * a true result reaches the matching WriteToLoan overload. That overload writes the Loan first,
 * then the records keyed by its LoanID, and calls calculateLoan last. The static type of the view
 * model picks the overload, so each loan kind has its own matched pair.
 */
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.Controls;
using MoneylenderInterface.NewLoan;
using MoneylenderInterface.BackplaneProcess;
using MoneylenderInterface.ViewModels.Wizards.BorrowerWizard;
using MoneylenderInterface.ViewModels.Wizards.LenderWizard;
using MoneylenderInterface.Views.Wizards;
using Evlatia.Scheduling;
using System;
using System.Windows;

namespace MoneylenderInterface.ViewModels.Wizards
{
    /// <summary>
    /// Holds no fields; every call works only on the access interface, view model and template it
    /// is handed, apart from reading Common.currentSettings for defaults.
    /// </summary>
    public static class WizardManager
    {
        #region Records

        #region Borrower

        /// <summary>
        /// Shows the borrower wizard; only on confirmation is the borrower tied to the current
        /// portfolio and saved. Returns false on cancel with nothing written.
        /// </summary>
        public static bool WizardCreateBorrower(IPortfolioAccess accessInterface, Borrower newBorrower, Window parentWindow)
        {
            // The custom values view model gets the borrower's ID as it stands before the dialog,
            // while Save below reads BorrowerID again after Write, so both calls see the same
            // value only if Write leaves it alone.
            BorrowerWizardVM borrowerData = new(newBorrower)
            {
                Customs = new CustomValuesVM(accessInterface, RecordID.Borrower, newBorrower.BorrowerID)
            };

            // ShowDialog returns a nullable bool, so comparing with true treats both false and
            // null as a cancel.
            if (Common.ShowDialog(() => new MainWizardWindow(), borrowerData, parentWindow) == true)
            {
                accessInterface.Write(newBorrower);
                // Custom values are saved after the borrower, keyed by its ID.
                borrowerData.Customs.Save(newBorrower.BorrowerID);

                // The method catches nothing, so an exception from Write or Save propagates to the
                // caller before true is returned.
                return true;
            }
            else
                return false;
        }

        #endregion Borrower

        #region Lender
        /// <summary>
        /// Same flow as the borrower wizard: nothing is written unless the dialog returns true.
        /// </summary>
        public static bool WizardCreateLender(IPortfolioAccess accessInterface, Lender newLender, Window parentWindow)
        {
            // Custom values are keyed by RecordID.Lender here, so lender and borrower custom
            // fields stay in separate sets even when IDs are compared.
            LenderWizardVM lenderData = new(newLender)
            {
                Customs = new CustomValuesVM(accessInterface, RecordID.Lender, newLender.LenderID)
            };

            if (Common.ShowDialog(() => new MainWizardWindow(), lenderData, parentWindow) == true)
            {
                // The lender is written before its custom values so that Save runs against an
                // existing record.
                accessInterface.Write(newLender);
                // The lender ID is read again after Write, matching the borrower flow.
                lenderData.Customs.Save(newLender.LenderID);

                return true;
            }
            else
                return false;
        }
        #endregion Lender
        #endregion Records

        #region Loans
        /// <summary>
        /// Shows the amortized loan wizard and writes the loan only when the dialog returns true.
        /// Returns the new loan's ID, or Guid.Empty when the user cancels.
        /// </summary>
        public static Guid WizardCreateLoanStandard(IPortfolioAccess accessInterface, Window parentWindow, NewLoanTemplate? template = null)
        {
            // Without a template the defaults are copied from the portfolio's current saved
            // settings into a new template.
            if (template == null)
            {
                // Only this local variable is replaced; a caller that passed null still holds null
                // afterwards.
                template = new NewLoanTemplate();
                // A template passed in by the caller is not copied, and TransferTemplate only
                // reads from it, so it comes back unchanged.
                Evlatia.Common.CopyProperties(Common.currentSettings, template);
            }

            // The view model is built before the template is applied, so TransferTemplate
            // overwrites any constructor defaults for the properties it copies.
            BackplaneAmortized newLoanVM = new(accessInterface, false);

            // The overload is chosen at compile time by the static type BackplaneAmortized.
            TransferTemplate(newLoanVM, template);

            // The window is passed as a factory, so ShowDialog creates it; on true the values
            // edited in the wizard go straight into WriteToLoan.
            if (Common.ShowDialog(() => new MultistepWindow { Title = "New Amortized Loan" }, newLoanVM, parentWindow) == true)
                return WriteToLoan(accessInterface, newLoanVM);
            else
                return Guid.Empty;
        }


        /// <summary>
        /// Copies the Amortized group of settings into the view model. Dates such as the open date
        /// and first payment are not touched here, so they keep whatever the view model's
        /// constructor set.
        /// </summary>
        public static void TransferTemplate(BackplaneAmortized destination, NewLoanTemplate source)
        {
            destination.PrincipalAmount = source.AmortizedPrincipalAmount;
            destination.PointsPaid = source.AmortizedPointsPaid;
            destination.UsePortfolioGrace = source.AmortizedUsePortfolioGrace;
            destination.LateFeeAmount = source.AmortizedLateFeeAmount;
            destination.ChargeLateFee = source.AmortizedChargeLateFee;
            // GracePeriod is always copied, but WriteToLoan stores it only when UsePortfolioGrace
            // is false.
            destination.GracePeriod = source.AmortizedDefaultGrace;
            // The interest modifier is not taken from the template; every amortized wizard starts
            // at DailyInterestModifier.Default, and WriteToLoan copies it onto the Loan.
            destination.InterestModifier = DailyInterestModifier.Default;

            destination.LateFeeType = source.AmortizedLateFeeType;
            // The settings store compound interest while the view model stores the opposite,
            // simple interest, so the flag is inverted.
            destination.SimpleInterest = !source.AmortizedCompoundInterest;

            // The rate is not written into a record here or in WriteToLoan; WriteToLoan uses
            // whatever interest setting the view model builds from its properties.
            destination.InterestRate = source.AmortizedInterestRate;
            // Interest and payments share one schedule type by default; the chosen
            // ScheduleSelection decides below whether interest is daily, separate or paid with
            // payments.
            destination.InterestSchedule = destination.PaymentSchedule = source.AmortizedPaymentSchedule;

            // PaymentCount becomes the payment setting's OccurrenceCount in WriteToLoan, so it
            // bounds how many scheduled payments the loan gets.
            destination.PaymentCount = source.AmortizedPaymentCount;
            // The regular payment is a fixed amount; WriteToLoan pairs it with
            // PaymentMode.FixedAmount.
            destination.PaymentAmount = source.AmortizedRegularPayment;

            // Daily interest takes precedence over a separate interest schedule when the saved
            // settings turn on both.
            if (source.AmortizedDailyInterest)
                destination.ScheduleSelection = InterestScheduleSelection.Daily;
            else if (source.AmortizedInterestSeparate)
                destination.ScheduleSelection = InterestScheduleSelection.Separate;
            else
                destination.ScheduleSelection = InterestScheduleSelection.Payment;
        }
        /// <summary>
        /// Writes eight kinds of record in order: Loan, borrower link, lender link, interest,
        /// payment, principal and an optional late fee, then calculateLoan. GracePeriod is stored
        /// as int.MinValue whenever the portfolio grace is used. For example, with
        /// UsePortfolioGrace true and GracePeriod 10, int.MinValue is stored and the 10 is dropped.
        /// LoanType depends on ScheduleSelection. Daily gives AmortizedDailyInterest, while
        /// Separate and Payment both give Amortized.
        /// </summary>
        public static Guid WriteToLoan(IPortfolioAccess accessInterface, BackplaneAmortized inVM)
        {
            // CompoundingInterest inverts SimpleInterest again, undoing the inversion in
            // TransferTemplate. For example, AmortizedCompoundInterest true gives SimpleInterest
            // false, and that gives CompoundingInterest true.
            Loan newLoan = new Loan()
            {
                AccountNumber = inVM.AccountNumber,
                Closed = inVM.IsApplication ? LoanClosedStatuses.Application : LoanClosedStatuses.Open,
                ClosedDate = DateTime.MinValue,
                CompoundingInterest = !inVM.SimpleInterest,
                DailyInterestModifier = inVM.InterestModifier,
                OriginationDate = inVM.OpenDate,
                OwnershipDate = inVM.OpenDate,
                GracePeriod = inVM.UsePortfolioGrace ? int.MinValue : inVM.GracePeriod,
                LoanType = inVM.ScheduleSelection == InterestScheduleSelection.Daily ? LoanType.AmortizedDailyInterest : LoanType.Amortized,
                PointsPaid = inVM.PointsPaid
            };

            // The loan is written first so that its ID is set for every setting record below,
            // which all point back to it through LoanID.
            accessInterface.Write(newLoan);

            // The primary borrower spans from DateTime.MinValue to DateTime.MaxValue so the link
            // holds over the loan's whole life and always receives statements.
            accessInterface.Write(new LoanBorrowerSetting()
            {
                DateBeginning = DateTime.MinValue,
                DateEnding = DateTime.MaxValue,
                BorrowerID = inVM.SelectedBorrower.BorrowerID,
                IsPrimary = true,
                LoanID = newLoan.LoanID
            });

            // SelectedBorrower above and SelectedLender here are dereferenced without a check, so
            // the wizard must have both chosen before the dialog returns true.
            accessInterface.Write(new LoanLenderSetting()
            {
                OwnershipRatio = 1.0, //All of the loan goes to the primary lender
                InterestBegins = DateTime.MinValue,
                InterestEnds = DateTime.MaxValue,
                IsServicingLender = true,
                LenderID = inVM.SelectedLender.LenderID,
                LoanID = newLoan.LoanID
            });

            // The view model's interest setting is reused and its loan ID, payment flag and first
            // instance are overwritten before it is written, so the object it hands back is
            // changed in place.
            LoanInterestSetting interestSettings = inVM.ReadOnlyInterestSetting;
            // The loan ID is set only now, because newLoan has just been written.
            interestSettings.LoanID = newLoan.LoanID;
            // The interest follows the payment schedule only for the Payment selection. For
            // example, Daily or Separate both give false here.
            interestSettings.FollowPaymentSchedule = inVM.ScheduleSelection == InterestScheduleSelection.Payment;
            // Only a separate interest schedule keeps the first instance chosen in the wizard; for
            // daily or with-payment interest the schedule starts on the open date.
            interestSettings.FirstInstance = inVM.ScheduleSelection == InterestScheduleSelection.Separate ? interestSettings.FirstInstance : inVM.OpenDate;
            // This writes the same object the view model hands out, with the three fields changed
            // above.
            accessInterface.Write(interestSettings);

            // The schedule starts at the wizard's first payment date. It carries
            // ScheduleEndTypes.OccurrenceCount together with PaymentCount, so 12 monthly payments
            // give an OccurrenceCount of 12 on the payment schedule type.
            LoanPaymentSetting paymentSettings = new()
            {
                FirstInstance = inVM.FirstPayment,
                ScheduleType = inVM.PaymentSchedule,
                OccurrenceCount = inVM.PaymentCount,
                Description = "",
                PaymentMode = PaymentMode.FixedAmount,
                NoEnd = ScheduleEndTypes.OccurrenceCount,
                PaymentAmount = inVM.PaymentAmount,
                LoanID = newLoan.LoanID
            };

            // The payment setting is written before the principal record; calculateLoan runs only
            // after all of them exist.
            accessInterface.Write(paymentSettings);

            // The whole principal is entered as one disbursement on the open date, not on the
            // first payment date.
            accessInterface.Write(new LoanPrincipalSetting()
            {
                DatePaid = inVM.OpenDate,
                Description = "Loan Disbursed",
                LoanID = newLoan.LoanID,
                PrincipalAmount = inVM.PrincipalAmount,
                ShouldDisburse = true
            });

            // A late fee record is written only when the wizard asked for late fees; with none the
            // loan carries no late fee setting.
            if (inVM.ChargeLateFee)
                accessInterface.Write(new LoanLateFeeSetting()
                {
                    EffectiveDate = DateTime.MinValue,
                    FeeAmount = inVM.LateFeeAmount,
                    FeeType = inVM.LateFeeType,
                    LoanID = newLoan.LoanID
                });

            // Recalculation runs last, after every schedule and setting record for the loan
            // exists, so it sees the complete set of terms.
            accessInterface.calculateLoan(newLoan.LoanID);

            // A cancelled dialog never reaches here, so callers can tell a created loan by a
            // return value other than Guid.Empty.
            return newLoan.LoanID;
        }

        /// <summary>
        /// Follows the same steps as the amortized wizard, with BackplaneRevolving choosing the
        /// revolving overloads.
        /// </summary>
        public static Guid WizardCreateLoanRevolving(IPortfolioAccess accessInterface, Window parentWindow, NewLoanTemplate? template = null)
        {
            if (template == null)
            {
                template = new NewLoanTemplate();
                // Defaults come from the Line group of the current settings, copied into a fresh
                // template.
                Evlatia.Common.CopyProperties(Common.currentSettings, template);
            }

            BackplaneRevolving newLoanVM = new(accessInterface, false);
            // The overload taking BackplaneRevolving reads only the Line group of the template.
            TransferTemplate(newLoanVM, template);

            // A cancel returns Guid.Empty with nothing written.
            if (Common.ShowDialog(() => new MultistepWindow { Title = "New Line of Credit" }, newLoanVM, parentWindow) == true)
                return WriteToLoan(accessInterface, newLoanVM);
            else
                return Guid.Empty;
        }
        /// <summary>
        /// Copies the Line group of settings into the view model; no dates are set, so OpenDate and
        /// DrawDate keep their constructor values unless the wizard changes them.
        /// </summary>
        public static void TransferTemplate(BackplaneRevolving destination, NewLoanTemplate source)
        {
            destination.CreditLimit = source.LineDefaultLimit;
            destination.InterestRate = source.LineInterestRate;
            destination.UseDailyInterest = source.LineUseDailyInterest;
            destination.MinimumInterest = source.LineMinimumCharge;
            destination.NoInterestIfPaid = source.LineNoInterestIfPaid;

            destination.CycleSchedule = source.LineDefaultRevolvingCycle;
            // BasedOnInterest later chooses the payment mode: true gives InterestIsAmountDue,
            // false gives FixedAmount with FixedPaymentAmount.
            destination.BasedOnInterest = source.LinePaymentFromInterest;
            destination.FixedPaymentAmount = source.LineFixedPayment;
            destination.FixedAdditional = source.LineAdditionalPayment;

            // An initial draw of zero makes WriteToLoan skip the opening draw record.
            destination.InitialDraw = source.LineFirstDraw;

            destination.UsePortfolioGrace = source.LineUsePortfolioGrace;
            destination.GracePeriod = source.LineDefaultGrace;

            destination.ChargeLateFee = source.LineChargeLateFee;
            destination.LateFeeType = source.LineLateFeeType;
            destination.LateFeeAmount = source.LineLateFeeAmount;
        }
        /// <summary>
        /// Lines of credit never compound interest, always use the default daily modifier and
        /// record zero points. LoanType is LineOfCreditDaily when daily interest is on and
        /// LineOfCreditADB otherwise, and CreditLimit is carried onto the Loan.
        /// </summary>
        public static Guid WriteToLoan(IPortfolioAccess accessInterface, BackplaneRevolving inVM)
        {
            Loan newLoan = new Loan()
            {
                AccountNumber = inVM.AccountNumber,
                Closed = inVM.IsApplication ? LoanClosedStatuses.Application : LoanClosedStatuses.Open,
                ClosedDate = DateTime.MinValue,
                CompoundingInterest = false,
                DailyInterestModifier = DailyInterestModifier.Default,
                OriginationDate = inVM.OpenDate,
                OwnershipDate = inVM.OpenDate,
                GracePeriod = inVM.UsePortfolioGrace ? int.MinValue : inVM.GracePeriod,
                LoanType = inVM.UseDailyInterest ? LoanType.LineOfCreditDaily : LoanType.LineOfCreditADB,
                PointsPaid = 0,
                CreditLimit = inVM.CreditLimit
            };

            // Written first so every setting below can point to newLoan.LoanID.
            accessInterface.Write(newLoan);

            accessInterface.Write(new LoanBorrowerSetting()
            {
                DateBeginning = DateTime.MinValue,
                DateEnding = DateTime.MaxValue,
                BorrowerID = inVM.SelectedBorrower.BorrowerID,
                IsPrimary = true,
                LoanID = newLoan.LoanID
            });

            accessInterface.Write(new LoanLenderSetting()
            {
                OwnershipRatio = 1.0, //All of the loan goes to the primary lender
                InterestBegins = DateTime.MinValue,
                InterestEnds = DateTime.MaxValue,
                IsServicingLender = true,
                LenderID = inVM.SelectedLender.LenderID,
                LoanID = newLoan.LoanID
            });

            // Interest is charged on the cycle schedule from the open date with no end. The
            // minimum charge and the skip-if-paid-in-full flag come from the wizard.
            accessInterface.Write(new LoanInterestSetting()
            {
                FirstInstance = inVM.OpenDate,
                InterestType = LoanInterestTypes.AnnualRate,
                LoanID = newLoan.LoanID,
                NoEnd = ScheduleEndTypes.NoEnd,
                LastInstance = DateTime.MaxValue,
                MinimumCharge = inVM.MinimumInterest,
                Rate = inVM.InterestRate,
                ScheduleType = inVM.CycleSchedule,
                SkipIfPaidInFull = inVM.NoInterestIfPaid
            });

            // Payments share the cycle schedule with interest and run with no end; FirstInstance
            // starts at the open date only so that occurrences can be generated below.
            LoanPaymentSetting paymentSettings = new()
            {
                Description = "",
                FirstInstance = inVM.OpenDate,
                LastInstance = DateTime.MaxValue,
                NoEnd = ScheduleEndTypes.NoEnd,
                PaymentAmount = inVM.FixedPaymentAmount,
                FixedAdditional = inVM.FixedAdditional,
                ScheduleType = inVM.CycleSchedule,
                PaymentMode = inVM.BasedOnInterest ? PaymentMode.InterestIsAmountDue : PaymentMode.FixedAmount,
                LoanID = newLoan.LoanID
            };

            // The payment schedule is seeded at the open date and then moved to its second
            // generated instance, so the first payment falls one cycle after opening rather than
            // on the open date itself. This needs at least two instance dates from the schedule;
            // with fewer the index throws.
            paymentSettings.FirstInstance = ScheduleManager.GetOccurrences(paymentSettings, inVM.OpenDate.AddYears(ScheduleManager.OpenEndYears))[1];

            // Written only after FirstInstance has been moved to the second occurrence.
            accessInterface.Write(paymentSettings);

            // An opening draw record is written only for a nonzero initial draw, dated by the draw
            // date rather than the open date.
            if (inVM.InitialDraw != 0)
            {
                // The draw is dated by DrawDate, which can differ from the open date used for
                // interest and payments.
                accessInterface.Write(new LoanPrincipalSetting()
                {
                    DatePaid = inVM.DrawDate,
                    Description = "Opening Draw",
                    LoanID = newLoan.LoanID,
                    PrincipalAmount = inVM.InitialDraw,
                    ShouldDisburse = true
                });
            }

            // The late fee applies from DateTime.MinValue, so it covers the loan's whole life.
            if (inVM.ChargeLateFee)
                accessInterface.Write(new LoanLateFeeSetting()
                {
                    EffectiveDate = DateTime.MinValue,
                    FeeAmount = inVM.LateFeeAmount,
                    FeeType = inVM.LateFeeType,
                    LoanID = newLoan.LoanID
                });

            // Recalculation runs after the optional draw and late fee records, so it sees them
            // when present.
            accessInterface.calculateLoan(newLoan.LoanID);

            return newLoan.LoanID;
        }

        /// <summary>
        /// Follows the same steps as the other loan wizards, with BackplaneInformal choosing the
        /// informal overloads.
        /// </summary>
        public static Guid WizardCreateLoanInformal(IPortfolioAccess accessInterface, Window parentWindow, NewLoanTemplate? template = null)
        {
            if (template == null)
            {
                template = new NewLoanTemplate();
                Evlatia.Common.CopyProperties(Common.currentSettings, template);
            }

            BackplaneInformal newLoanVM = new(accessInterface, false);
            TransferTemplate(newLoanVM, template);

            if (Common.ShowDialog(() => new MultistepWindow { Title = "New Informal Loan" }, newLoanVM, parentWindow) == true)
                return WriteToLoan(accessInterface, newLoanVM);
            else
                return Guid.Empty;
        }
        /// <summary>
        /// Only amount, rate, daily interest and interest schedule come from the template; informal
        /// loans have no grace, late fee or payment fields here.
        /// </summary>
        public static void TransferTemplate(BackplaneInformal destination, NewLoanTemplate source)
        {
            destination.LoanAmount = source.InformalAmount;
            destination.InterestRate = source.InformalRate;
            // This flag goes onto the Loan as UsesDailyInterest rather than into an interest
            // record.
            destination.UseDailyInterest = source.InformalDailyInterest;

            destination.InterestSchedule = source.InformalSchedule;
            // Informal loans always start today, whatever the template holds.
            destination.LoanDate = DateTime.Today;
        }
        /// <summary>
        /// Informal loans always store GracePeriod as int.MinValue, the same value the other loan
        /// kinds store when the portfolio grace is used. The Loan has type Informal and zero
        /// points. No payment schedule or late fee record is written, so only the optional interest
        /// record and the funding record describe the terms.
        /// </summary>
        public static Guid WriteToLoan(IPortfolioAccess accessInterface, BackplaneInformal inVM)
        {
            Loan newLoan = new Loan()
            {
                AccountNumber = inVM.AccountNumber,
                Closed = inVM.IsApplication ? LoanClosedStatuses.Application : LoanClosedStatuses.Open,
                ClosedDate = DateTime.MinValue,
                CompoundingInterest = false,
                DailyInterestModifier = DailyInterestModifier.Default,
                UsesDailyInterest = inVM.UseDailyInterest,
                OriginationDate = inVM.LoanDate,
                OwnershipDate = inVM.LoanDate,
                GracePeriod = int.MinValue,
                LoanType = LoanType.Informal,
                PointsPaid = 0
            };

            // Written first so the borrower, lender, interest and principal records can use its
            // ID.
            accessInterface.Write(newLoan);

            accessInterface.Write(new LoanBorrowerSetting()
            {
                DateBeginning = DateTime.MinValue,
                DateEnding = DateTime.MaxValue,
                BorrowerID = inVM.SelectedBorrower.BorrowerID,
                IsPrimary = true,
                LoanID = newLoan.LoanID
            });

            accessInterface.Write(new LoanLenderSetting()
            {
                OwnershipRatio = 1.0, //All of the loan goes to the primary lender
                InterestBegins = DateTime.MinValue,
                InterestEnds = DateTime.MaxValue,
                IsServicingLender = true,
                LenderID = inVM.SelectedLender.LenderID,
                LoanID = newLoan.LoanID
            });

            // An interest schedule is written only for a positive rate; a zero rate leaves the
            // loan interest free with no interest record.
            if (inVM.InterestRate > 0)
            {
                // Interest runs on its own schedule from the loan date with no end and no minimum,
                // and it never follows payments, because no payment schedule is written.
                accessInterface.Write(new LoanInterestSetting()
                {
                    FirstInstance = inVM.LoanDate,
                    InterestType = LoanInterestTypes.AnnualRate,
                    LoanID = newLoan.LoanID,
                    NoEnd = ScheduleEndTypes.NoEnd,
                    LastInstance = DateTime.MaxValue,
                    MinimumCharge = 0,
                    Rate = inVM.InterestRate,
                    ScheduleType = inVM.InterestSchedule,
                    SkipIfPaidInFull = false,
                    FollowPaymentSchedule = false
                });
            }

            // The full loan amount is funded on the loan date, which TransferTemplate set to today
            // unless the wizard changed it.
            accessInterface.Write(new LoanPrincipalSetting()
            {
                DatePaid = inVM.LoanDate,
                Description = "Loan Funded",
                LoanID = newLoan.LoanID,
                PrincipalAmount = inVM.LoanAmount,
                ShouldDisburse = true
            });

            // With a zero rate, recalculation sees only the funding record plus the borrower and
            // lender links.
            accessInterface.calculateLoan(newLoan.LoanID);

            return newLoan.LoanID;
        }
        /// <summary>
        /// Follows the same steps as the other loan wizards, but fills the view model through
        /// ConvertTemplate.
        /// </summary>
        public static Guid WizardCreateLoanCash(IPortfolioAccess accessInterface, Window parentWindow, NewLoanTemplate? template = null)
        {
            if (template == null)
            {
                template = new NewLoanTemplate();
                Evlatia.Common.CopyProperties(Common.currentSettings, template);
            }

            BackplaneCash newLoanVM = new(accessInterface, false);
            // ConvertTemplate is the cash counterpart of the TransferTemplate overloads.
            ConvertTemplate(newLoanVM, template);

            if (Common.ShowDialog(() => new MultistepWindow { Title = "New Cash/Title Loan" }, newLoanVM, parentWindow) == true)
                return WriteToLoan(accessInterface, newLoanVM);
            else
                return Guid.Empty;
        }
        /// <summary>
        /// Opening and first payment both default to today, so the first payment falls on the open
        /// date unless changed in the wizard.
        /// </summary>
        public static void ConvertTemplate(BackplaneCash destination, NewLoanTemplate source)
        {
            destination.OpenDate = DateTime.Today;
            destination.PrincipalAmount = source.CashAmount;
            destination.FirstPayment = DateTime.Today;
            destination.PaymentCount = source.CashPaymentCount;
            // One schedule type drives both payments and, in WriteToLoan, interest.
            destination.PaymentSchedule = source.CashSchedule;

            destination.UsePortfolioGrace = source.CashUsePortfolioGrace;
            // Stored only when UsePortfolioGrace is false, as with the other loan kinds.
            destination.GracePeriod = source.CashDefaultGrace;

            destination.ChargeLateFee = source.CashChargeLateFee;
            destination.LateFeeType = source.CashLateFeeType;
            destination.LateFeeAmount = source.CashLateFeeAmount;

            destination.InterestRate = source.CashRate;
            // The rate type is passed through to the interest record's InterestType, unlike the
            // other loan kinds, which fix it to AnnualRate.
            destination.InterestType = source.CashRateType;

            // The template's loan type becomes the Loan's LoanType unchanged in WriteToLoan.
            destination.CashLoanEngine = source.CashLoanType;
        }
        /// <summary>
        /// Cash loans never compound, never use daily interest, record zero points and take their
        /// LoanType from CashLoanEngine. The principal record is written before the payment
        /// schedule here, unlike the amortized order, but both come before calculateLoan. The
        /// payment amount is not set from the template, so it comes from the wizard.
        /// </summary>
        public static Guid WriteToLoan(IPortfolioAccess accessInterface, BackplaneCash inVM)
        {
            Loan newLoan = new Loan()
            {
                AccountNumber = inVM.AccountNumber,
                Closed = inVM.IsApplication ? LoanClosedStatuses.Application : LoanClosedStatuses.Open,
                ClosedDate = DateTime.MinValue,
                CompoundingInterest = false,
                DailyInterestModifier = DailyInterestModifier.Default,
                UsesDailyInterest = false,
                OriginationDate = inVM.OpenDate,
                OwnershipDate = inVM.OpenDate,
                GracePeriod = inVM.UsePortfolioGrace ? int.MinValue : inVM.GracePeriod,
                LoanType = inVM.CashLoanEngine,
                PointsPaid = 0
            };

            // Written first so every record below can take newLoan.LoanID.
            accessInterface.Write(newLoan);

            accessInterface.Write(new LoanBorrowerSetting()
            {
                DateBeginning = DateTime.MinValue,
                DateEnding = DateTime.MaxValue,
                BorrowerID = inVM.SelectedBorrower.BorrowerID,
                IsPrimary = true,
                LoanID = newLoan.LoanID
            });

            accessInterface.Write(new LoanLenderSetting()
            {
                OwnershipRatio = 1.0, //All of the loan goes to the primary lender
                InterestBegins = DateTime.MinValue,
                InterestEnds = DateTime.MaxValue,
                IsServicingLender = true,
                LenderID = inVM.SelectedLender.LenderID,
                LoanID = newLoan.LoanID
            });

            // As with informal loans, a zero rate writes no interest record; otherwise interest is
            // paid with each payment on the payment schedule.
            if (inVM.InterestRate > 0)
            {
                // Interest uses the payment schedule type and follows the payment schedule from
                // the open date. A zero rate skips this record, so the loan carries no interest
                // setting.
                accessInterface.Write(new LoanInterestSetting()
                {
                    ScheduleType = inVM.PaymentSchedule,
                    Rate = inVM.InterestRate,
                    FollowPaymentSchedule = true,
                    MinimumCharge = 0,
                    InterestType = inVM.InterestType,
                    NoEnd = ScheduleEndTypes.NoEnd,
                    SkipIfPaidInFull = false,
                    FirstInstance = inVM.OpenDate,
                    LoanID = newLoan.LoanID
                });
            }

            // The principal is funded on the open date, which ConvertTemplate set to today unless
            // the wizard changed it.
            accessInterface.Write(new LoanPrincipalSetting()
            {
                DatePaid = inVM.OpenDate,
                Description = "Loan Funded",
                LoanID = newLoan.LoanID,
                PrincipalAmount = inVM.PrincipalAmount,
                ShouldDisburse = true
            });

            // A fixed payment of PaymentAmount repeats on the payment schedule from FirstPayment.
            // OccurrenceCount comes from PaymentCount, so 6 payments give 6 occurrences.
            LoanPaymentSetting paymentSettings = new()
            {
                Description = "Regular Payment",
                FixedAdditional = 0,
                FirstInstance = inVM.FirstPayment,
                PaymentMode = PaymentMode.FixedAmount,
                NoEnd = ScheduleEndTypes.OccurrenceCount,
                PaymentAmount = inVM.PaymentAmount,
                OccurrenceCount = inVM.PaymentCount,
                ScheduleType = inVM.PaymentSchedule,
                LoanID = newLoan.LoanID
            };

            // Written before the optional late fee and the recalculation.
            accessInterface.Write(paymentSettings);

            // The late fee applies from DateTime.MinValue, covering the loan's whole life.
            if (inVM.ChargeLateFee)
                accessInterface.Write(new LoanLateFeeSetting()
                {
                    EffectiveDate = DateTime.MinValue,
                    FeeAmount = inVM.LateFeeAmount,
                    FeeType = inVM.LateFeeType,
                    LoanID = newLoan.LoanID
                });

            // Runs after the payment and any late fee record exist, so it sees the full set of
            // terms.
            accessInterface.calculateLoan(newLoan.LoanID);

            // Reached only on a confirmed dialog; a cancel returned Guid.Empty earlier.
            return newLoan.LoanID;
        }
        #endregion Loans

        #region Other names
        // The callers name the wizards in several ways; each name runs the wizard above.
        public static bool NewBorrower(IPortfolioAccess accessInterface, Borrower newBorrower, Window parentWindow) => WizardCreateBorrower(accessInterface, newBorrower, parentWindow);
        /// <summary>
        /// Identical to NewBorrower.
        /// </summary>
        public static bool NewBorrowerWizard(IPortfolioAccess accessInterface, Borrower newBorrower, Window parentWindow) => WizardCreateBorrower(accessInterface, newBorrower, parentWindow);
        /// <summary>
        /// Runs the create wizard on the given borrower, so confirming writes it through the same
        /// path and saves its custom values under its existing ID.
        /// </summary>
        public static bool EditBorrower(IPortfolioAccess accessInterface, Borrower borrower, Window parentWindow) => WizardCreateBorrower(accessInterface, borrower, parentWindow);
        public static bool NewLender(IPortfolioAccess accessInterface, Lender newLender, Window parentWindow) => WizardCreateLender(accessInterface, newLender, parentWindow);
        public static bool NewLenderWizard(IPortfolioAccess accessInterface, Lender newLender, Window parentWindow) => WizardCreateLender(accessInterface, newLender, parentWindow);
        /// <summary>
        /// Returns false on cancel, like the other lender names, with nothing saved.
        /// </summary>
        public static bool CreateAndSaveLender(IPortfolioAccess accessInterface, Lender lender, Window parentWindow) => WizardCreateLender(accessInterface, lender, parentWindow);

        /// <summary>
        /// Unlike WizardCreateLoanStandard, these names give template no default, so callers must
        /// pass a value, which may be null.
        /// </summary>
        public static Guid createStandardLoanApplicationWizard(IPortfolioAccess accessInterface, Window parentWindow, NewLoanTemplate? template) => WizardCreateLoanStandard(accessInterface, parentWindow, template);
        public static Guid CreateAmortizedLoan(IPortfolioAccess accessInterface, Window parentWindow, NewLoanTemplate? template) => WizardCreateLoanStandard(accessInterface, parentWindow, template);
        public static Guid NewAmortizedLoanWizard(IPortfolioAccess accessInterface, Window parentWindow, NewLoanTemplate? template) => WizardCreateLoanStandard(accessInterface, parentWindow, template);
        /// <summary>
        /// A null template makes the revolving wizard fall back to the current settings.
        /// </summary>
        public static Guid createLocLoan(IPortfolioAccess accessInterface, Window parentWindow, NewLoanTemplate? template) => WizardCreateLoanRevolving(accessInterface, parentWindow, template);
        public static Guid CreateLineOfCreditLoan(IPortfolioAccess accessInterface, Window parentWindow, NewLoanTemplate? template) => WizardCreateLoanRevolving(accessInterface, parentWindow, template);
        public static Guid NewLineOfCreditWizard(IPortfolioAccess accessInterface, Window parentWindow, NewLoanTemplate? template) => WizardCreateLoanRevolving(accessInterface, parentWindow, template);
        /// <summary>
        /// Both this and CreateInformalLoan below exist and differ only in case; each reaches the
        /// same wizard.
        /// </summary>
        public static Guid createInformalLoan(IPortfolioAccess accessInterface, Window parentWindow, NewLoanTemplate? template) => WizardCreateLoanInformal(accessInterface, parentWindow, template);
        public static Guid CreateInformalLoan(IPortfolioAccess accessInterface, Window parentWindow, NewLoanTemplate? template) => WizardCreateLoanInformal(accessInterface, parentWindow, template);
        public static Guid NewInformalLoanWizard(IPortfolioAccess accessInterface, Window parentWindow, NewLoanTemplate? template) => WizardCreateLoanInformal(accessInterface, parentWindow, template);
        /// <summary>
        /// The cash wizard fills its view model through ConvertTemplate instead of a
        /// TransferTemplate overload.
        /// </summary>
        public static Guid createCashLoan(IPortfolioAccess accessInterface, Window parentWindow, NewLoanTemplate? template) => WizardCreateLoanCash(accessInterface, parentWindow, template);
        /// <summary>
        /// Runs the cash loan wizard, like the other two cash names.
        /// </summary>
        public static Guid CreatePaydayLoan(IPortfolioAccess accessInterface, Window parentWindow, NewLoanTemplate? template) => WizardCreateLoanCash(accessInterface, parentWindow, template);
        public static Guid NewCashAdvanceWizard(IPortfolioAccess accessInterface, Window parentWindow, NewLoanTemplate? template) => WizardCreateLoanCash(accessInterface, parentWindow, template);
        #endregion Other names
    }
}
