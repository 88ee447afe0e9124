/*
 * Partial view-model code for managing a loan's setting records: regular payments, principal
 * disbursals, adjustments, interest rates, late fees and other fees, plus the loan's Metro2
 * settings. Most add methods build a new record dated today and let a dialog edit it. Edit methods
 * copy the selected record with CopyAllFields so the dialog changes only the copy. On a true
 * dialog result the record goes to panelPortfolio.Write and then calculateLoan, which recalculates
 * the loan from a start date: the record's own date, or the earlier of the old and new dates.
 * Remove methods ask for confirmation, delete, and recalculate from the removed record's date,
 * while refresh methods clear a collection and refill it from loanRecords.
 */
using MoneylenderInterface.LoanRecords;
using MoneylenderInterface.ViewModels.Loans;
using MoneylenderInterface.Views.Loan;
using Evlatia.Scheduling;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Controls
{
    public partial class LoanDetailsPanelVM : UIReadyMVVMBase
    {
        #region Regular Payment Methods

        /// <summary>
        /// Does nothing without a selection; after confirmation the recalculation starts at the
        /// deleted setting's FirstInstance, read from the same object after Delete.
        /// </summary>
        private void removeRegularPayment()
        {
            if (SelectedRegularPayment == null) return;
            if (Common.WarningQuestion("Are you sure you want to delete the payment setting for " + SelectedRegularPayment.TextLabel + "?", "Confirm Delete"))
            {
                panelPortfolio.Delete(SelectedRegularPayment);
                panelPortfolio.calculateLoan(Loan.LoanID, SelectedRegularPayment.FirstInstance);
            }
        }

        /// <summary>
        /// Needs at least one regular payment setting that yields dates, since Min and First throw
        /// on an empty sequence. The dates from all settings are pooled, and a single schedule is
        /// built from the earliest date, the first setting's type and the pooled count. The
        /// designer opens only if that schedule reproduces the pooled dates.
        /// </summary>
        private void changeRegularPaymentSchedule()
        {
            List<DateTime> dates = new List<DateTime>();
            foreach (MoneylenderEntities3.Records.LoanPaymentSetting payment in RegularPaymentSettings)
                dates.AddRange(ScheduleManager.getAllPaymentDates(payment));
            var schedule = new Schedule()
            {
                FirstInstance = dates.Min(),
                ScheduleType = RegularPaymentSettings.First().ScheduleType,
                NoEnd = ScheduleEndTypes.OccurrenceCount,
                OccurrenceCount = dates.Count
            };
            var choices = ScheduleManager.getAllPaymentDates(schedule);

            // Example: monthly settings covering Jan 1 to Mar 1 and Apr 1 to Jun 1 pool six dates.
            // The single schedule from Jan 1 with six occurrences gives Jan to Jun, so every
            // choice is found. If the second setting began May 1, Apr 1 would be missing and the
            // warning shows.
            var unbroken = dates.Count == choices.Count;
            if (unbroken)
                foreach (var d in choices)
                {
                    if (!dates.Contains(d))
                    {
                        unbroken = false;
                        break;
                    }
                }

            if (unbroken)
            {
                // The designer is seeded with the combined schedule and one LoanPayment per
                // setting (amount and start date); this method ignores the dialog result and
                // writes nothing itself.
                var dialogVM = new RegularPaymentDesignerVM()
                {
                    FirstPayment = schedule.FirstInstance,
                    DateChoices = choices,
                    PaymentCount = schedule.OccurrenceCount,
                    PaymentSchedule = schedule.ScheduleType,
                };
                foreach (var i in RegularPaymentSettings)
                    dialogVM.Payments.Add(new RegularPaymentDesignerVM.LoanPayment()
                    {
                        Amount = i.PaymentAmount,
                        Starting = i.FirstInstance
                    });
                Common.ShowDialog(() => new RegularPaymentDesigner(), dialogVM);
            }
            else
                Common.WarningMessage("The scheduled payments on this loan must be unbroken " +
                    "with matching dates and frequencies.");
        }

        #endregion
        #region Principal Methods

        /// <summary>
        /// ToList materializes the principal records before each one is added back through
        /// AddPeriodPrincipalChangesSetting.
        /// </summary>
        private void refreshPrincipalDisbursed()
        {
            PrincipalSettings.Clear();
            loanRecords.getPrincipalMods().ToList().ForEach(AddPeriodPrincipalChangesSetting);
        }

        /// <summary>
        /// Public entry point; the dialog edits principalSetting directly, so the record is written
        /// and recalculated from its DatePaid only when the dialog returns true.
        /// </summary>
        public void addPrincipalDisbursed()
        {
            if (Loan == null) return;
            var principalSetting = new MoneylenderEntities3.Records.LoanPrincipalSetting()
            { 
                LoanID = Loan.LoanID, 
                DatePaid = DateTime.Today, 
                Description = "Principal Disbursed", 
                ShouldDisburse = true 
            };
            if (Common.ShowDialog(() => new PrincipalDialog(), principalSetting, ownerWindow) == true)
            {
                panelPortfolio.Write(principalSetting);
                panelPortfolio.calculateLoan(Loan.LoanID, principalSetting.DatePaid);
            }
        }

        private void editPrincipalDisbursed()
        {
            if (SelectedPrincipal == null) return;
            // Captured before the dialog so the recalculation can cover both dates. Moving a
            // disbursal from Mar 10 to Feb 1, or from Feb 1 to Mar 10, recalculates from Feb 1 in
            // both cases.
            DateTime oldDate = SelectedPrincipal.DatePaid;
            var newMod = new MoneylenderEntities3.Records.LoanPrincipalSetting();
            // Editing a copy leaves SelectedPrincipal untouched if the dialog is cancelled, and
            // keeps its DatePaid as the old date.
            Evlatia.Common.CopyAllFields(SelectedPrincipal, newMod);
            if (Common.ShowDialog(() => new PrincipalDialog(), newMod, ownerWindow) == true)
            {
                panelPortfolio.Write(newMod);
                panelPortfolio.calculateLoan(Loan.LoanID, Evlatia.Common.Earlier(newMod.DatePaid, oldDate));
            }
        }

        /// <summary>
        /// Recalculation starts from the removed disbursal's DatePaid, read after Delete.
        /// </summary>
        private void removePrincipalDisbursed()
        {
            if (SelectedPrincipal == null) return;
            if (Common.WarningQuestion("Are you sure you want to delete the principal disbursal for " +
                SelectedPrincipal.TextLabel + "?", "Confirm Delete"))
            {
                panelPortfolio.Delete(SelectedPrincipal);
                panelPortfolio.calculateLoan(Loan.LoanID, SelectedPrincipal.DatePaid);
            }
        }

        /// <summary>
        /// The borrower name stays an empty string unless a primary borrower with a Borrower object
        /// exists.
        /// </summary>
        private void printPrincipal()
        {
            if (SelectedPrincipal == null) return;
            var borrower = "";
            var primary = BorrowerSettings.FirstOrDefault(x => x.IsPrimaryBorrower);
            if (primary != null && primary.Borrower != null) borrower = primary.Borrower.FormattedName;
            // The rate is the last interest setting dated on or before the disbursal. With rates
            // of 5 from Jan 1 and 6 from Jun 1, a Mar 15 disbursal gets 5, and one before Jan 1
            // gets 0.
            var context = new MoneylenderInterface.Templates.DisbursalAgreementContextVM()
            {
                Amount = SelectedPrincipal.PrincipalAmount,
                InterestRate = InterestRateSettings.LastOrDefault(r => r.FirstInstance <= SelectedPrincipal.DatePaid)?.Rate ?? 0,
                StartDate = SelectedPrincipal.DatePaid,
                WrittenDate = DateTime.Today,
                Borrower = borrower
            };
            var template = new MoneylenderInterface.Templates.PrintTemplateVM(panelPortfolio, Loan, context);
            Common.ShowDialog(() => new MoneylenderInterface.Templates.PrintTemplate(), template, ownerWindow);
        }

        #endregion
        #region Adjustment Methods

        /// <summary>
        /// Adjustments is emptied first so refilling from getAdjustmentMods does not duplicate
        /// rows.
        /// </summary>
        private void refreshAdjustments()
        {
            Adjustments.Clear();
            loanRecords.getAdjustmentMods().ToList().ForEach(AddPeriodAdjustment);
        }

        /// <summary>
        /// A new adjustment defaults to today, the Principal account, no special marker and a zero
        /// amount until the dialog changes it.
        /// </summary>
        public void addAdjustment()
        {
            if (Loan == null) return;
            var adjustment = new MoneylenderEntities3.Records.LoanAdjustment()
            {
                LoanID = Loan.LoanID,
                AdjustmentDate = DateTime.Today,
                Account = MoneylenderEntities3.Records.AccountType.Principal,
                SpecialMarker = MoneylenderEntities3.AdjustmentSpecialMarkers.None,
                Amount = 0,
            };
            if (Common.ShowDialog(() => new AdjustmentDialog(), adjustment, ownerWindow) == true)
            {
                panelPortfolio.Write(adjustment);
                // Adjustments recalculate from their own date.
                panelPortfolio.calculateLoan(Loan.LoanID, adjustment.AdjustmentDate);
            }
        }

        private void editAdjustment()
        {
            // HasAdjustment guards the use of SelectedAdjustment below.
            if (!HasAdjustment) return;
            var oldPrior = SelectedAdjustment.AdjustmentDate;
            var newAdjustment = new MoneylenderEntities3.Records.LoanAdjustment();
            Evlatia.Common.CopyAllFields(SelectedAdjustment, newAdjustment);
            if (Common.ShowDialog(() => new AdjustmentDialog(), newAdjustment, ownerWindow) == true)
            {
                panelPortfolio.Write(newAdjustment);
                // Recalculating from the earlier of the old and new dates covers an adjustment
                // moved either backward or forward.
                panelPortfolio.calculateLoan(Loan.LoanID, Evlatia.Common.Earlier(oldPrior, newAdjustment.AdjustmentDate));
            }
        }

        /// <summary>
        /// One selection gets a named confirmation, and several get a count-based confirmation. In
        /// both cases a single recalculation runs after deleting.
        /// </summary>
        private void removeAdjustments()
        {
            if (!HasAdjustment) return;
            // Fewer than two selected items go through SelectedAdjustment, the single-record path.
            if (SelectedAdjustments.Count < 2)
            {
                if (Common.WarningQuestion("Are you sure you want to delete the adjustment "
                    + SelectedAdjustment.TextLabel + "?", "Confirm Delete"))
                {
                    panelPortfolio.Delete(SelectedAdjustment);
                    panelPortfolio.calculateLoan(Loan.LoanID, SelectedAdjustment.AdjustmentDate);
                }
            }
            else
            {
                if (Common.WarningQuestion("Are you sure you want to delete these "
                    + SelectedAdjustments.Count.ToString() + " adjustments?", "Confirm Delete"))
                {
                    // Starting at MaxValue makes the first Earlier take the first date. Deleting
                    // adjustments dated Apr 5, Feb 2 and Mar 9 recalculates once from Feb 2, not
                    // once per record.
                    var prior = DateTime.MaxValue;
                    foreach (var ld in SelectedAdjustments)
                    {
                        prior = Evlatia.Common.Earlier(prior, ld.AdjustmentDate);
                        panelPortfolio.Delete(ld);
                    }
                    panelPortfolio.calculateLoan(Loan.LoanID, prior);
                }
            }
        }

        #endregion
        #region Interest Methods

        /// <summary>
        /// InterestRateSettings is cleared and rebuilt in the order getInterestRateMods returns.
        /// </summary>
        private void refreshInterestRates()
        {
            InterestRateSettings.Clear();
            loanRecords.getInterestRateMods().ToList().ForEach(AddPeriodInterestChangesSetting);
        }

        /// <summary>
        /// The new rate starts monthly and dated today; InterestVM wraps newRate, so the dialog's
        /// edits land in newRate, which is written only on a true result.
        /// </summary>
        public void addInterestRate()
        {
            if (Loan == null) return;

            var newRate = new MoneylenderEntities3.Records.LoanInterestSetting()
            {
                LoanID = Loan.LoanID,
                FirstInstance = DateTime.Today,
                ScheduleType = ScheduleTypes.Monthly,
            };

            // The latest rate (the list is oldest first) supplies the default settings, so a new
            // rate carries forward the same rate terms and schedule and only needs a new date.
            var last = InterestRateSettings.LastOrDefault();
            if (last != null)
            {
                // Pre-populate with default settings.
                newRate.Rate = last.Rate;
                newRate.MinVariableRate = last.MinVariableRate;
                newRate.FollowPaymentSchedule = last.FollowPaymentSchedule;
                newRate.InterestType = last.InterestType;
                newRate.VariableRate = last.VariableRate;
                newRate.PrimeIndexID = last.PrimeIndexID;
                newRate.ScheduleType = last.ScheduleType;
            }
            // The view-model also receives the portfolio and loan along with the record it edits.
            var vm = new InterestVM(panelPortfolio, Loan, newRate);
            if (Common.ShowDialog(() => new InterestDialog(), vm, ownerWindow) == true)
            {
                panelPortfolio.Write(newRate);
                panelPortfolio.calculateLoan(Loan.LoanID, newRate.FirstInstance);
            }
        }

        /// <summary>
        /// The dialog edits a copy, so oldDate and SelectedInterestRate keep the values from before
        /// the edit.
        /// </summary>
        private void editInterestRate()
        {
            if (SelectedInterestRate == null) return;
            var editRate = new MoneylenderEntities3.Records.LoanInterestSetting();
            Evlatia.Common.CopyAllFields(SelectedInterestRate, editRate);
            var oldDate = SelectedInterestRate.FirstInstance;
            var vm = new InterestVM(panelPortfolio, Loan, editRate);
            if (Common.ShowDialog(() => new InterestDialog(), vm, ownerWindow) == true)
            {
                // The warning only informs: the record is still written. It fires when the setting
                // ignores the payment schedule, uses Once, is not a fixed currency amount, and the
                // earliest disbursal is on or after its effective date. Example: effective Jan 1
                // with the first principal paid Jan 1.
                if (!editRate.FollowPaymentSchedule && editRate.ScheduleType == ScheduleTypes.Once
                    && editRate.InterestType != MoneylenderEntities3.Records.LoanInterestTypes.FixedCurrencyAmount 
                    && PrincipalSettings.Any() &&
                    PrincipalSettings.Min(p => p.DatePaid) >= editRate.FirstInstance)
                    Common.WarningMessage("Warning: Using the selected settings, the interest from this setting "
                        + "will be zero.  Interest is earned over time, which is counter-intuitive when using the "
                        + "Once schedule type.  If you do not want the interest to be zero, set the Effective Date "
                        + "on this record to the date of the first payment.");
                
                panelPortfolio.Write(editRate);
                panelPortfolio.calculateLoan(Loan.LoanID, Evlatia.Common.Earlier(editRate.FirstInstance, oldDate));
            }
        }

        /// <summary>
        /// Recalculation starts from the removed rate's FirstInstance.
        /// </summary>
        private void removeInterestRate()
        {
            if (SelectedInterestRate == null) return;
            if (Common.WarningQuestion("Are you sure you want to delete the interest rate " +
                SelectedInterestRate.TextLabel + "?", "Confirm Delete"))
            {
                panelPortfolio.Delete(SelectedInterestRate);
                panelPortfolio.calculateLoan(Loan.LoanID, SelectedInterestRate.FirstInstance);
            }
        }

        #endregion
        #region Late Fee Methods

        /// <summary>
        /// LateFeeSettings is cleared and refilled through AddPeriodLateFeeChangesSetting.
        /// </summary>
        private void refreshLateFees()
        {
            LateFeeSettings.Clear();
            loanRecords.getLateFeeMods().ToList().ForEach(AddPeriodLateFeeChangesSetting);
        }

        public void addLateFee()
        {
            if (Loan == null) return;

            var newFee = new MoneylenderEntities3.Records.LoanLateFeeSetting()
            {
                LoanID = Loan.LoanID,
                EffectiveDate = DateTime.Today,
            };
            // A loan GracePeriod of int.MinValue means the loan has none of its own, so the
            // portfolio-wide GracePeriod from Common.currentSettings is passed instead.
            var vm = new LoanLateFeeVM(newFee,
                Loan.GracePeriod == int.MinValue
                ? Common.currentSettings.GracePeriod : Loan.GracePeriod);
            if (Common.ShowDialog(() => new LoanLateFeeDialog(), vm, ownerWindow) == true)
            {
                panelPortfolio.Write(newFee);
                panelPortfolio.calculateLoan(Loan.LoanID, newFee.EffectiveDate);
            }
        }

        private void editLateFee()
        {
            if (SelectedLateFee == null) return;
            var newFee = new MoneylenderEntities3.Records.LoanLateFeeSetting();
            Evlatia.Common.CopyAllFields(SelectedLateFee, newFee);
            // Same grace-period fallback as in addLateFee; the dialog edits the copy newFee, so
            // SelectedLateFee is unchanged on cancel.
            var vm = new LoanLateFeeVM(newFee,
                Loan.GracePeriod == int.MinValue
                ? Common.currentSettings.GracePeriod : Loan.GracePeriod);

            var oldRealPrior = newFee.EffectiveDate;
            // Captured before the dialog opens, because the dialog edits newFee in place and its
            // date may change; recalculation starts from the earlier of the old and new date.
            if (Common.ShowDialog(() => new LoanLateFeeDialog(), vm, ownerWindow) == true)
            {
                panelPortfolio.Write(newFee);
                panelPortfolio.calculateLoan(Loan.LoanID, Evlatia.Common.Earlier(newFee.EffectiveDate, oldRealPrior));
            }
        }

        private void removeLateFee()
        {
            if (SelectedLateFee == null) return;
            // The label for the confirmation is built from the portfolio settings rather than a
            // TextLabel property.
            if (Common.WarningQuestion("Are you sure you want to delete the late fee for "
                + SelectedLateFee.CreateLateFeeTextLabel(panelPortfolio.PortfolioSettings) + "?", "Confirm Delete"))
            {
                panelPortfolio.Delete(SelectedLateFee);
                panelPortfolio.calculateLoan(Loan.LoanID, SelectedLateFee.EffectiveDate);
            }
        }

        #endregion
        #region Fee Methods

        /// <summary>
        /// OtherFeeSettings is rebuilt from getOtherFeeMods.
        /// </summary>
        private void refreshFees()
        {
            OtherFeeSettings.Clear();
            loanRecords.getOtherFeeMods().ToList().ForEach(AddPeriodOtherFeeChangesSetting);
        }

        /// <summary>
        /// Returns whether a fee was saved. A caller's preferredDate can pull the recalculation
        /// start earlier than the fee date: preferred Mar 1 with a fee on Apr 1 starts at Mar 1,
        /// preferred May 1 starts at Apr 1, and no preference starts at the fee date.
        /// </summary>
        public bool addFee(DateTime? preferredDate = null)
        {
            if (Loan == null) return false;
            var newFee = new MoneylenderEntities3.Records.LoanOtherFeeSettings()
            {
                LoanID = Loan.LoanID,
                FirstInstance = DateTime.Today,
                ScheduleType = ScheduleTypes.Once,
            };
            var vm = new FeeDialogVM(newFee);
            if (Common.ShowDialog(() => new FeeDialog(), vm, ownerWindow) == true)
            {
                panelPortfolio.Write(newFee);
                if (preferredDate != null)
                    preferredDate = Evlatia.Common.Earlier(preferredDate.Value, newFee.FirstInstance);
                else
                    preferredDate = newFee.FirstInstance;
                panelPortfolio.calculateLoan(Loan.LoanID, preferredDate.Value);
                return true;
            }
            return false;
        }

        private void editFee()
        {
            // Because the dialog edits the copy, SelectedFee.FirstInstance still holds the old
            // date when the earlier of the two is taken below.
            if (SelectedFee == null) return;
            var newFee = new MoneylenderEntities3.Records.LoanOtherFeeSettings();
            Evlatia.Common.CopyAllFields(SelectedFee, newFee);
            var vm = new FeeDialogVM(newFee);
            if (Common.ShowDialog(() => new FeeDialog(), vm, ownerWindow) == true)
            {
                panelPortfolio.Write(newFee);
                panelPortfolio.calculateLoan(Loan.LoanID, 
                    Evlatia.Common.Earlier(SelectedFee.FirstInstance, newFee.FirstInstance));
            }
        }

        /// <summary>
        /// Recalculation starts from the removed fee's FirstInstance, read after Delete.
        /// </summary>
        private void removeFee()
        {
            if (SelectedFee == null) return;
            if (Common.WarningQuestion("Are you sure you want to delete the fee " +
                SelectedFee.TextLabel + "?", "Confirm Delete"))
            {
                panelPortfolio.Delete(SelectedFee);
                panelPortfolio.calculateLoan(Loan.LoanID, SelectedFee.FirstInstance);
            }
        }

        #endregion
        #region Other

        /// <summary>
        /// The Metro2 view-model is loaded from the Loan and shown inside a single-step window as
        /// the DataContext of a LoanMetro2Data control. Only a true result syncs it back and writes
        /// the Loan. No recalculation follows, since these settings do not go through calculateLoan
        /// here.
        /// </summary>
        private void setupMetro2()
        {
            var vm = new MoneylenderInterface.Interop.Metro2.LoanMetro2DataVM() { ShowOngoingValues = true };
            vm.LoadFromModel(Loan);
            if (Common.ShowDialog(() => new MoneylenderInterface.BackplaneProcess.SingleStepWindow() { Title = "Loan Metro2 Settings" }, new MoneylenderInterface.Interop.Metro2.LoanMetro2Data() { DataContext = vm }, ownerWindow) == true)
            {
                vm.SyncToModel(Loan);
                panelPortfolio.Write(Loan);
            }
        }
        #endregion
    }
}
