/*
 * Maps a template tag name to a value computed from the loan held in CurrentLoan. Values come from
 * three kinds of source. The first is fields on the loan record. The second is balances from
 * PostPaymentBalanceForDate for an account type at a chosen date. The third is sums over payments,
 * transactions or principal records within date windows built from TodaysDate, DateTime.Today or
 * ExtendedPreviousDueDate. Several tags are derived from other tags by reading
 * AllTemplateTags[...].TagValue, so those referenced tags must be present there. Unknown names and
 * a missing loan both yield null, and one command tag copies every tag's rendered value to the
 * clipboard instead.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Statements;
using Evlatia;
using Evlatia.Scheduling;
using PdfSharp;
using PdfSharp.Drawing;

namespace MoneylenderEntities3.Packeting
{
	public partial class LoanPacket
	{
		/// <summary>
		/// Returns a boxed value whose type varies by tag (Double, int, DateTime, string or null),
		/// so callers cannot assume one type. Case bodies wrapped in braces get their own scope for
		/// locals such as li, q and ttl, which C# would otherwise treat as shared across the whole
		/// switch section.
		/// </summary>
		private Object GetLoanTagValue(string parameter)
		{
			// Both levels are checked because nearly every case dereferences CurrentLoan.Loan;
			// without this guard a lookup would throw when no loan is loaded.
			if (this.CurrentLoan == null || this.CurrentLoan.Loan == null)
			{
				return null;
			}

			switch (parameter)
			{
				case "CopyAllTagsAndValuesToClipBoard":
					var lst = new StringBuilder();
					var tagList = AllTemplateTags;
					// Sorted by key so the listing is alphabetical. Each line reads <TagName>:
					// value <- description, with -null- replacing the substituted text whenever
					// the tag's TagValue is null.
					foreach (var tg in tagList.OrderBy(x => x.Key))
					{
						// The command tag is left out of its own listing.
						if (tg.Key != "CopyAllTagsAndValuesToClipBoard")
						{
							var value = tg.Value.Substitute("<" + tg.Value.TagName + ">");
							if (tg.Value.TagValue == null)
							{
								value = "-null-";
							}
							lst.AppendLine("<" + tg.Value.TagName + ">: " + value + " <- " + tg.Value.Description);
						}
					}
					// Windows Forms clipboard access requires an STA thread, so this tag can only
					// be resolved from such a thread.
					System.Windows.Forms.Clipboard.SetText(lst.ToString());
					return "Tags and values have been put on the clipboard.  Open a text editor and choose Paste to review the tags and values.";
				case "LoanAccountNumber":
					return this.CurrentLoan.Loan.AccountNumber;
				case "LoanAmountDue":
					return this.CurrentLoan.Loan.AmountDue;
				case "LoanAmountDueDate":
					return this.CurrentLoan.Loan.AmountDueDate;
				case "LoanAmountDueIfLate":
					// An AmountDueDate of DateTime.MaxValue means no due date and gives 0; the
					// guard matters because AddDays on MaxValue throws. Otherwise the amount-due
					// balance is read GraceDays after the due date, e.g. the tenth day after it
					// with 10 grace days.
					return this.CurrentLoan.Loan.AmountDueDate < DateTime.MaxValue ? this.PostPaymentBalanceForDate(AccountType.AmountDue, this.CurrentLoan.Loan.AmountDueDate.AddDays(GraceDays)) : 0d;
				case "LoanAmountDueLateDate":
					return this.CurrentLoan.Loan.AmountDueDate < DateTime.MaxValue ? this.CurrentLoan.Loan.AmountDueDate.AddDays(GraceDays) : DateTime.MaxValue;
				case "LoanAmountPastDue":
					// A negative previous amount due is floored at 0. The cast unboxes, so
					// LoanPreviousAmountDue must return a Double, which is why its zero results
					// are written 0d.
					return Math.Max((Double)AllTemplateTags["LoanPreviousAmountDue"].TagValue, 0);
				case "LoanPreviousAmountDue": {
						// With a previous due date, the result is the amount-due balance after the
						// last payment on or before it. Without one, a value is produced only when
						// the schedule's last due date is earlier than CurrentDueDate, meaning the
						// loan has run past its final scheduled date; otherwise 0.
						var prevDue = PreviousDueDate;
						if (!prevDue.HasValue)
						{
							if (this.CurrentLoan.DueDates.Any() && this.CurrentLoan.DueDates.Last() < this.CurrentLoan.Loan.CurrentDueDate)
							{
								prevDue = ExtendedPreviousDueDate;
								if (!prevDue.HasValue)
								{
									return 0d;
								}
								if (this.CurrentLoan.Payments.Any(x => x.PaymentDate <= prevDue))
								{
									// The latest payment on or before prevDue, so a later payment
									// does not move the date past it.
									prevDue = this.CurrentLoan.Payments.Where(x => x.PaymentDate <= prevDue).Max(x => x.PaymentDate);
								}
								// Past the end of the schedule the smaller of the ledger and
								// amount-due balances is used, so this figure never exceeds the
								// total ledger balance.
								return Math.Min(this.PostPaymentBalanceForDate(AccountType.Ledger, prevDue.Value),
									this.PostPaymentBalanceForDate(AccountType.AmountDue, prevDue.Value));
							}
							else
							{
								return 0d;
							}
						}

						// Snaps prevDue back to the latest payment on or before it. With a
						// previous due date on the 1st and payments on the 20th of the prior month
						// and on the 5th, the balance is read as of the 20th.
						if (this.CurrentLoan.Payments.Any(x => x.PaymentDate <= prevDue))
						{
							prevDue = this.CurrentLoan.Payments.Where(x => x.PaymentDate <= prevDue).Max(x => x.PaymentDate);
						}
						return this.PostPaymentBalanceForDate(AccountType.AmountDue, prevDue.Value);
					}

				case "LoanBalloonDate":
					// GetBalloonPayment must run before BalloonPayment is read; a null
					// BalloonPayment yields null through the ?. operator.
					this.GetBalloonPayment();
					return this.BalloonPayment?.PaymentDate;
				case "LoanBalloonAmount":
					this.GetBalloonPayment();
					return this.BalloonPayment?.Amount;
				case "LoanChargeOffAmount":
					return this.CurrentLoan.Loan.ChargeOffAmount;
				case "LoanCheckIssueDate":
					// Both check tags read the first principal record and return null when there
					// are no records.
					if (this.CurrentLoan.Principal.Count < 1)
					{
						return null;
					}
					return this.CurrentLoan.Principal[0].DatePaid;
				case "LoanCheckNumber":
					if (this.CurrentLoan.Principal.Count < 1)
					{
						return null;
					}
					return this.CurrentLoan.Principal[0].CheckNumber;
				case "LoanClosed":
					// Any status other than Open reports Closed.
					if (this.CurrentLoan.Loan.Closed != LoanClosedStatuses.Open)
					{
						return "Closed";
					}
					return "Open";
				case "LoanCloseDate":
					return this.CurrentLoan.Loan.ClosedDate;
				case "LoanCollateral":
					return this.CurrentLoan.Loan.Collateral;
				case "LoanCompoundFrequency": {
						if (this.CurrentLoan.Rates.Count < 1) { return ""; }
						// Uses the last rate entry with a positive rate. When it follows the
						// payment schedule, the LoanPaymentFrequency text is reused; otherwise the
						// rate's own schedule is described. With no such entry, an empty string.
						var li = this.CurrentLoan.Rates.LastOrDefault(x => x.Rate > 0);
						if (li == null) { return ""; }
						if (li.FollowPaymentSchedule)
						{
							return AllTemplateTags["LoanPaymentFrequency"].TagValue;
						}
						return ScheduleManager.GetScheduleAsText(li);
					}
				case "LoanCompoundWithPayment": {
						if (this.CurrentLoan.Rates.Count < 1) { return ""; }
						// Unlike LoanCompoundFrequency, this picks the last non-zero rate, so a
						// negative rate entry can be chosen here but not there.
						var li = this.CurrentLoan.Rates.LastOrDefault(x => x.Rate != 0);
						if (li == null) { return ""; }
						if (!li.FollowPaymentSchedule)
						{
							return "Interest on Separate Schedule";
						}
						return "Interest on Payment Schedule";
					}
				case "LoanComputationDate":
					return this.CurrentLoan.Loan.CalculationDate;
				case "LoanCurrentDailyRate": {
						// Builds on LoanCurrentRate; a missing or non-positive rate gives 0.
						var rate = (Double?)AllTemplateTags["LoanCurrentRate"].TagValue;
						if (rate == null || rate <= 0)
						{
							return 0d;
						}
						// A loan DailyInterestModifier of 0 falls back to the calculator's default
						// modifier, and the resulting factor is multiplied by the current rate.
						return CalculatorManager.GetDailyRateFactor(this.CurrentLoan.Loan.DailyInterestModifier == 0 ? NyxCalculator.InterestModifier : this.CurrentLoan.Loan.DailyInterestModifier, NyxCalculator.InterestModifier) * rate;
					}
				case "LoanCurrentFees":
					return this.PostPaymentBalanceForDate(AccountType.Fees, this.CurrentLoan.Loan.CurrentDueDate);
				case "LoanCurrentPaymentDate":
					return this.CurrentLoan.Loan.CurrentDueDate;
				case "LoanCurrentPaymentNumber":
					// IndexOf is zero-based, so +1 gives a one-based number; a date not in
					// DueDates gives -1 + 1 = 0.
					return this.CurrentLoan.DueDates.IndexOf(this.CurrentLoan.Loan.CurrentDueDate) + 1;
				case "LoanDuePaymentNumber":
					return this.CurrentLoan.DueDates.IndexOf(this.CurrentLoan.Loan.AmountDueDate) + 1;
				case "LoanCurrentRate":
					{
						if (this.CurrentLoan.Rates.Count < 1)
						{
							return null;
						}
						var li = this.CurrentLoan.Rates.LastOrDefault(x => x.Rate != 0);
						// The rate is evaluated as of AmountDueDate; null when no non-zero rate
						// entry exists.
						return li?.GetInterestRate(this.CurrentLoan.Loan.AmountDueDate, RateSettings);
					}
				case "LoanCycle":
					return this.CurrentLoan.Loan.M2Cycle;
				case "LoanDownPayment":
					return this.CurrentLoan.Loan.DownPayment;
				case "LoanDueFees":
					return this.PostPaymentBalanceForDate(AccountType.Fees, this.CurrentLoan.Loan.AmountDueDate);
				case "LoanDueInterest":
					return this.PostPaymentBalanceForDate(AccountType.Interest, this.CurrentLoan.Loan.AmountDueDate);
				case "LoanDuePrincipal":
					// Loans with no regular payment schedule report 0 without consulting the other
					// tags.
					if (this.CurrentLoan.RegularPayments.Count < 1) { return (Double)0; }
					// The principal due is the amount due less interest, fees and escrow: 500 due
					// with 120 interest, 30 fees and 50 escrow leaves 300. Each cast unboxes, so
					// all four tags must hold Double values.
					return (Double)AllTemplateTags["LoanAmountDue"].TagValue
						- (Double)AllTemplateTags["LoanDueInterest"].TagValue
						- (Double)AllTemplateTags["LoanDueFees"].TagValue
						- (Double)AllTemplateTags["EscrowTotalDue"].TagValue;
				case "LoanFinalPaymentDate":
					return this.CurrentLoan.DueDates.LastOrDefault();
				case "LoanFirstInterestDate":
					if (this.CurrentLoan.Rates.Count < 1)
					{
						return null;
					}
					return this.CurrentLoan.Rates[0].FirstInstance;
				case "LoanFirstPaymentDate":
					return this.CurrentLoan.DueDates.FirstOrDefault();
				case "LoanFutureDueDate1":
					{
						// The Nth future date lies N positions after AmountDueDate in DueDates.
						// With AmountDueDate at index 2 of five dates, this gives index 3, while
						// LoanFutureDueDate3 gives index 5, which is past the end, so null. If
						// AmountDueDate is absent, IndexOf gives -1 and this tag returns the first
						// due date.
						var j = this.CurrentLoan.DueDates.IndexOf(this.CurrentLoan.Loan.AmountDueDate) + 1;
						if (j < this.CurrentLoan.DueDates.Count)
						{
							return this.CurrentLoan.DueDates[j];
						}
						return null;
					}
				case "LoanFutureDueDate2":
					{
						var j = this.CurrentLoan.DueDates.IndexOf(this.CurrentLoan.Loan.AmountDueDate) + 2;
						if (j < this.CurrentLoan.DueDates.Count)
						{
							return this.CurrentLoan.DueDates[j];
						}
						return null;
					}
				case "LoanFutureDueDate3":
					{
						var j = this.CurrentLoan.DueDates.IndexOf(this.CurrentLoan.Loan.AmountDueDate) + 3;
						if (j < this.CurrentLoan.DueDates.Count)
						{
							return this.CurrentLoan.DueDates[j];
						}
						return null;
					}
				case "LoanFutureDueDate4":
					{
						var j = this.CurrentLoan.DueDates.IndexOf(this.CurrentLoan.Loan.AmountDueDate) + 4;
						if (j < this.CurrentLoan.DueDates.Count)
						{
							return this.CurrentLoan.DueDates[j];
						}
						return null;
					}
				case "LoanFutureDueDate5":
					{
						var j = this.CurrentLoan.DueDates.IndexOf(this.CurrentLoan.Loan.AmountDueDate) + 5;
						if (j < this.CurrentLoan.DueDates.Count)
						{
							return this.CurrentLoan.DueDates[j];
						}
						return null;
					}
				case "LoanFutureDueDate6":
					{
						var j = this.CurrentLoan.DueDates.IndexOf(this.CurrentLoan.Loan.AmountDueDate) + 6;
						if (j < this.CurrentLoan.DueDates.Count)
						{
							return this.CurrentLoan.DueDates[j];
						}
						return null;
					}
				case "LoanGracePeriod":
					return this.GraceDays;
				case "LoanInitialRate":
					if (this.CurrentLoan.Rates.Count < 1) { return 0; }
					// The first rate entry's rate is taken as of its own FirstInstance; with no
					// rate entries the result is the int 0.
					return this.CurrentLoan.Rates[0].GetInterestRate(this.CurrentLoan.Rates[0].FirstInstance, RateSettings);
				case "LoanInterestAndPointsPaidLastYear": {
						// For a TodaysDate in year Y, the window runs from January 1 of Y-1 up to
						// but not including January 1 of Y. Points paid are added only when the
						// loan originated inside that window.
						var q = new DateTime(this.TodaysDate.Year - 1,1,1);
						var res = this.CurrentLoan.Payments.Where(x => x.PaymentDate >= q && x.PaymentDate < q.AddYears(1)).Sum(x => x.Interest);
						if (this.CurrentLoan.Loan.OriginationDate >= q && this.CurrentLoan.Loan.OriginationDate < q.AddYears(1))
						{
							res += this.CurrentLoan.Loan.PointsPaid;
						}
						return res;
					}
				case "LoanInterestAndPointsPaidYTD": {
						var q = new DateTime(this.TodaysDate.Year, 1, 1);
						// Year-to-date windows start on January 1 of TodaysDate's year and include
						// TodaysDate itself.
						var res = this.CurrentLoan.Payments.Where(x => x.PaymentDate >= q && x.PaymentDate <= this.TodaysDate).Sum(x => x.Interest);
						if (this.CurrentLoan.Loan.OriginationDate >= q && this.CurrentLoan.Loan.OriginationDate <= this.TodaysDate)
						{
							res += this.CurrentLoan.Loan.PointsPaid;
						}
						return res;
					}
				case "LoanInterestAssessed":
					// Only negative interest transactions are summed, so the result is zero or
					// negative. The null and empty checks return 0d before the list is enumerated.
					if (this.CurrentLoan.Transactions(AccountType.Interest) == null
						|| this.CurrentLoan.Transactions(AccountType.Interest).Count < 1)
					{
						return 0d;
					}
					return this.CurrentLoan.Transactions(AccountType.Interest).Where(x => x.Amount < 0).Sum(x => x.Amount);
				case "LoanInterestPaidLastYear": {
						// interest paid
						var q1 = new DateTime(this.TodaysDate.Year - 1, 1, 1);
						return this.CurrentLoan.Payments.Where(x => x.PaymentDate >= q1 && x.PaymentDate < q1.AddYears(1)).Sum(x => x.Interest);
					}
				case "LoanInterestEarnedLastYear": {
						var q = new DateTime(this.TodaysDate.Year - 1, 1, 1);
						var r = q.AddYears(1);
						// Sums every interest transaction in the prior calendar year with its
						// sign, unlike LoanInterestAssessed, which keeps only negative amounts.
						return this.CurrentLoan.Transactions(AccountType.Interest)
							.Where(x => x.TransactionDate >= q && x.TransactionDate < r).Sum(x => x.Amount);
					}
				case "LoanInterestPaidYTD":
					{
						// interest paid
						var q = new DateTime(this.TodaysDate.Year, 1, 1);
						return this.CurrentLoan.Payments.Where(x => x.PaymentDate >= q && x.PaymentDate <= this.TodaysDate).Sum(x => x.Interest);
					}
				case "LoanInterestRepaid":
					return this.CurrentLoan.Payments.Sum(x => x.Interest);
				case "LoanLateFee":
					if (this.CurrentLoan.LateFees.Count < 1) { return "None"; }
					// The last late-fee setting with a positive amount supplies the text; if none
					// has one, None.
					var pay = this.CurrentLoan.LateFees.LastOrDefault(x => x.FeeAmount > 0);
					if (pay != null)
					{
						return pay.RetrieveLateFeeValueText(this.CurrentLoan);
					}
					return "None";
				case "LoanMaturationDate":
					return AllTemplateTags["LoanFinalPaymentDate"].TagValue;
				case "LoanNewFees": {
						// New fees are the rise in the fee balance between a reference date and
						// AmountDueDate. The reference date starts as ExtendedPreviousDueDate. If
						// regular payments exist, it moves to the later of that date and the
						// newest OldestDueDate among them, or to the latest regular payment date
						// when there is no previous due date.
						var pd = this.ExtendedPreviousDueDate;

						if (this.CurrentLoan.Payments.Any(x => x.PaymentType == PaymentTypes.Regular))
						{
							if (pd.HasValue)
							{
								pd = new[] { this.CurrentLoan.Payments.Where(x => x.PaymentType == PaymentTypes.Regular).Max(x => x.OldestDueDate), pd.Value }.Max();
							}
							else
							{
								pd = this.CurrentLoan.Payments.Where(x => x.PaymentType == PaymentTypes.Regular).Max(x => x.PaymentDate);
							}
						}

						Double prevBal = 0;
						if (pd.HasValue)
						{
							prevBal = this.PostPaymentBalanceForDate(AccountType.Fees, pd.Value);
						}
						// A fee balance of 40 at the reference date and 65 at AmountDueDate gives
						// 25. A falling balance is floored at 0, and with no reference date the
						// whole fee balance counts.
						var currBal = this.PostPaymentBalanceForDate(AccountType.Fees, this.CurrentLoan.Loan.AmountDueDate);
						return NyxCalculator.PreciseObjectValue((Double)(Math.Max(currBal - prevBal, 0)));
					}
				case "LoanNextPaymentDate":
					return this.CurrentLoan.Loan.NextPaymentDue;
				case "LoanNextPaymentLateDate":
					// MaxValue is passed through unchanged because AddDays on it would throw.
					return this.CurrentLoan.Loan.NextPaymentDue < DateTime.MaxValue ? this.CurrentLoan.Loan.NextPaymentDue.AddDays(GraceDays) : this.CurrentLoan.Loan.NextPaymentDue;
				case "LoanNextPaymentNumber":
					return this.CurrentLoan.DueDates.IndexOf(this.CurrentLoan.Loan.NextPaymentDue) + 1;
				case "LoanOpenDate":
					return AllTemplateTags["LoanOriginationDate"].TagValue;
				case "LoanOriginationDate":
					return this.CurrentLoan.Loan.OriginationDate;
				case "LoanOverallBalance":
					return this.CurrentLoan.Loan.OverallBalance;
				case "LoanOwnershipDate":
					return this.CurrentLoan.Loan.OwnershipDate;
				case "LoanPaidThroughDate":
					return this.CurrentLoan.Loan.PaidThrough;
				case "LoanPaymentCount":
					return this.CurrentLoan.DueDates.Count();
				case "LoanPaymentFrequency":
					if (this.CurrentLoan.RegularPayments.Count < 1) { return null; }
					// The schedule in effect is the last regular payment whose FirstInstance is on
					// or before CurrentDueDate.
					return ScheduleManager.GetScheduleAsText(this.CurrentLoan.RegularPayments.LastOrDefault(x => x.FirstInstance <= this.CurrentLoan.Loan.CurrentDueDate));
				case "LoanPointsPaid":
					return this.CurrentLoan.Loan.PointsPaid;
				case "LoanPointsPaidYTD": {
						var q = new DateTime(this.TodaysDate.Year, 1, 1);
						if (this.CurrentLoan.Loan.OriginationDate >= q && this.CurrentLoan.Loan.OriginationDate <= this.TodaysDate)
						{
							return this.CurrentLoan.Loan.PointsPaid;
						}
						return 0;
					}
				case "LoanPointsPaidLastYear": {
						var q = new DateTime(this.TodaysDate.Year - 1, 1, 1);
						if (this.CurrentLoan.Loan.OriginationDate >= q && this.CurrentLoan.Loan.OriginationDate < q.AddYears(1))
						{
							return this.CurrentLoan.Loan.PointsPaid;
						}
						return 0;
					}
				case "LoanPrincipal":
					{
						// Amount of the first principal record, or 0 when there are none.
						// LoanPrincipalDisbursed sums all records, and LoanRecentPrincipalAmount
						// takes the last.
						var li = this.CurrentLoan.Principal.FirstOrDefault(); 
						return li == null ? 0 : li.PrincipalAmount;
					}
				case "LoanPrincipalBalance":
					return this.CurrentLoan.Loan.PrincipalBalance;
				case "LoanPrincipalDisbursed":
					return this.CurrentLoan.Principal.Sum(x => x.PrincipalAmount);
				case "LoanPrincipalPaidLastYear": {
						// principal paid
						var q1 = new DateTime(this.TodaysDate.Year - 1, 1, 1);
						return this.CurrentLoan.Payments.Where(x => x.PaymentDate >= q1 && x.PaymentDate < q1.AddYears(1)).Sum(x => x.Principal);
					}
				case "LoanPrincipalPaidYTD":
					{
						// principal paid
						var q = new DateTime(this.TodaysDate.Year, 1, 1);
						return this.CurrentLoan.Payments.Where(x => x.PaymentDate >= q && x.PaymentDate <= this.TodaysDate).Sum(x => x.Principal);
					}
				case "LoanPrincipalRepaid":
					return this.CurrentLoan.Payments.Sum(x => x.Principal);
				case "LoanPurchasePrice":
					// Principal plus down payment, both unboxed as Double from the tag table.
					return (Double)AllTemplateTags["LoanPrincipal"].TagValue + (Double)AllTemplateTags["LoanDownPayment"].TagValue;
				case "LoanRegularPayment": {
						// Picks the regular payment in effect at AmountDueDate. Fixed-amount and
						// forced-interest modes add FixedAdditional to PaymentAmount.
						// InterestIsAmountDue uses the last amount-due transaction dated on or
						// before that payment's FirstInstance. Other modes give 0.
						var li = this.CurrentLoan.RegularPayments.LastOrDefault(x => x.FirstInstance <= this.CurrentLoan.Loan.AmountDueDate);
						if (li == null)
						{
							return 0d;
						}
						switch (li.PaymentMode)
						{
							case PaymentMode.FixedAmount:
							case PaymentMode.ForcedInterest:
								return li.PaymentAmount + li.FixedAdditional;
							case PaymentMode.InterestIsAmountDue:
								var li2 = this.CurrentLoan.Transactions(AccountType.AmountDue).LastOrDefault(x => x.TransactionDate <= li.FirstInstance);
								if (li2 == null) { return 0d; }
								if (li2 == null) { return 0d; }
								return li2.Amount;
						}
						return 0d;
					}
				case "LoanRegularPITIPayment":
					// Regular payment plus the current escrow charge, each passed through Nz4M
					// before adding, with the sum passed through PreciseObjectValue.
					return NyxCalculator.PreciseObjectValue(AllTemplateTags["LoanRegularPayment"].TagValue.Nz4M() + AllTemplateTags["EscrowCurrentCharge"].TagValue.Nz4M());
				case "LoanSimpleInterest":
					return this.CurrentLoan.Loan.CompoundingInterest ? "Compound" : "Simple";
				case "LoanStatus":
					return this.CurrentLoan.Loan.LateStatus;
				case "LoanTodaysBalance":
				case "LoanTodaysOverallBalance":
					// These tags use the system date DateTime.Today, not the TodaysDate member
					// used by the year-based tags; paired names share one case because they
					// resolve to the same balance.
					return this.PostPaymentBalanceForDate(AccountType.Ledger, DateTime.Today);
				case "LoanTodaysOtherFees":
				case "LoanTodaysFees":
					return this.PostPaymentBalanceForDate(AccountType.Fees, DateTime.Today);
				case "LoanTodaysPrincipalBalance":
					return this.PostPaymentBalanceForDate(AccountType.Principal, DateTime.Today);
				case "LoanTodaysInterestBalance":
					return this.PostPaymentBalanceForDate(AccountType.Interest, DateTime.Today);
				case "LoanTodaysAmountDue":
					return this.PostPaymentBalanceForDate(AccountType.AmountDue, DateTime.Today);
				case "LoanTodaysInterestBearing":
					return this.PostPaymentBalanceForDate(AccountType.InterestBearing, DateTime.Today);
				case "LoanTodaysExtension1Balance":
					return this.PostPaymentBalanceForDate(AccountType.ExtensionAccount1, DateTime.Today);
				case "LoanTodaysExtension2Balance":
					return this.PostPaymentBalanceForDate(AccountType.ExtensionAccount2, DateTime.Today);
				case "LoanTodaysExtension3Balance":
					return this.PostPaymentBalanceForDate(AccountType.ExtensionAccount3, DateTime.Today);
				case "LoanTotalDue":
					return AllTemplateTags["LoanAmountDue"].TagValue;
				case "LoanTotalLateFeesCharged":
					// Counts only positive fee transactions whose source record type is the
					// late-fee setting; LoanTotalFeesCharged drops that filter.
					return this.CurrentLoan.Transactions(AccountType.Fees).Where(x => x.Amount > 0 && x.SourceRecordType == RecordID.LoanLateFeeSetting).Sum(x => x.Amount);
				case "LoanTotalFeesCharged":
					return this.CurrentLoan.Transactions(AccountType.Fees).Where(x => x.Amount > 0).Sum(x => x.Amount);
				case "LoanTotalFees":
					return AllTemplateTags["LoanDueFees"].TagValue;
				case "LoanTotalPaidLastYear": {
						// total paid
						var q2 = new DateTime(this.TodaysDate.Year - 1, 1, 1);
						return this.CurrentLoan.Payments.Where(x => x.PaymentDate >= q2 && x.PaymentDate < q2.AddYears(1)).Sum(x => x.Amount);
					}
				case "LoanTotalPaidYTD":
					{
						// total paid
						var q = new DateTime(this.TodaysDate.Year, 1, 1);
						return this.CurrentLoan.Payments.Where(x => x.PaymentDate >= q && x.PaymentDate <= this.TodaysDate).Sum(x => x.Amount);
					}
				case "LoanTotalPaidAllTime":
					// All-time totals stop at TodaysDate, so payments dated after it are left out.
					return this.CurrentLoan.Payments.Where(x => x.PaymentDate <= this.TodaysDate).Sum(x => x.Amount);
				case "LoanCreditLimit":
					return this.CurrentLoan.Loan.CreditLimit;
				case "LoanAvailableCredit":
					return this.CurrentLoan.Loan.AvailableCredit;
				case "LoanPaymentsSinceLastDueDate":
					// Each since-last-due-date tag sums one payment component dated on or after
					// ExtendedPreviousDueDate, rounding the running total at each step through
					// PreciseObjectValue. With no such date the result is 0, returned here as an
					// int and as 0d in the others.
					if (!this.ExtendedPreviousDueDate.HasValue)
					{
						return 0;
					}
					{
						var ttl = (Double)0;
						foreach (var li in this.CurrentLoan.Payments.Where(x => x.PaymentDate >= this.ExtendedPreviousDueDate.Value))
						{
							ttl = NyxCalculator.PreciseObjectValue(ttl + li.Amount);
						}
						return ttl;
					}
				case "LoanInterestPaidSinceLastDueDate":
					if (!this.ExtendedPreviousDueDate.HasValue)
					{
						return 0d;
					}
					{
						var ttl = (Double)0;
						foreach (var li in this.CurrentLoan.Payments.Where(x => x.PaymentDate >= this.ExtendedPreviousDueDate.Value))
						{
							ttl = NyxCalculator.PreciseObjectValue(ttl + li.Interest);
						}
						return ttl;
					}
				case "LoanPrincipalPaidSinceLastDueDate":
					if (!this.ExtendedPreviousDueDate.HasValue)
					{
						return 0d;
					}
					{
						var ttl = (Double)0;
						foreach (var li in this.CurrentLoan.Payments.Where(x => x.PaymentDate >= this.ExtendedPreviousDueDate.Value))
						{
							ttl = NyxCalculator.PreciseObjectValue(ttl + li.Principal);
						}
						return ttl;
					}
				case "LoanFeesPaidSinceLastDueDate":
					if (!this.ExtendedPreviousDueDate.HasValue)
					{
						return 0d;
					}
					{
						var ttl = (Double)0;
						foreach (var li in this.CurrentLoan.Payments.Where(x => x.PaymentDate >= this.ExtendedPreviousDueDate.Value))
						{
							ttl = NyxCalculator.PreciseObjectValue(ttl + li.Fees);
						}
						return ttl;
					}
				case "LoanEscrowPaidSinceLastDueDate":
					if (!this.ExtendedPreviousDueDate.HasValue)
					{
						return 0d;
					}
					{
						var ttl = (Double)0;
						foreach (var li in this.CurrentLoan.Payments.Where(x => x.PaymentDate >= this.ExtendedPreviousDueDate.Value))
						{
							ttl = NyxCalculator.PreciseObjectValue(ttl + li.Escrow);
						}
						return ttl;
					}
				case "LoanRecentPrincipalAmount":
					{
						var li = this.CurrentLoan.Principal.LastOrDefault();
						return li == null ? 0 : li.PrincipalAmount;
					}
				case "LoanRecentPrincipalDate":
					{
						var li = this.CurrentLoan.Principal.LastOrDefault();
						// With no principal records the date is DateTime.MinValue, where
						// LoanCheckIssueDate returns null.
						return li == null ? DateTime.MinValue : li.DatePaid;
					}
				default:
					break;
			}
			// Unknown tag names fall through to here and, like a missing loan, yield null.
			return null;
		}
	}
}
