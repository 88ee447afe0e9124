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
            BorrowerWizardVM borrowerData = new(newBorrower)
            {
                Customs = new CustomValuesVM(accessInterface, RecordID.Borrower, newBorrower.ID)
            };

            if (new MainWizardWindow()
            {
                DataContext = borrowerData,
                Owner = parentWindow
            }.ShowDialog() == true)
            {
                // The portfolio ID is set before writing so the borrower belongs to the open
                // portfolio.
                newBorrower.PortfolioID = accessInterface.PortfolioSettings.ID;
                accessInterface.Write(newBorrower);
                // Custom values are saved after the borrower, keyed by its ID.
                borrowerData.Customs.SaveValues(newBorrower.ID);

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
            LenderWizardVM lenderData = new(newLender)
            {
                Customs = new CustomValuesVM(accessInterface, RecordID.Lender, newLender.ID)
            };

            if (new MainWizardWindow()
            {
                DataContext = lenderData,
                Owner = parentWindow
            }.ShowDialog() == true)
            {
                newLender.PortfolioID = accessInterface.PortfolioSettings.ID;
                accessInterface.Write(newLender);
                lenderData.Customs.SaveValues(newLender.ID);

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
                template = new NewLoanTemplate();
                Evlatia.Common.CopyProperties(Common.currentSettings, template);
            }

            BackplaneAmortized newLoanVM = new(accessInterface, false);

            TransferTemplate(newLoanVM, template);

            if (new MultistepWindow
            {
                DataContext = newLoanVM,
                Title = "New Amortized Loan",
                Owner = parentWindow
            }.ShowDialog() == true)
                return WriteToLoan(accessInterface, newLoanVM);
            else
                return Guid.Empty;
        }


        public static void TransferTemplate(BackplaneAmortized destination, NewLoanTemplate source)
        {
            destination.PrincipalAmount = source.AmortizedPrincipal;
            destination.PointsPaid = source.AmortizedPoints;
            destination.UsePortfolioGrace = source.AmortizedUsePortfolioGrace;
            destination.LateFeeAmount = source.AmortizedLateFeeAmount;
            destination.ChargeLateFee = source.AmortizedChargeLateFee;
            destination.GracePeriod = source.AmortizedGracePeriod;
            destination.InterestModifier = DailyInterestModifier.None;

            destination.LateFeeType = source.AmortizedLateFeeType;
            // The settings store compound interest while the view model stores the opposite,
            // simple interest, so the flag is inverted.
            destination.SimpleInterest = !source.AmortizedCompoundInterest;

            destination.InterestRate = source.AmortizedInterestRate;
            // Interest and payments share one schedule type by default; the chosen
            // ScheduleSelection decides below whether interest is daily, separate or paid with
            // payments.
            destination.InterestSchedule = destination.PaymentSchedule = source.AmortizedSchedule;

            destination.PaymentCount = source.AmortizedPaymentCount;
            destination.PaymentAmount = source.AmortizedPaymentAmount;

            // Daily interest takes precedence over a separate interest schedule when the saved
            // settings turn on both.
            if (source.AmortizedDailyInterest)
                destination.ScheduleSelection = InterestScheduleSelection.Daily;
            else if (source.AmortizedSeparateInterestSchedule)
                destination.ScheduleSelection = InterestScheduleSelection.Separate;
            else
                destination.ScheduleSelection = InterestScheduleSelection.Payment;
        }
        public static Guid WriteToLoan(IPortfolioAccess accessInterface, BackplaneAmortized inVM)
        {
            Loan newLoan = new Loan()
            {
                AccountNumber = inVM.AccountNumber,
                ClosedStatus = inVM.IsApplication ? LoanClosedStatuses.Application : LoanClosedStatuses.Current,
                ClosedDate = DateTime.MinValue,
                CompoundInterest = !inVM.SimpleInterest,
                InterestModifier = inVM.InterestModifier,
                OpenDate = inVM.OpenDate,
                FundedDate = inVM.OpenDate,
                GracePeriod = inVM.UsePortfolioGrace ? int.MinValue : inVM.GracePeriod,
                Type = inVM.ScheduleSelection == InterestScheduleSelection.Daily ? LoanType.SimpleDaily : LoanType.Amortized,
                IsArchived = false,
                IsLocked = false,
                PointsPaid = inVM.PointsPaid,
                OriginalAmount = inVM.PrincipalAmount,
                MaturityDate = DateTime.MinValue
            };

            // The loan is written first so that its ID is set for every setting record below,
            // which all point back to it through LoanID.
            accessInterface.Write(newLoan);

            // The primary borrower spans from DateTime.MinValue to DateTime.MaxValue so the link
            // holds over the loan's whole life and always receives statements.
            accessInterface.Write(new LoanBorrowerSetting()
            {
                StartDate = DateTime.MinValue,
                EndDate = DateTime.MaxValue,
                BorrowerID = inVM.SelectedBorrower.ID,
                IsPrimary = true,
                ReceivesStatements = true,
                LoanID = newLoan.ID
            });

            accessInterface.Write(new LoanLenderSetting()
            {
                InterestShare = 1.0,
                StartDate = DateTime.MinValue,
                EndDate = DateTime.MaxValue,
                IsPrimary = true,
                LenderID = inVM.SelectedLender.ID,
                LoanID = newLoan.ID,
                PrincipalShare = 1, //All of the loan goes to the primary lender
                ServiceFee = 0
            });

            // The view model's interest setting is reused and its loan ID, payment flag and first
            // instance are overwritten before it is written, so the object it hands back is
            // changed in place.
            LoanInterestSetting interestSettings = inVM.ReadOnlyInterestSetting;
            interestSettings.LoanID = newLoan.ID;
            interestSettings.PaidWithPayment = inVM.ScheduleSelection == InterestScheduleSelection.Payment;
            // Only a separate interest schedule keeps the first instance chosen in the wizard; for
            // daily or with-payment interest the schedule starts on the open date.
            interestSettings.FirstInstance = inVM.ScheduleSelection == InterestScheduleSelection.Separate ? interestSettings.FirstInstance : inVM.OpenDate;
            accessInterface.Write(interestSettings);

            LoanPaymentSetting paymentSettings = new()
            {
                FirstInstance = inVM.FirstPayment,
                ScheduleType = inVM.PaymentSchedule,
                OccurrenceCount = inVM.PaymentCount,
                Description = "",
                Mode = PaymentMode.Amount,
                NoEnd = ScheduleEndTypes.Until,
                Amount = inVM.PaymentAmount,
                LoanID = newLoan.ID
            };

            accessInterface.Write(paymentSettings);

            accessInterface.Write(new LoanPrincipalSetting()
            {
                Date = inVM.OpenDate,
                Description = "Loan Disbursed",
                LoanID = newLoan.ID,
                Amount = inVM.PrincipalAmount,
                IsDisbursement = true
            });

            // A late fee record is written only when the wizard asked for late fees; with none the
            // loan carries no late fee setting.
            if (inVM.ChargeLateFee)
                accessInterface.Write(new LoanLateFeeSetting()
                {
                    StartDate = DateTime.MinValue,
                    Amount = inVM.LateFeeAmount,
                    FeeType = inVM.LateFeeType,
                    LoanID = newLoan.ID
                });

            // Recalculation runs last, after every schedule and setting record for the loan
            // exists, so it sees the complete set of terms.
            accessInterface.calculateLoan(newLoan.ID);

            return newLoan.ID;
        }

        public static Guid WizardCreateLoanRevolving(IPortfolioAccess accessInterface, Window parentWindow, NewLoanTemplate? template = null)
        {
            if (template == null)
            {
                template = new NewLoanTemplate();
                Evlatia.Common.CopyProperties(Common.currentSettings, template);
            }

            BackplaneRevolving newLoanVM = new(accessInterface, false);
            TransferTemplate(newLoanVM, template);

            if (new MultistepWindow
            {
                DataContext = newLoanVM,
                Title = "New Line of Credit",
                Owner = parentWindow
            }.ShowDialog() == true)
                return WriteToLoan(accessInterface, newLoanVM);
            else
                return Guid.Empty;
        }
        public static void TransferTemplate(BackplaneRevolving destination, NewLoanTemplate source)
        {
            destination.CreditLimit = source.RevolvingCreditLimit;
            destination.InterestRate = source.RevolvingInterestRate;
            destination.UseDailyInterest = source.RevolvingDailyInterest;
            destination.MinimumInterest = source.RevolvingMinimumInterest;
            destination.NoInterestIfPaid = source.RevolvingNoInterestIfPaid;

            destination.CycleSchedule = source.RevolvingCycleSchedule;
            destination.BasedOnInterest = source.RevolvingBasedOnInterest;
            destination.FixedPaymentAmount = source.RevolvingFixedPayment;
            destination.FixedAdditional = source.RevolvingFixedAdditional;

            destination.InitialDraw = source.RevolvingInitialDraw;

            destination.UsePortfolioGrace = source.RevolvingUsePortfolioGrace;
            destination.GracePeriod = source.RevolvingGracePeriod;

            destination.ChargeLateFee = source.RevolvingChargeLateFee;
            destination.LateFeeType = source.RevolvingLateFeeType;
            destination.LateFeeAmount = source.RevolvingLateFeeAmount;
        }
        public static Guid WriteToLoan(IPortfolioAccess accessInterface, BackplaneRevolving inVM)
        {
            Loan newLoan = new Loan()
            {
                AccountNumber = inVM.AccountNumber,
                ClosedStatus = inVM.IsApplication ? LoanClosedStatuses.Application : LoanClosedStatuses.Current,
                ClosedDate = DateTime.MinValue,
                CompoundInterest = false,
                InterestModifier = DailyInterestModifier.None,
                OpenDate = inVM.OpenDate,
                FundedDate = inVM.OpenDate,
                GracePeriod = inVM.UsePortfolioGrace ? int.MinValue : inVM.GracePeriod,
                Type = inVM.UseDailyInterest ? LoanType.DailyRevolving : LoanType.Revolving,
                IsArchived = false,
                IsLocked = false,
                PointsPaid = 0,
                OriginalAmount = inVM.CreditLimit
            };

            accessInterface.Write(newLoan);

            accessInterface.Write(new LoanBorrowerSetting()
            {
                StartDate = DateTime.MinValue,
                EndDate = DateTime.MaxValue,
                BorrowerID = inVM.SelectedBorrower.ID,
                IsPrimary = true,
                ReceivesStatements = true,
                LoanID = newLoan.ID
            });

            accessInterface.Write(new LoanLenderSetting()
            {
                InterestShare = 1.0,
                StartDate = DateTime.MinValue,
                EndDate = DateTime.MaxValue,
                IsPrimary = true,
                LenderID = inVM.SelectedLender.ID,
                LoanID = newLoan.ID,
                PrincipalShare = 1, //All of the loan goes to the primary lender
                ServiceFee = 0
            });

            accessInterface.Write(new LoanInterestSetting()
            {
                Margin = 0,
                FirstInstance = inVM.OpenDate,
                InterestType = LoanInterestTypes.Fixed,
                LoanID = newLoan.ID,
                NoEnd = ScheduleEndTypes.Forever,
                LastInstance = DateTime.MaxValue,
                MinimumInterest = inVM.MinimumInterest,
                Rate = inVM.InterestRate,
                ScheduleType = inVM.CycleSchedule,
                WaiveIfPaid = inVM.NoInterestIfPaid
            });

            LoanPaymentSetting paymentSettings = new()
            {
                Description = "",
                FirstInstance = inVM.OpenDate,
                LastInstance = DateTime.MaxValue,
                NoEnd = ScheduleEndTypes.Forever,
                Amount = inVM.FixedPaymentAmount,
                AdditionalAmount = inVM.FixedAdditional,
                ScheduleType = inVM.CycleSchedule,
                Mode = inVM.BasedOnInterest ? PaymentMode.AmountAndInterest : PaymentMode.Amount,
                LoanID = newLoan.ID
            };

            // The payment schedule is seeded at the open date and then moved to its second
            // generated instance, so the first payment falls one cycle after opening rather than
            // on the open date itself. This needs at least two instance dates from the schedule;
            // with fewer the index throws.
            paymentSettings.FirstInstance = ScheduleManager.GetInstanceDates(paymentSettings)[1];

            accessInterface.Write(paymentSettings);

            // An opening draw record is written only for a nonzero initial draw, dated by the draw
            // date rather than the open date.
            if (inVM.InitialDraw != 0)
            {
                accessInterface.Write(new LoanPrincipalSetting()
                {
                    Date = inVM.DrawDate,
                    Description = "Opening Draw",
                    LoanID = newLoan.ID,
                    Amount = inVM.InitialDraw,
                    IsDisbursement = true
                });
            }

            if (inVM.ChargeLateFee)
                accessInterface.Write(new LoanLateFeeSetting()
                {
                    StartDate = DateTime.MinValue,
                    Amount = inVM.LateFeeAmount,
                    FeeType = inVM.LateFeeType,
                    LoanID = newLoan.ID
                });

            accessInterface.calculateLoan(newLoan.ID);

            return newLoan.ID;
        }

        public static Guid WizardCreateLoanInformal(IPortfolioAccess accessInterface, Window parentWindow, NewLoanTemplate? template = null)
        {
            if (template == null)
            {
                template = new NewLoanTemplate();
                Evlatia.Common.CopyProperties(Common.currentSettings, template);
            }

            BackplaneInformal newLoanVM = new(accessInterface, false);
            TransferTemplate(newLoanVM, template);

            if (new MultistepWindow
            {
                DataContext = newLoanVM,
                Title = "New Informal Loan",
                Owner = parentWindow
            }.ShowDialog() == true)
                return WriteToLoan(accessInterface, newLoanVM);
            else
                return Guid.Empty;
        }
        public static void TransferTemplate(BackplaneInformal destination, NewLoanTemplate source)
        {
            destination.LoanAmount = source.InformalLoanAmount;
            destination.InterestRate = source.InformalInterestRate;
            destination.UseDailyInterest = source.InformalDailyInterest;

            destination.InterestSchedule = source.InformalInterestSchedule;
            // Informal loans always start today, whatever the template holds.
            destination.LoanDate = DateTime.Today;
        }
        public static Guid WriteToLoan(IPortfolioAccess accessInterface, BackplaneInformal inVM)
        {
            Loan newLoan = new Loan()
            {
                AccountNumber = inVM.AccountNumber,
                ClosedStatus = inVM.IsApplication ? LoanClosedStatuses.Application : LoanClosedStatuses.Current,
                ClosedDate = DateTime.MinValue,
                CompoundInterest = false,
                InterestModifier = DailyInterestModifier.None,
                DailyInterest = inVM.UseDailyInterest,
                OpenDate = inVM.LoanDate,
                FundedDate = inVM.LoanDate,
                GracePeriod = int.MinValue,
                Type = LoanType.Informal,
                IsArchived = false,
                IsLocked = false,
                PointsPaid = 0,
                OriginalAmount = inVM.LoanAmount,
                IsFlagged = false
            };

            accessInterface.Write(newLoan);

            accessInterface.Write(new LoanBorrowerSetting()
            {
                StartDate = DateTime.MinValue,
                EndDate = DateTime.MaxValue,
                BorrowerID = inVM.SelectedBorrower.ID,
                IsPrimary = true,
                ReceivesStatements = true,
                LoanID = newLoan.ID
            });

            accessInterface.Write(new LoanLenderSetting()
            {
                InterestShare = 1.0,
                StartDate = DateTime.MinValue,
                EndDate = DateTime.MaxValue,
                IsPrimary = true,
                LenderID = inVM.SelectedLender.ID,
                LoanID = newLoan.ID,
                PrincipalShare = 1, //All of the loan goes to the primary lender
                ServiceFee = 0
            });

            // An interest schedule is written only for a positive rate; a zero rate leaves the
            // loan interest free with no interest record.
            if (inVM.InterestRate > 0)
            {
                accessInterface.Write(new LoanInterestSetting()
                {
                    Margin = 0,
                    FirstInstance = inVM.LoanDate,
                    InterestType = LoanInterestTypes.Fixed,
                    LoanID = newLoan.ID,
                    NoEnd = ScheduleEndTypes.Forever,
                    LastInstance = DateTime.MaxValue,
                    MinimumInterest = 0,
                    Rate = inVM.InterestRate,
                    ScheduleType = inVM.InterestSchedule,
                    WaiveIfPaid = false,
                    PaidWithPayment = false
                });
            }

            accessInterface.Write(new LoanPrincipalSetting()
            {
                Date = inVM.LoanDate,
                Description = "Loan Funded",
                LoanID = newLoan.ID,
                Amount = inVM.LoanAmount,
                IsDisbursement = true
            });

            accessInterface.calculateLoan(newLoan.ID);

            return newLoan.ID;
        }
        public static Guid WizardCreateLoanCash(IPortfolioAccess accessInterface, Window parentWindow, NewLoanTemplate? template = null)
        {
            if (template == null)
            {
                template = new NewLoanTemplate();
                Evlatia.Common.CopyProperties(Common.currentSettings, template);
            }

            BackplaneCash newLoanVM = new(accessInterface, false);
            ConvertTemplate(newLoanVM, template);

            if (new MultistepWindow
            {
                DataContext = newLoanVM,
                Title = "New Cash/Title Loan",
                Owner = parentWindow
            }.ShowDialog() == true)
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
            destination.PrincipalAmount = source.CashPrincipal;
            destination.FirstPayment = DateTime.Today;
            destination.PaymentCount = source.CashPaymentCount;
            destination.PaymentSchedule = source.CashPaymentSchedule;

            destination.UsePortfolioGrace = source.CashUsePortfolioGrace;
            destination.GracePeriod = source.CashGracePeriod;

            destination.ChargeLateFee = source.CashChargeLateFee;
            destination.LateFeeType = source.CashLateFeeType;
            destination.LateFeeAmount = source.CashLateFeeAmount;

            destination.InterestRate = source.CashInterestRate;
            destination.InterestType = source.CashInterestType;

            destination.CashLoanEngine = source.CashLoanEngine;
        }
        public static Guid WriteToLoan(IPortfolioAccess accessInterface, BackplaneCash inVM)
        {
            Loan newLoan = new Loan()
            {
                AccountNumber = inVM.AccountNumber,
                ClosedStatus = inVM.IsApplication ? LoanClosedStatuses.Application : LoanClosedStatuses.Current,
                ClosedDate = DateTime.MinValue,
                CompoundInterest = false,
                InterestModifier = DailyInterestModifier.None,
                DailyInterest = false,
                OpenDate = inVM.OpenDate,
                FundedDate = inVM.OpenDate,
                GracePeriod = inVM.UsePortfolioGrace ? int.MinValue : inVM.GracePeriod,
                Type = inVM.CashLoanEngine,
                IsArchived = false,
                IsLocked = false,
                PointsPaid = 0,
                OriginalAmount = inVM.PrincipalAmount,
                IsFlagged = false
            };

            accessInterface.Write(newLoan);

            accessInterface.Write(new LoanBorrowerSetting()
            {
                StartDate = DateTime.MinValue,
                EndDate = DateTime.MaxValue,
                BorrowerID = inVM.SelectedBorrower.ID,
                IsPrimary = true,
                ReceivesStatements = true,
                LoanID = newLoan.ID
            });

            accessInterface.Write(new LoanLenderSetting()
            {
                InterestShare = 1.0,
                StartDate = DateTime.MinValue,
                EndDate = DateTime.MaxValue,
                IsPrimary = true,
                LenderID = inVM.SelectedLender.ID,
                LoanID = newLoan.ID,
                PrincipalShare = 1, //All of the loan goes to the primary lender
                ServiceFee = 0
            });

            // As with informal loans, a zero rate writes no interest record; otherwise interest is
            // paid with each payment on the payment schedule.
            if (inVM.InterestRate > 0)
            {
                accessInterface.Write(new LoanInterestSetting()
                {
                    ScheduleType = inVM.PaymentSchedule,
                    Rate = inVM.InterestRate,
                    PaidWithPayment = true,
                    Margin = 0,
                    MinimumInterest = 0,
                    InterestType = inVM.InterestType,
                    NoEnd = ScheduleEndTypes.Forever,
                    WaiveIfPaid = false,
                    Prorated = false,
                    FirstInstance = inVM.OpenDate,
                    LoanID = newLoan.ID
                });
            }

            accessInterface.Write(new LoanPrincipalSetting()
            {
                Date = inVM.OpenDate,
                Description = "Loan Funded",
                LoanID = newLoan.ID,
                Amount = inVM.PrincipalAmount,
                IsDisbursement = true
            });

            LoanPaymentSetting paymentSettings = new()
            {
                Description = "Regular Payment",
                AdditionalAmount = 0,
                FirstInstance = inVM.FirstPayment,
                Mode = PaymentMode.Amount,
                NoEnd = ScheduleEndTypes.Until,
                Amount = inVM.PaymentAmount,
                OccurrenceCount = inVM.PaymentCount,
                ScheduleType = inVM.PaymentSchedule,
                LoanID = newLoan.ID
            };

            accessInterface.Write(paymentSettings);

            if (inVM.ChargeLateFee)
                accessInterface.Write(new LoanLateFeeSetting()
                {
                    StartDate = DateTime.MinValue,
                    Amount = inVM.LateFeeAmount,
                    FeeType = inVM.LateFeeType,
                    LoanID = newLoan.ID
                });

            accessInterface.calculateLoan(newLoan.ID);

            return newLoan.ID;
        }
        #endregion Loans
    }
}
