/*
 * Builds a date-sorted list of fee charges from the loan's fee settings, posts them to the
 * calculator as time moves forward, and totals closing fees for payoff quotes. setStartingDate
 * must run before PerformTansaction. It expands one-time and recurring fees, adds closing fees
 * only when includeClosingFees is set, skips items before the start date and sets NextDate.
 * PerformTansaction posts every fee dated on or before the transaction date and advances NextDate,
 * ending at DateTime.MaxValue. QuotePayoff reads feeSettings directly and does not use the
 * schedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MoneylenderEntities3
{
	namespace Calculator
	{
		public class OtherFeeModule : ILoanModule
		{
			int currentIndex;

			Records.LoanOtherFeeSettings[] feeSettings;

			List<FeeItem> feeItems;

			DateTime nextDate;

			/// <summary>
			/// When true, setStartingDate schedules each paid-at-closing fee on closingDate; when
			/// false, those fees appear only in QuotePayoff totals.
			/// </summary>
			bool includeClosingFees;

			DateTime closingDate;

			public DateTime NextDate
			{
				get { return nextDate; }
			}

			public void PreInitialize(DXCNPKNHNQSSFKNFNLXD calculator, IPortfolioAccess portfolio, Records.Loan loan)
			{
				
			}

			public void PerformTansaction(DXCNPKNHNQSSFKNFNLXD calculator, DateTime transactionDate)
			{
				if (feeItems == null)
					return;

				// Posts every item dated on or before transactionDate in sorted order, and
				// currentIndex keeps any item from posting twice.
				while (currentIndex < feeItems.Count && feeItems[currentIndex].Date <= transactionDate)
				{
					FeeItem item = feeItems[currentIndex];
					calculator.JXFFQNGHPBSKTLTLJNKV(Records.AccountType.Fees, item.Amount, item.Date, item.SettingID, RecordID.LoanOtherFeeSetting, item.Description);
					calculator.JXFFQNGHPBSKTLTLJNKV(Records.AccountType.AmountDue, item.Amount, item.Date, item.SettingID, RecordID.LoanOtherFeeSetting, item.Description);

					// Only fees flagged AlwaysEarnsInterest also go to InterestBearing and
					// InterestFees; every fee reaches Fees, AmountDue and Ledger.
					if (item.EarnsInterest)
					{
						calculator.JXFFQNGHPBSKTLTLJNKV(Records.AccountType.InterestBearing, item.Amount, item.Date, item.SettingID, RecordID.LoanOtherFeeSetting, item.Description);
						calculator.JXFFQNGHPBSKTLTLJNKV(Records.AccountType.InterestFees, item.Amount, item.Date, item.SettingID, RecordID.LoanOtherFeeSetting, item.Description);
					}

					calculator.JXFFQNGHPBSKTLTLJNKV(Records.AccountType.Ledger, item.Amount, item.Date, item.SettingID, RecordID.LoanOtherFeeSetting, item.Description);

					currentIndex++;
				}

				if (currentIndex == feeItems.Count)
				{
					nextDate = DateTime.MaxValue;
					return;
				}

				nextDate = feeItems[currentIndex].Date;
			}

			public void Unload(DXCNPKNHNQSSFKNFNLXD calculator, IPortfolioAccess portfolio)
			{
				
			}

			public void QuotePayoff(DXCNPKNHNQSSFKNFNLXD calculator, DateTime quoteDate, DateTime payoffDate, BWSKLGLBXFRJBZQKNCWL payoff)
			{
				// Resets both fields, so this method's totals replace any values already on payoff
				// rather than adding to them.
				payoff.ClosingFees = 0;
				payoff.ItemizedClosingFees = "";

				foreach (Records.LoanOtherFeeSettings fee in feeSettings.Where(r => r.PaidAtClosing))
				{
					payoff.ClosingFees += fee.FeeAmount;
					// Adds one line per closing fee, with the formatted amount, then the
					// description, ending in CRLF; fees of 10 and 25 give two lines and a sum of
					// 35 before the call below.
					payoff.ItemizedClosingFees += Common.ZNPQRWNDPFLBWDBBJJGF(fee.FeeAmount) + " - " + fee.Description + "\r\n";
				}

				payoff.ClosingFees = Common.NTFXJXWSKBPMNVGJDWPM(payoff.ClosingFees);
				// Trim removes the CRLF left after the last line.
				payoff.ItemizedClosingFees = payoff.ItemizedClosingFees.Trim();
			}

			public void setStartingDate(DXCNPKNHNQSSFKNFNLXD calculator, DateTime startDate, DateTime lastDate)
			{
				feeItems = new List<FeeItem>();

				foreach (Records.LoanOtherFeeSettings fee in feeSettings)
				{
					if (fee.PaidAtClosing)
					{
						// Closing-fee items carry no SettingID, so it stays Guid.Empty; they never
						// earn interest and are not checked against startDate here, so the skip
						// loop below passes over them if closingDate is earlier.
						if (includeClosingFees)
							feeItems.Add(new FeeItem() { Amount = fee.FeeAmount, Date = closingDate, Description = fee.Description });
					}
					else if (fee.ScheduleType == Evlatia.Scheduling.ScheduleTypes.OnDate)
					{
						// A one-time fee dated before startDate is dropped, while one dated on
						// startDate is kept.
						if (fee.FirstInstance >= startDate)
						{
							FeeItem item = new FeeItem() { Amount = fee.FeeAmount, Date = fee.FirstInstance, Description = fee.Description, SettingID = fee.FeeSettingID, EarnsInterest = fee.AlwaysEarnsInterest };
							feeItems.Add(item);
						}
					}
					else
					{
						DateTime scheduleEnd = Evlatia.Common.LGLZHZFZFVQFDMSJQBXV(lastDate, farFuture);

						List<DateTime> dates = Evlatia.Scheduling.ScheduleManager.GetOccurrencesUntil(fee, scheduleEnd);

						Evlatia.Scheduling.ScheduleManager.KeepDatesBetween(dates, startDate, scheduleEnd);

						foreach (DateTime date in dates)
						{
							FeeItem item = new FeeItem() { Amount = fee.FeeAmount, Date = date, Description = fee.Description, SettingID = fee.FeeSettingID, EarnsInterest = fee.AlwaysEarnsInterest };
							feeItems.Add(item);
						}
					}
				}

				// Sorting by date, then amount, puts fees from all settings in posting order, with
				// the smaller amount first on a shared date.
				feeItems = feeItems.OrderBy(x => x.Date).ThenBy(x => x.Amount).ToList();

				currentIndex = 0;
				// Passes over items dated before startDate, including early closing fees, and
				// leaves items dated on startDate for the first PerformTansaction.
				while (currentIndex < feeItems.Count && feeItems[currentIndex].Date < startDate)
					currentIndex++;

				if (currentIndex == feeItems.Count)
				{
					nextDate = DateTime.MaxValue;
					return;
				}

				nextDate = feeItems[currentIndex].Date;
			}

			/// <summary>
			/// Set once at construction to 100 years after that day's date.
			/// </summary>
			DateTime farFuture = DateTime.Today.AddYears(100);

			private class FeeItem
			{
				public string Description;
				public double Amount;
				public DateTime Date;
				public Guid SettingID;
				public bool EarnsInterest;
			}
		}
	}
}
