/*
 * Builds values for statement tags. A static routine replays a loan's fee account in order to find
 * how much of each payment went to late fees, then adds that amount to the interest paid up to a
 * date. A set of instance predicates select settings, transactions, payments and escrow
 * disbursements by comparing their dates with the loan's current due date, its amount-due date, or
 * other date members of this partial class. The predicates read XXJJTLTCGHSHDVTCPQJP.Loan, so it
 * must be set before they run.
 */
using System;
using System.Linq;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3.Statements {
    /// <summary>
    /// Used to generate content for tags related to a statement.
    /// </summary>
    public partial class BXHDQKHHLSBDBKJFJNDT {
        #region Members

        /// <summary>
        /// The format specifier pattern used to output date-typed tags.
        /// </summary>
        private static string dateTagFormat = Common.OpenPortfolioSettings.UseLongDates ? "{0:MMMM d, yyyy}" : "{0:d}";
        #endregion

        /// <summary>
        /// Calculates the total interest accrued as of a specified date.
        /// </summary>
        /// <param name="loanData">The loan information.</param>
        /// <param name="date">The date for which to calculate accrued interest.</param>
        public static double GetInterestPaidWithLateFees(CachedLoanData loanData, DateTime date) {
            // The payments stay a lazy query, so each Any below runs the date filter again. With
            // no payments on or before the date, the result is 0 and fees are never read.
            var payments = loanData.Payments.Where(p => p.PaymentDate <= date);
            if (!payments.Any()) {
                return 0;
            }

            // Fee-account entries are replayed in their sortable order, so charges and the
            // payments and adjustments that reduce them are applied in sequence.
            var feeTransactions = loanData.AccountTransactionList(AccountType.Fees).Where(t => t.TransactionDate <= date).OrderBy(t => t.TransactionSortableNumber);
            // lateFees and otherFees hold the running amount owed of each kind. lateFeesPaid grows
            // only when a payment matched by date pays late fees.
            double lateFees = 0, otherFees = 0, lateFeesPaid = 0;
            // paymentFound records that a payment matching a dated payment has been met, and done
            // ends the replay.
            bool paymentFound = false, done = false;
            foreach (var transaction in feeTransactions) {
                if (done) break;

                switch (transaction.SourceRecordType) {
                    case RecordID.Payment:
                        // Payments appear as negative amounts on the fee account, so the sign is
                        // flipped to get the amount paid.
                        double paymentAmount = -transaction.Amount;
                        // Other fees are paid first and only the rest goes to late fees. For
                        // example, late fees 25, other fees 10 and a payment of 30 leave 20 after
                        // other fees, so 20 is added to lateFeesPaid and 5 in late fees stays
                        // owed.
                        if (payments.Any(p => p.PaymentDate == transaction.TransactionDate)) {
                            paymentFound = true;
                            if (otherFees > 0) {
                                if (otherFees > paymentAmount) {
                                    otherFees -= paymentAmount;
                                    paymentAmount = 0;
                                } else {
                                    paymentAmount -= otherFees;
                                    otherFees = 0;
                                }
                            }
                            if (lateFees > 0 && paymentAmount > 0) {
                                var applied = Math.Min(lateFees, paymentAmount);
                                lateFeesPaid += applied;
                                lateFees -= applied;
                            }
                        } else {
                            // A payment entry with no payment on the same date still lowers the
                            // balances in the same order but adds nothing to lateFeesPaid. Once a
                            // matched payment has been seen, such an entry stops the replay
                            // instead.
                            if (!paymentFound) {
                                if (otherFees > paymentAmount) {
                                    otherFees -= paymentAmount;
                                    paymentAmount = 0;
                                } else {
                                    paymentAmount -= otherFees;
                                    otherFees = 0;
                                }
                                if (paymentAmount > 0 && lateFees > 0) {
                                    if (paymentAmount >= lateFees) {
                                        lateFees = 0;
                                    } else {
                                        lateFees -= paymentAmount;
                                    }
                                }
                            } else {
                                done = true;
                            }
                        }
                        break;
                    // Late fee and other fee charges raise the matching balance by the transaction
                    // amount.
                    case RecordID.LoanLateFeeSetting:
                        lateFees += transaction.Amount;
                        break;
                    case RecordID.LoanOtherFeeSetting:
                        otherFees += transaction.Amount;
                        break;
                    case RecordID.LoanAdjustment:
                        // The sign is flipped as for a payment. A negative result is a charge
                        // added to other fees, while a positive one clears late fees first and
                        // then reduces other fees, which can go below zero.
                        double adjustment = -transaction.Amount;
                        if (adjustment < 0) {
                            otherFees -= adjustment;
                        } else {
                            if (adjustment >= lateFees) {
                                adjustment -= lateFees;
                                lateFees = 0;
                            } else if (lateFees > 0 && adjustment > 0) {
                                lateFees -= adjustment;
                                adjustment = 0;
                            }
                            if (adjustment > 0) {
                                otherFees -= adjustment;
                                adjustment = 0;
                            }
                        }
                        break;
                }
            }

            var totalInterest = 0d;
            // Interest is summed over the same date-filtered payments as at the start. The late
            // fees paid are then added before the total is passed through
            // Common.NTFXJXWSKBPMNVGJDWPM.
            foreach (var payment in loanData.Payments.Where(p => p.PaymentDate <= date)) {
                totalInterest += payment.Interest;
            }
            totalInterest = Common.NTFXJXWSKBPMNVGJDWPM(totalInterest + lateFeesPaid);

            if (totalInterest == 0) {
                return 0;
            } else {
                return totalInterest;
            }
        }

        #region Filters

        /// <summary>
        /// Each filter takes one record and returns a bool, so it fits a LINQ Where. This one keeps
        /// interest settings whose first instance is on or before the current due date.
        /// </summary>
        private bool CompoundFrequencyRateFilter(LoanInterestSetting setting) {
            return setting.FirstInstance <= XXJJTLTCGHSHDVTCPQJP.Loan.CurrentDueDate;
        }

        private bool CompoundWithPaymentRateFilter(LoanInterestSetting setting) {
            return setting.FirstInstance <= XXJJTLTCGHSHDVTCPQJP.Loan.CurrentDueDate;
        }

        /// <summary>
        /// Unlike the two compound filters, the current rate is tested against the amount-due date.
        /// </summary>
        private bool CurrentRateFilter(LoanInterestSetting setting) {
            return setting.FirstInstance <= XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate;
        }

        /// <summary>
        /// Keeps interest-setting transactions dated up to and including the current due date.
        /// </summary>
        private bool InterestAssessedFilter(LoanTransaction transaction) {
            return transaction.TransactionDate <= XXJJTLTCGHSHDVTCPQJP.Loan.CurrentDueDate && transaction.SourceRecordType == RecordID.LoanInterestSetting;
        }

        private bool LateFeeSettingFilter(LoanLateFeeSetting setting) {
            return setting.EffectiveDate <= XXJJTLTCGHSHDVTCPQJP.Loan.CurrentDueDate;
        }

        /// <summary>
        /// The three payment filters share a strict test, so a payment dated on the amount-due date
        /// itself is excluded.
        /// </summary>
        private bool PaymentBeforeDueDateAnyFilter(Payment payment) {
            return payment.PaymentDate < XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate;
        }

        private bool PaymentBeforeDueDateMaxFilter(Payment payment) {
            return payment.PaymentDate < XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate;
        }

        private bool PaymentBeforeDueDateFallbackFilter(Payment payment) {
            return payment.PaymentDate < XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate;
        }

		private bool PaymentFrequencySettingFilter(LoanPaymentSetting setting) {
			return setting.FirstInstance <= XXJJTLTCGHSHDVTCPQJP.Loan.CurrentDueDate;
		}

		private bool RegularPaymentSettingFilter(LoanPaymentSetting setting) {
			return setting.FirstInstance <= XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate;
		}

		/// <summary>
		/// Matches only payment-setting transactions dated exactly on the amount-due date.
		/// </summary>
		private bool AmountDueChangeOnDueDateFilter(LoanTransaction transaction) {
			return transaction.TransactionDate == XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate &&
				transaction.SourceRecordType == RecordID.LoanPaymentSetting;
		}

		/// <summary>
		/// Only positive amounts count, so late-fee entries that are zero or negative are left out.
		/// </summary>
		private bool LateFeesChargedFilter(LoanTransaction transaction) {
			return transaction.TransactionDate <= XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate &&
				transaction.SourceRecordType == RecordID.LoanLateFeeSetting &&
				transaction.Amount > 0;
		}

		/// <summary>
		/// Accepts any source record type with a positive amount dated up to the amount-due date.
		/// </summary>
		private bool FeesChargedFilter(LoanTransaction transaction) {
			return transaction.TransactionDate <= XXJJTLTCGHSHDVTCPQJP.Loan.AmountDueDate && transaction.Amount > 0;
		}

		/// <summary>
		/// Both ends are inclusive, so a setting that begins or ends on HTDJQRKVZCCDXRTHPXXZ counts
		/// as in effect.
		/// </summary>
		private bool BorrowerSettingInEffectFilter(LoanBorrowerSetting setting) {
            return setting.DateBeginning <= HTDJQRKVZCCDXRTHPXXZ && setting.DateEnding >= HTDJQRKVZCCDXRTHPXXZ;
        }

        /// <summary>
        /// The window starts at QPCNCHRVTMGMTQGVXXKG inclusive and ends one year later exclusive,
        /// so a disbursement on the anniversary falls outside it.
        /// </summary>
        private bool MortgageInsuranceInYearFilter(EscrowDisbursement disbursement) {
            return disbursement.Date >= QPCNCHRVTMGMTQGVXXKG && disbursement.Date < QPCNCHRVTMGMTQGVXXKG.AddYears(1) && disbursement.DisbursementType == Records.EscrowDisbursementType.MortgageInsurance;
        }

        /// <summary>
        /// Uses the same one-year window as the mortgage insurance filter, for property tax
        /// disbursements.
        /// </summary>
        private bool PropertyTaxInYearFilter(EscrowDisbursement disbursement) {
            return disbursement.Date >= QPCNCHRVTMGMTQGVXXKG && disbursement.Date < QPCNCHRVTMGMTQGVXXKG.AddYears(1) && disbursement.DisbursementType == Records.EscrowDisbursementType.PropertyTax;
        }
        #endregion

    }
}
