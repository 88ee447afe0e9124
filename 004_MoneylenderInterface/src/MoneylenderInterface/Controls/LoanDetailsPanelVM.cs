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

        private void removeRegularPayment()
        {
            if (SelectedRegularPayment == null) return;
            // The confirmation happens before the delete. The setting's FirstInstance is still
            // read after deletion to set the recalculation start.
            if (Common.WarningQuestion("Are you sure you want to delete the payment setting for " + SelectedRegularPayment.getPaymentDescription() + "?", "Confirm Delete"))
            {
                XQWPJMRFJSXKSBHTDVZL.Delete(SelectedRegularPayment);
                // Recalculation runs from the deleted setting's first date, since earlier periods
                // are unaffected.
                XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.Oid, SelectedRegularPayment.FirstInstance);
            }
        }

        private void changeRegularPaymentSchedule()
        {
            // Gathers the payment dates of every regular payment setting so they can be checked
            // against one combined schedule. RegularPaymentSettings must not be empty: Min() and
            // First() below throw on an empty list.
            List<DateTime> dates = new List<DateTime>();
            foreach (MoneylenderEntities3.Records.LoanPaymentSetting payment in RegularPaymentSettings)
                dates.AddRange(ScheduleManager.getAllPaymentDates(payment));
            var schedule = new Schedule()
            {
                FirstInstance = dates.Min(),
                ScheduleType = RegularPaymentSettings.First().ScheduleType,
                NoEnd = ScheduleEndTypes.Occurrences,
                OccurrenceCount = dates.Count
            };
            var choices = ScheduleManager.getAllPaymentDates(schedule);

            // The schedule counts as unbroken only if the merged dates fill every slot of one
            // schedule built from the earliest date, the first setting's frequency and the total
            // count. For example, two monthly settings of 6 payments each, starting Jan 1 and Jul
            // 1, give 12 dates that match a 12-occurrence monthly schedule from Jan 1. A gap or a
            // different frequency gives a mismatch.
            var unbroken = dates.Count == choices.Count;
            if (unbroken)
                foreach (var d in choices)
                {
                    // The counts already match, so every generated date being present also means
                    // no date is left over.
                    if (!dates.Contains(d))
                    {
                        unbroken = false;
                        break;
                    }
                }

            if (unbroken)
            {
                var dialogVM = new RegularPaymentDesignerVM()
                {
                    FirstPayment = schedule.FirstInstance,
                    DateChoices = choices,
                    PaymentCount = schedule.OccurrenceCount,
                    PaymentSchedule = schedule.ScheduleType,
                };
                foreach (var i in RegularPaymentSettings)
                    dialogVM.Payments.Add(new RegularPaymentDesignerVM.RegularPaymentItem()
                    {
                        Amount = i.getAmount(),
                        Starting = i.FirstInstance
                    });
                var dialog = new RegularPaymentDesigner() { DataContext = dialogVM, Owner = System.Windows.Application.Current.MainWindow };
                dialog.ShowDialog();
            }
            else
                Common.WarningMessage("The scheduled payments on this loan must be unbroken " +
                    "with matching dates and frequencies.");
        }

        #endregion
        #region Principal Methods

        private void refreshPrincipalDisbursed()
        {
            PrincipalSettings.Clear();
            // Each stored principal modification is re-added through addPrincipalDisbursed after
            // the list is cleared.
            KXVPSJTQFZDSRVMJWLTJ.getPrincipalMods().ToList().ForEach(addPrincipalDisbursed);
        }

        public void addPrincipalDisbursed()
        {
            if (Loan == null) return;
            var principalSetting = new MoneylenderEntities3.Records.LoanPrincipalSetting()
            { 
                LoanOid = Loan.Oid, 
                FirstInstance = DateTime.Today, 
                DisplayName = "Principal Disbursed", 
                IsDisbursal = true 
            };
            var dialog = new PrincipalDialog() { Owner = LQTLVZJLDNRCBHSHNRND, DataContext = principalSetting };
            if (dialog.ShowDialog() == true)
            {
                XQWPJMRFJSXKSBHTDVZL.Write(principalSetting);
                XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.Oid, principalSetting.FirstInstance);
            }
        }

        private void editPrincipalDisbursed()
        {
            if (SelectedPrincipal == null) return;
            // The old date is saved before the edit, so a disbursal moved earlier or later is
            // recalculated from whichever date comes first.
            DateTime oldDate = SelectedPrincipal.FirstInstance;
            var newMod = new MoneylenderEntities3.Records.LoanPrincipalSetting();
            // The dialog edits a copy, so cancelling leaves the selected record unchanged. Only an
            // accepted dialog writes the copy.
            Evlatia.Common.CopyAllFields(SelectedPrincipal, newMod);
            var dialog = new PrincipalDialog() { Owner = LQTLVZJLDNRCBHSHNRND, DataContext = newMod };
            if (dialog.ShowDialog() == true)
            {
                XQWPJMRFJSXKSBHTDVZL.Write(newMod);
                // Recalculating from the earlier of the two dates covers both the old position,
                // whose effect is removed, and the new one.
                XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.Oid, Evlatia.Common.Earlier(newMod.FirstInstance, oldDate));
            }
        }

        private void removePrincipalDisbursed()
        {
            if (SelectedPrincipal == null) return;
            if (Common.WarningQuestion("Are you sure you want to delete the principal disbursal for " +
                SelectedPrincipal.getDescription() + "?", "Confirm Delete"))
            {
                XQWPJMRFJSXKSBHTDVZL.Delete(SelectedPrincipal);
                XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.Oid, SelectedPrincipal.FirstInstance);
            }
        }

        private void printPrincipal()
        {
            if (SelectedPrincipal == null) return;
            var borrower = "";
            // If there is no primary borrower, or it has no Borrower record, the agreement prints
            // with an empty borrower name.
            var primary = BorrowerSettings.FirstOrDefault(x => x.IsPrimaryBorrower);
            if (primary != null && primary.Borrower != null) borrower = primary.Borrower.getName();
            var context = new MoneylenderInterface.Templates.DisbursalAgreementContextVM()
            {
                Amount = SelectedPrincipal.Amount,
                InterestRate = SelectedPrincipal.InterestRate,
                StartDate = SelectedPrincipal.FirstInstance,
                WrittenDate = SelectedPrincipal.WrittenDate,
                Borrower = borrower
            };
            var template = new MoneylenderInterface.Templates.PrintTemplateVM(XQWPJMRFJSXKSBHTDVZL, Loan, context);
            var dialog = new MoneylenderInterface.Templates.PrintTemplate() { DataContext = template, Owner = LQTLVZJLDNRCBHSHNRND };
            dialog.ShowDialog();
        }

        #endregion
        #region Adjustment Methods

        private void refreshAdjustments()
        {
            Adjustments.Clear();
            KXVPSJTQFZDSRVMJWLTJ.getAdjustmentMods().ToList().ForEach(addAdjustment);
        }

        public void addAdjustment()
        {
            if (Loan == null) return;
            var adjustment = new MoneylenderEntities3.Records.LoanAdjustment()
            {
                LoanOid = Loan.Oid,
                FirstInstance = DateTime.Today,
                AccountEffect = MoneylenderEntities3.Records.AccountType.Unknown,
                SpecialCode = MoneylenderEntities3.AdjustmentSpecialMarkers.None,
                Amount = 0,
            };
            var dialog = new AdjustmentDialog() { DataContext = adjustment, Owner = LQTLVZJLDNRCBHSHNRND};
            if (dialog.ShowDialog() == true)
            {
                XQWPJMRFJSXKSBHTDVZL.Write(adjustment);
                // Adjustments recalculate from Prior rather than FirstInstance.
                XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.Oid, adjustment.Prior);
            }
        }

        private void editAdjustment()
        {
            if (!HasAdjustment) return;
            // Prior is read before copying, because the dialog may change the copy's Prior.
            // Recalculation needs the earlier of the old and new values.
            var oldPrior = SelectedAdjustment.Prior;
            var newAdjustment = new MoneylenderEntities3.Records.LoanAdjustment();
            Evlatia.Common.CopyAllFields(SelectedAdjustment, newAdjustment);
            var dialog = new AdjustmentDialog() { DataContext = newAdjustment, Owner = LQTLVZJLDNRCBHSHNRND };
            if (dialog.ShowDialog() == true)
            {
                XQWPJMRFJSXKSBHTDVZL.Write(newAdjustment);
                XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.Oid, Evlatia.Common.Earlier(oldPrior, newAdjustment.Prior));
            }
        }

        private void removeAdjustments()
        {
            if (!HasAdjustment) return;
            // With zero or one selected item this uses the single SelectedAdjustment. Larger
            // selections are confirmed and deleted together.
            if (SelectedAdjustments.Count < 2)
            {
                if (Common.WarningQuestion("Are you sure you want to delete the adjustment "
                    + SelectedAdjustment.getDescription() + "?", "Confirm Delete"))
                {
                    XQWPJMRFJSXKSBHTDVZL.Delete(SelectedAdjustment);
                    XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.Oid, SelectedAdjustment.Prior);
                }
            }
            else
            {
                if (Common.WarningQuestion("Are you sure you want to delete these "
                    + SelectedAdjustments.Count.ToString() + " adjustments?", "Confirm Delete"))
                {
                    // Starts at MaxValue so the first Earlier() always takes the adjustment's own
                    // Prior. After the loop it holds the earliest Prior among the deleted items,
                    // and one recalculation from that date covers them all.
                    var prior = DateTime.MaxValue;
                    foreach (var ld in SelectedAdjustments)
                    {
                        prior = Evlatia.Common.Earlier(prior, ld.Prior);
                        XQWPJMRFJSXKSBHTDVZL.Delete(ld);
                    }
                    XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.Oid, prior);
                }
            }
        }

        #endregion
        #region Interest Methods

        private void refreshInterestRates()
        {
            InterestRateSettings.Clear();
            KXVPSJTQFZDSRVMJWLTJ.getInterestRateMods().ToList().ForEach(addInterestRate);
        }

        public void addInterestRate()
        {
            if (Loan == null) return;

            var newRate = new MoneylenderEntities3.Records.LoanInterestSetting()
            {
                LoanOid = Loan.Oid,
                FirstInstance = DateTime.Today,
                ScheduleType = ScheduleTypes.Monthly,
            };

            // The first listed rate supplies the default settings, so a new rate carries forward
            // the same rate terms and schedule and only needs a new date.
            var last = InterestRateSettings.FirstOrDefault();
            if (last != null)
            {
                // Pre-populate with default settings.
                newRate.AnnualRate = last.AnnualRate;
                newRate.MarginRate = last.MarginRate;
                newRate.AccrueInAdvance = last.AccrueInAdvance;
                newRate.InterestType = last.InterestType;
                newRate.DayOfMonth = last.DayOfMonth;
                newRate.LookBackDays = last.LookBackDays;
                newRate.ScheduleType = last.ScheduleType;
            }
            var vm = new InterestVM(XQWPJMRFJSXKSBHTDVZL, Loan, newRate);
            var dialog = new InterestDialog() { DataContext = vm, Owner = LQTLVZJLDNRCBHSHNRND };
            if (dialog.ShowDialog() == true)
            {
                XQWPJMRFJSXKSBHTDVZL.Write(newRate);
                XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.Oid, newRate.FirstInstance);
            }
        }

        private void editInterestRate()
        {
            if (SelectedInterestRate == null) return;
            var editRate = new MoneylenderEntities3.Records.LoanInterestSetting();
            Evlatia.Common.CopyAllFields(SelectedInterestRate, editRate);
            // The old date is kept so that moving the effective date in either direction is
            // recalculated from the earliest affected point.
            var oldDate = SelectedInterestRate.FirstInstance;
            var vm = new InterestVM(XQWPJMRFJSXKSBHTDVZL, Loan, editRate);
            var dialog = new InterestDialog() { DataContext = vm, Owner = LQTLVZJLDNRCBHSHNRND };
            if (dialog.ShowDialog() == true)
            {
                // A non-advance, non-constant rate on the Occurrence (Once) schedule that starts
                // on or after the first principal disbursal produces zero interest. The user is
                // warned, but the record is still saved.
                if (!editRate.AccrueInAdvance && editRate.ScheduleType == ScheduleTypes.Occurrence
                    && editRate.InterestType != MoneylenderEntities3.Records.LoanInterestTypes.Constant 
                    && PrincipalSettings.Any() &&
                    PrincipalSettings.Min(p => p.FirstInstance) >= editRate.FirstInstance)
                    Common.WarningMessage("Warning: Using the selected settings, the interest from this setting "
                        + "will be zero.  Interest is earned over time, which is counter-intuitive when using the "
                        + "Once schedule type.  If you do not want the interest to be zero, set the Effective Date "
                        + "on this record to the date of the first payment.");
                
                XQWPJMRFJSXKSBHTDVZL.Write(editRate);
                XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.Oid, Evlatia.Common.Earlier(editRate.FirstInstance, oldDate));
            }
        }

        private void removeInterestRate()
        {
            if (SelectedInterestRate == null) return;
            if (Common.WarningQuestion("Are you sure you want to delete the interest rate " +
                SelectedInterestRate.getDescription() + "?", "Confirm Delete"))
            {
                XQWPJMRFJSXKSBHTDVZL.Delete(SelectedInterestRate);
                XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.Oid, SelectedInterestRate.FirstInstance);
            }
        }

        #endregion
        #region Late Fee Methods

        private void refreshLateFees()
        {
            LateFeeSettings.Clear();
            KXVPSJTQFZDSRVMJWLTJ.getLateFeeMods().ToList().ForEach(addLateFee);
        }

        public void addLateFee()
        {
            if (Loan == null) return;

            var newFee = new MoneylenderEntities3.Records.LoanLateFeeSetting()
            {
                LoanOid = Loan.Oid,
                FirstInstance = DateTime.Today,
            };
            var vm = new LoanLateFeeVM(newFee,
                Loan.UseCustomGracePeriod == int.MinValue
                ? Common.currentSettings.GracePeriod : Loan.UseCustomGracePeriod);
            var dialog = new LoanLateFeeDialog() { Owner = LQTLVZJLDNRCBHSHNRND, DataContext = vm };
            if (dialog.ShowDialog() == true)
            {
                XQWPJMRFJSXKSBHTDVZL.Write(newFee);
                XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.Oid, newFee.Prior);
            }
        }

        private void editLateFee()
        {
            if (SelectedLateFee == null) return;
            var newFee = new MoneylenderEntities3.Records.LoanLateFeeSetting();
            Evlatia.Common.CopyAllFields(SelectedLateFee, newFee);
            var vm = new LoanLateFeeVM(newFee,
                Loan.UseCustomGracePeriod == int.MinValue
                ? Common.currentSettings.GracePeriod : Loan.UseCustomGracePeriod);

            var dialog = new LoanLateFeeDialog() { Owner = LQTLVZJLDNRCBHSHNRND, DataContext = vm };
            var oldRealPrior = newFee.Prior;
            // Captured before the dialog opens, because the dialog edits newFee in place and its
            // Prior may change; recalculation starts from the earlier of the old and new Prior.
            if (dialog.ShowDialog() == true)
            {
                XQWPJMRFJSXKSBHTDVZL.Write(newFee);
                XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.Oid, Evlatia.Common.Earlier(newFee.Prior, oldRealPrior));
            }
        }

        private void removeLateFee()
        {
            if (SelectedLateFee == null) return;
            if (Common.WarningQuestion("Are you sure you want to delete the late fee for "
                + SelectedLateFee.ToString(XQWPJMRFJSXKSBHTDVZL.PortfolioSettings) + "?", "Confirm Delete"))
            {
                XQWPJMRFJSXKSBHTDVZL.Delete(SelectedLateFee);
                XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.Oid, SelectedLateFee.Prior);
            }
        }

        #endregion
        #region Fee Methods

        private void refreshFees()
        {
            OtherFeeSettings.Clear();
            KXVPSJTQFZDSRVMJWLTJ.getOtherFeeMods().ToList().ForEach(addFee);
        }

        /// <summary>
        /// Returns true only when the dialog is accepted and the fee is saved. It returns false if
        /// there is no loan or the dialog is cancelled.
        /// </summary>
        public bool addFee(DateTime? preferredDate = null)
        {
            if (Loan == null) return false;
            var newFee = new MoneylenderEntities3.Records.LoanOtherFeeSettings()
            {
                LoanOid = Loan.Oid,
                FirstInstance = DateTime.Today,
                ScheduleType = ScheduleTypes.Occurrence,
                ApplyTime = Loan.FeeApplyTime
            };
            var vm = new FeeDialogVM(newFee);
            var dialog = new FeeDialog() { DataContext = vm, Owner = LQTLVZJLDNRCBHSHNRND };
            if (dialog.ShowDialog() == true)
            {
                XQWPJMRFJSXKSBHTDVZL.Write(newFee);
                // A caller may pass an earlier date to widen the recalculation window. The
                // recalculation always starts from the earlier of that date and the fee's own
                // date.
                if (preferredDate != null)
                    preferredDate = Evlatia.Common.Earlier(preferredDate.Value, newFee.FirstInstance);
                else
                    preferredDate = newFee.FirstInstance;
                XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.Oid, preferredDate.Value);
                return true;
            }
            return false;
        }

        private void editFee()
        {
            if (SelectedFee == null) return;
            var newFee = new MoneylenderEntities3.Records.LoanOtherFeeSettings();
            Evlatia.Common.CopyAllFields(SelectedFee, newFee);
            var vm = new FeeDialogVM(newFee);
            var dialog = new FeeDialog() { DataContext = vm, Owner = LQTLVZJLDNRCBHSHNRND };

            if (dialog.ShowDialog() == true)
            {
                XQWPJMRFJSXKSBHTDVZL.Write(newFee);
                // SelectedFee still holds the pre-edit date because only the copy was edited, so
                // it supplies the old date here.
                XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.Oid, 
                    Evlatia.Common.Earlier(SelectedFee.FirstInstance, newFee.FirstInstance));
            }
        }

        private void removeFee()
        {
            if (SelectedFee == null) return;
            if (Common.WarningQuestion("Are you sure you want to delete the fee " +
                SelectedFee.getTypeName() + "?", "Confirm Delete"))
            {
                XQWPJMRFJSXKSBHTDVZL.Delete(SelectedFee);
                XQWPJMRFJSXKSBHTDVZL.calculateLoan(Loan.Oid, SelectedFee.FirstInstance);
            }
        }

        #endregion
        #region Other

        private void setupMetro2()
        {
            var vm = new MoneylenderInterface.Interop.Metro2.LoanMetro2DataVM() { ShowOngoingValues = true };
            vm.Initialize(Loan);
            var content = new MoneylenderInterface.Interop.Metro2.LoanMetro2Data() { DataContext = vm };
            var dialog = new MoneylenderInterface.BackplaneProcess.SingleStepWindow()
            {
                DataContext = content,
                Owner = LQTLVZJLDNRCBHSHNRND,
                Title = "Loan Metro2 Settings"
            };
            if (dialog.ShowDialog() == true)
            {
                // Dialog values are copied onto the loan only when accepted, then the loan itself
                // is saved.
                vm.Finish(Loan);
                XQWPJMRFJSXKSBHTDVZL.Write(Loan);
            }
        }
        #endregion
    }
}
