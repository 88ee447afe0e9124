/*
 * Charges simple interest on a loan balance, posting it through the context whenever a scheduled
 * date, a qualifying posting or a payment falls after the last interest date. ChargeInterest
 * counts the days since lastInterestDate, picks the interest setting in effect, gets the amount
 * from CalculateInterest, and posts it to the Interest and Ledger accounts, and also to
 * InterestBearing when compounding. lastInterestDate is the shared state. setStartingDate must set
 * it before any charge, and each charge moves it forward so a span is not charged twice.
 * QuotePayoff works out a per-diem and accrued interest from the context's transaction lists and
 * writes them into the quote instead of posting.
 */
using System;
using System.Linq;

namespace MoneylenderEntities3.Calculator
{
	public class SimpleInterestModule : MoneylenderEntities3.Calculator.ILoanModule
	{
		private int currentSettingIndex;
		private System.Collections.Generic.List<MoneylenderEntities3.Records.LoanInterestSetting> interestSettings;
		private bool compoundInterest;
		private bool finished;
		private MoneylenderEntities3.DailyInterestModifier dailyInterestModifier;
		private bool roundDailyInterest;
		private System.DateTime lastInterestDate = System.DateTime.MinValue;
		private System.DateTime endDate;
		private bool thirtyDayMonths;
		private System.Collections.Generic.List<System.DateTime> scheduledDates;
		/// <summary>
		/// Returns DateTime.MaxValue when the schedule is null or empty, which is later than any
		/// real date. Otherwise it returns the earliest pending scheduled date.
		/// </summary>
		public System.DateTime NextDate
		{
			get
			{
				if (scheduledDates == null || scheduledDates.Count < 1)
				{
					return System.DateTime.MaxValue;
				}
				if (scheduledDates == null || !System.Linq.Enumerable.Any(scheduledDates))
				{
					return System.DateTime.MaxValue;
				}
				return scheduledDates.First();
			}
		}
		public void PreInitialize(MoneylenderEntities3.Calculator.NZGDWNTWTTTWCQCJVXNH context, MoneylenderEntities3.IPortfolioAccess portfolio, MoneylenderEntities3.Records.Loan loanRecord)
		{
		}
		private void OnDateReached(MoneylenderEntities3.Calculator.NZGDWNTWTTTWCQCJVXNH context, System.DateTime date)
		{
			if (finished)
			{
				return;
			}
			if (lastInterestDate < date)
			{
				ChargeInterest(context, date);
			}
		}
		private void OnTransactionPosted(MoneylenderEntities3.Calculator.NZGDWNTWTTTWCQCJVXNH context, MoneylenderEntities3.Records.AccountType accountType, double amount, System.DateTime date, MoneylenderEntities3.RecordID sourceRecordType, System.Guid sourceId)
		{
			if (finished)
			{
				return;
			}
			// Only postings from a LoanPaymentSetting, or postings to the InterestBearing or
			// Principal accounts, trigger a catch-up charge before the balance changes.
			if (sourceRecordType != MoneylenderEntities3.RecordID.LoanPaymentSetting && accountType != MoneylenderEntities3.Records.AccountType.InterestBearing && accountType != MoneylenderEntities3.Records.AccountType.Principal)
			{
				return;
			}
			if (lastInterestDate < date)
			{
				ChargeInterest(context, date);
			}
		}
		private void OnPaymentReceived(MoneylenderEntities3.Calculator.NZGDWNTWTTTWCQCJVXNH context, double amount, System.DateTime date, MoneylenderEntities3.PaymentTypes paymentType, MoneylenderEntities3.Records.Payment payment)
		{
			if (finished)
			{
				return;
			}
			if (lastInterestDate >= date)
			{
				return;
			}
			ChargeInterest(context, date);
		}
		private void ChargeInterest(MoneylenderEntities3.Calculator.NZGDWNTWTTTWCQCJVXNH context, System.DateTime date)
		{
			if (date > endDate)
			{
				return;
			}
			// Whole days since the last charge, truncated, so any time-of-day part is dropped. On
			// the first charge lastInterestDate is the start date given to setStartingDate unless
			// it found an earlier interest posting.
			var days = (int)date.Subtract(lastInterestDate).TotalDays;
			// Evens each month out to 30 days. From Jan 15 to Feb 15 is 31 days, and January's 31
			// - 30 = 1 is subtracted, giving 30. From Feb 15 to Mar 15 in a non-leap year is 28
			// days, and 28 - 30 = -2 is subtracted, also giving 30.
			if (thirtyDayMonths && date.Month != lastInterestDate.Month)
			{
				int daysInMonth = System.DateTime.DaysInMonth(lastInterestDate.Year, lastInterestDate.Month);
				daysInMonth = daysInMonth - 30;
				days = days - daysInMonth;
			}
			// Advanced before the balance and amount checks, so a span with a zero balance or zero
			// interest is skipped for good rather than charged later.
			lastInterestDate = date;
			// Pops the schedule head only when this charge lands exactly on it, so NextDate moves
			// on. Charges on other dates leave the schedule alone.
			if (System.Linq.Enumerable.Any(scheduledDates) && scheduledDates.First() == lastInterestDate)
			{
				scheduledDates.RemoveAt(0);
			}
			// Moves forward to the last setting whose FirstInstance is strictly before the charge
			// date, and never moves back. With settings starting Jan 1 and Mar 1, a charge on Mar
			// 1 still uses the January setting, while one on Mar 2 switches.
			while (currentSettingIndex < interestSettings.Count - 1 && interestSettings[currentSettingIndex + 1].FirstInstance < lastInterestDate)
			{
				currentSettingIndex++;
			}
			if (currentSettingIndex == interestSettings.Count)
			{
				finished = true;
				return;
			}
			MoneylenderEntities3.Records.LoanInterestSetting setting = interestSettings[currentSettingIndex];
			double balance = context.WFTFJFQNCLRDMPSGBNGK.Balance;
			if (balance <= 0)
			{
				return;
			}
			string description;
			double interest = CalculateInterest(
					balance,
					days,
					dailyInterestModifier,
					setting.TFPLDPNMKKKQZHMTSXTZ(
						date,
						context.BJZBKPCZWLTDWDFKTVRZ),
					roundDailyInterest,
					out description);
			if (interest <= 0)
			{
				return;
			}
			// Joins the calculation text and the setting's description, and trims the result so an
			// empty description leaves no stray space.
			description = (description + " " + setting.Description).Trim();
			context.QJVJTJBKPJQHSTMPFCHK(MoneylenderEntities3.Records.AccountType.Interest, interest, lastInterestDate, setting.LoanInterestID, MoneylenderEntities3.RecordID.LoanInterestSetting, description);
			if (compoundInterest)
			{
				context.QJVJTJBKPJQHSTMPFCHK(MoneylenderEntities3.Records.AccountType.InterestBearing, interest, lastInterestDate, setting.LoanInterestID, MoneylenderEntities3.RecordID.LoanInterestSetting, description);
			}
			context.QJVJTJBKPJQHSTMPFCHK(MoneylenderEntities3.Records.AccountType.Ledger, interest, lastInterestDate, setting.LoanInterestID, MoneylenderEntities3.RecordID.LoanInterestSetting, description);
		}
		public static double CalculateInterest(double balance, int days, MoneylenderEntities3.DailyInterestModifier modifier, double rate, bool roundDaily, out string description)
		{
			description = "";
			if (balance <= 0)
			{
				return 0;
			}
			double interest;
			// With roundDaily, the one-day amount goes through MDXZTKVRPXPWGPXVPKLH before it is
			// multiplied by days, and the product goes through it again. Otherwise the whole
			// product passes through it once, so the two paths can differ by the treatment of the
			// per-day figure.
			if (roundDaily)
			{
				interest = MoneylenderEntities3.Common.MDXZTKVRPXPWGPXVPKLH(balance * MoneylenderEntities3.Calculator.CalculatorManager.VQHLXCTCSMHQXLVWGPQN(modifier) * rate / 100.0);
				interest = MoneylenderEntities3.Common.MDXZTKVRPXPWGPXVPKLH(interest * days);
			}
			else
			{
				interest = MoneylenderEntities3.Common.MDXZTKVRPXPWGPXVPKLH(balance * MoneylenderEntities3.Calculator.CalculatorManager.VQHLXCTCSMHQXLVWGPQN(modifier) * days * rate / 100.0);
			}
			description = "Finance Charge - " + MoneylenderEntities3.Common.KLNXRRWBVKHBPKDQRLBG(balance) + " x " + days + " days @ " + MoneylenderEntities3.Common.GMDZBVLSGMPNKLVVPCLX(rate) + "%";
			return interest;
		}
		/// <summary>
		/// Charges only when the date equals the head of the schedule exactly. Other dates do
		/// nothing here.
		/// </summary>
		public void PerformTansaction(MoneylenderEntities3.Calculator.NZGDWNTWTTTWCQCJVXNH context, System.DateTime date)
		{
			if (scheduledDates != null && System.Linq.Enumerable.Any(scheduledDates) && date == scheduledDates.First())
			{
				ChargeInterest(context, date);
			}
		}
		public void Unload(MoneylenderEntities3.Calculator.NZGDWNTWTTTWCQCJVXNH context, MoneylenderEntities3.IPortfolioAccess portfolio)
		{
			context.GXRWGFZSBMWJKJGFMHMR -= OnPaymentReceived;
			context.TKQDCFSBVGPLZDBGRFBR -= OnTransactionPosted;
		}
		public void QuotePayoff(MoneylenderEntities3.Calculator.NZGDWNTWTTTWCQCJVXNH context, System.DateTime payoffDate, System.DateTime untilDate, MoneylenderEntities3.Calculator.WCGZBZNXMPSPGVMLBVMT quote)
		{
			var date = payoffDate;
			quote.DailyInterest = 0;
			quote.DailyInterestDescription = "Not Applicable";
			// If either list is empty, the quote keeps zero and "Not Applicable".
			if (context.BKCDJRPXFJMBSWBFRKFM.Count < 1)
			{
				return;
			}
			if (context.BWXBTJFTQSQXPBFTZBFJ.Count < 1)
			{
				return;
			}
			// Uses the latest setting that started on or before the payoff date. A quote is only
			// produced for Simple interest types.
			MoneylenderEntities3.Records.LoanInterestSetting setting = interestSettings.LastOrDefault(s => s.FirstInstance <= date);
			if (setting == null)
			{
				return;
			}
			if (setting.InterestType != MoneylenderEntities3.InterestTypes.Simple)
			{
				return;
			}
			System.DateTime? invoice = null;
			// Accrual starts from the last interest posting on or before the payoff date. Failing
			// that, it starts from the first entry of LDJNQSRJRGXGSKLGHXDJ, or from the payoff
			// date itself, which gives zero days unless InterestOnDayOfClosing adds one.
			var lastInterest = context.BKCDJRPXFJMBSWBFRKFM.LastOrDefault(t => t.TransactionDate <= date &&
					t.SourceRecordType == MoneylenderEntities3.RecordID.LoanInterestSetting);
			if (lastInterest == null)
			{
				invoice = context.LDJNQSRJRGXGSKLGHXDJ.Any() ? context.LDJNQSRJRGXGSKLGHXDJ.First().TransactionDate : date;
			}
			else
			{
				invoice = lastInterest.TransactionDate;
			}
			// The balance is the AccountBalance of the last entry dated on or before the payoff
			// date, or 0 if there is none.
			double balance = context.LDJNQSRJRGXGSKLGHXDJ.Any(t => t.TransactionDate <= date) ?
					context.LDJNQSRJRGXGSKLGHXDJ.Last(t => t.TransactionDate <= date).AccountBalance :
					0;
			double perDiem = MoneylenderEntities3.Common.MDXZTKVRPXPWGPXVPKLH(MoneylenderEntities3.Calculator.CalculatorManager.VQHLXCTCSMHQXLVWGPQN(context.KDKTBHNRWKXBPBQXFLBZ.DailyInterestModifier) *
				setting.TFPLDPNMKKKQZHMTSXTZ(date, context.BJZBKPCZWLTDWDFKTVRZ) / 100.0 * balance);
			quote.PerDiemInterest = perDiem;
			// Counts the closing day itself. From an invoice on Mar 1 to a payoff on Mar 10 this
			// gives 10 days instead of 9. The rate is then looked up at the shifted date.
			if (quote.InterestOnDayOfClosing)
			{
				date = date.AddDays(1);
			}
			// Floor drops any partial day left by time-of-day parts.
			var days = Math.Floor(date.Subtract(invoice.Value).TotalDays);
			if (days <= 0)
			{
				return;
			}
			double interest = MoneylenderEntities3.Common.MDXZTKVRPXPWGPXVPKLH(MoneylenderEntities3.Calculator.CalculatorManager.VQHLXCTCSMHQXLVWGPQN(context.KDKTBHNRWKXBPBQXFLBZ.DailyInterestModifier) *
				setting.TFPLDPNMKKKQZHMTSXTZ(date, context.BJZBKPCZWLTDWDFKTVRZ) / 100.0 * balance * days);
			if (interest <= 0)
			{
				return;
			}
			quote.DailyInterest = interest;
			quote.DailyInterestDescription = MoneylenderEntities3.Common.VDMKPLRGMRWNMNPBJZVJ(interest) + " (" + MoneylenderEntities3.Common.VDMKPLRGMRWNMNPBJZVJ(balance) + " @ " + MoneylenderEntities3.Common.GMDZBVLSGMPNKLVVPCLX(setting.TFPLDPNMKKKQZHMTSXTZ(date, context.BJZBKPCZWLTDWDFKTVRZ)) + " for " + days.ToString("N0") + " days)";
		}
		/// <summary>
		/// Resumes from the date of the most recent interest posting in BWXBTJFTQSQXPBFTZBFJ,
		/// whatever startDate is. Only when no such posting exists does accrual begin at startDate.
		/// </summary>
		public void setStartingDate(MoneylenderEntities3.Calculator.NZGDWNTWTTTWCQCJVXNH context, System.DateTime startDate, System.DateTime stopDate)
		{
			var lastInterest = context.BWXBTJFTQSQXPBFTZBFJ.LastOrDefault(t => t.SourceRecordType == MoneylenderEntities3.RecordID.LoanInterestSetting);
			if (lastInterest != null)
			{
				lastInterestDate = lastInterest.TransactionDate;
			}
			else
			{
				lastInterestDate = startDate;
			}
		}
	}
}
