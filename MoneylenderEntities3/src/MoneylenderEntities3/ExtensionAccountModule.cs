/*
 * Expands a loan's extension account settings into a date-sorted list of charges and posts them to
 * the calculator as time moves forward. setStartingDate must run first: it builds the list, skips
 * charges dated before the start date and sets NextDate. Each PerformTansaction call then posts
 * every charge dated on or before the transaction date. It moves NextDate to the next unposted
 * charge, or to DateTime.MaxValue when none remain. PreInitialize, Unload and QuotePayoff do
 * nothing here.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MoneylenderEntities3
{
	namespace Calculator
	{
		public class ExtensionAccountModule : ILoanModule
		{
			/// <summary>
			/// Picks the target account in PerformTansaction: 1 and 2 map to ExtensionAccount1 and
			/// ExtensionAccount2, and any other value, such as 0 or 4, maps to ExtensionAccount3.
			/// </summary>
			int accountNumber;

			/// <summary>
			/// Index of the first charge not yet posted; every earlier entry has either been posted
			/// or was dated before the start date.
			/// </summary>
			int currentIndex;

			Records.LoanExtensionAccountSetting[] accountSettings;

			List<ScheduleItem> scheduleItems;

			DateTime nextDate;

			public DateTime NextDate
			{
				get { return nextDate; }
			}

			public void PreInitialize(DXCNPKNHNQSSFKNFNLXD calculator, IPortfolioAccess portfolio, Records.Loan loan)
			{

			}

			public void PerformTansaction(DXCNPKNHNQSSFKNFNLXD calculator, DateTime transactionDate)
			{
				// Before setStartingDate has built the list there is nothing to post, and NextDate
				// keeps its current value.
				if (scheduleItems == null)
					return;

				// The <= test posts a charge dated exactly on transactionDate in this call, and
				// advancing currentIndex keeps each charge from posting twice across calls.
				while (currentIndex < scheduleItems.Count && scheduleItems[currentIndex].Date <= transactionDate)
				{
					ScheduleItem item = scheduleItems[currentIndex];
					Records.AccountType account = (accountNumber == 1) ? Records.AccountType.ExtensionAccount1 : (accountNumber == 2) ? Records.AccountType.ExtensionAccount2 : Records.AccountType.ExtensionAccount3;

					// Each charge goes with the same amount, date and source ID to the extension
					// account, then AmountDue, then Ledger.
					calculator.JXFFQNGHPBSKTLTLJNKV(account, item.Amount, item.Date, item.ExtensionID, RecordID.LoanExtensionAccountSetting, item.Description);
					calculator.JXFFQNGHPBSKTLTLJNKV(Records.AccountType.AmountDue, item.Amount, item.Date, item.ExtensionID, RecordID.LoanExtensionAccountSetting, item.Description);
					calculator.JXFFQNGHPBSKTLTLJNKV(Records.AccountType.Ledger, item.Amount, item.Date, item.ExtensionID, RecordID.LoanExtensionAccountSetting, item.Description);

					currentIndex++;
				}

				if (currentIndex == scheduleItems.Count)
				{
					nextDate = DateTime.MaxValue;
					return;
				}

				nextDate = scheduleItems[currentIndex].Date;
			}

			public void Unload(DXCNPKNHNQSSFKNFNLXD calculator, IPortfolioAccess portfolio)
			{

			}

			public void QuotePayoff(DXCNPKNHNQSSFKNFNLXD calculator, DateTime quoteDate, DateTime payoffDate, BWSKLGLBXFRJBZQKNCWL payoff)
			{

			}

			public ExtensionAccountModule(int extensionAccountNumber)
			{
				accountNumber = extensionAccountNumber;
			}

			public void setStartingDate(DXCNPKNHNQSSFKNFNLXD calculator, DateTime startDate, DateTime lastDate)
			{
				scheduleItems = new List<ScheduleItem>();

				foreach (Records.LoanExtensionAccountSetting setting in accountSettings)
				{
					if (setting.ScheduleType == Evlatia.Scheduling.ScheduleTypes.OnDate)
					{
						// A one-time charge dated before startDate is dropped, while one dated on
						// startDate itself is kept.
						if (setting.FirstInstance >= startDate)
						{
							ScheduleItem item = new ScheduleItem();
							item.Amount = setting.Amount;
							item.Date = setting.FirstInstance;
							item.Description = setting.Description;
							item.ExtensionID = setting.ExtensionID;

							scheduleItems.Add(item);
						}
					}
					else
					{
						DateTime scheduleEnd = Evlatia.Common.LGLZHZFZFVQFDMSJQBXV(lastDate, farFuture);

						List<DateTime> dates = Evlatia.Scheduling.ScheduleManager.GetOccurrencesUntil(setting, scheduleEnd);

						Evlatia.Scheduling.ScheduleManager.KeepDatesBetween(dates, startDate, scheduleEnd);

						foreach (DateTime date in dates)
						{
							ScheduleItem item = new ScheduleItem();
							item.Amount = setting.Amount;
							item.Date = date;
							item.Description = setting.Description;
							item.ExtensionID = setting.ExtensionID;

							scheduleItems.Add(item);
						}
					}
				}

				// Merges charges from all settings into posting order by date, then by amount; two
				// charges on the same day of 50 and 20 post as 20, then 50.
				scheduleItems = scheduleItems.OrderBy(x => x.Date).ThenBy(x => x.Amount).ToList();

				currentIndex = 0;
				// Skips any charge still dated before startDate, while the strict < keeps charges
				// dated on startDate for the first PerformTansaction.
				while (currentIndex < scheduleItems.Count && scheduleItems[currentIndex].Date < startDate)
					currentIndex++;

				if (currentIndex == scheduleItems.Count)
				{
					nextDate = DateTime.MaxValue;
					return;
				}

				nextDate = scheduleItems[currentIndex].Date;
			}

			/// <summary>
			/// Evaluated once when the module is constructed, so it lies 100 years after that day's
			/// date.
			/// </summary>
			DateTime farFuture = DateTime.Today.AddYears(100);

			private class ScheduleItem
			{
				public string Description;
				public double Amount;
				public DateTime Date;
				public Guid ExtensionID;
			}
		}
	}
}
