/*
 * Declares the loan-related tags for the field-list builder. A single private method calls Tag
 * once per tag, passing a tag name, a description string, a group value (EscrowValues, LoanValues
 * or Payments) and, for money, rate or date values, a format string. Currency and interest formats
 * come from the resource class aliased as ResX, while dates use the unqualified DateFormat. After
 * every Tag call the method calls SetTemporarySection with the loan record ID, so that call is
 * kept as the final step.
 */
using System.Linq;
using ResX = Modulus.EntityResx.Resources_EntityProperties;


namespace MoneylenderEntities
{
	public partial class FieldListsBuilder
	{
		/// <summary>
		/// Builds the loan tag set as straight-line calls with no branching, so every tag below is
		/// declared on each run, in source order. Each call is Tag(name, description, group[,
		/// format]); calls that omit the format pass values such as account numbers, status
		/// strings, counts and notes.
		/// </summary>
		private void CreateLoanTags()
		{
			// Escrow tags come first and are the only ones in this method grouped under
			// EscrowValues; every one of them uses the currency format.
			Tag("EscrowBalance", "The balance of the escrow account as of the current due date.",
				EscrowValues, ResX.CurrencyStringFormat);
			// Per its description, a balance of -150.00 shows here as 150.00, while a balance of
			// 40.00 shows as zero.
			Tag("EscrowDeficitBalance",
				"If the escrow balance is negative, this is that balance without a minus sign.  If the escrow account has funds in it, this tag will be zero",
				EscrowValues, ResX.CurrencyStringFormat);
			// Tags ending in "Today" pair with a same-named tag measured at the current due date,
			// such as EscrowBalance and EscrowBalanceToday, so the two can differ on the same
			// statement.
			Tag("EscrowBalanceToday", "The balance of the escrow account today.",
				EscrowValues, ResX.CurrencyStringFormat);
			Tag("EscrowCurrentCharge", "The amount currently scheduled to be included with the regular payment as of the current due date.",
				EscrowValues, ResX.CurrencyStringFormat);
			Tag("EscrowCurrentChargeToday",
				"The amount currently scheduled to be included with the regular payment today.",
				EscrowValues, ResX.CurrencyStringFormat);
			Tag("EscrowTotalDue", "The total amount of escrow due as of the current due date.",
				EscrowValues, ResX.CurrencyStringFormat);
			Tag("EscrowTotalDueToday", "The total amount of escrow due on the loan today.",
				EscrowValues, ResX.CurrencyStringFormat);

			// From here most tags use the LoanValues group; only the recent-payment tags switch to
			// Payments.
			Tag("LoanAccountNumber", "The account number associated with the loan.",
				LoanValues);
			Tag("LoanAmountDue", "The amount due for the current payment cycle.",
				LoanValues, ResX.CurrencyStringFormat);
			// Date tags pass DateFormat rather than a ResX member, unlike the currency and
			// interest formats.
			Tag("LoanAmountDueDate", "Scheduled payment due date when the current amount due should be paid.",
				LoanValues, DateFormat);
			Tag("LoanDuePaymentNumber", "The payment number of the payment due on the date specified by LoanAmountDueDate.",
				LoanValues);
			// Six numbered future-due-date tags follow, each counted from LoanAmountDueDate: 1 is
			// the first payment after it and 6 is the sixth.
			Tag("LoanFutureDueDate1", "The date of the first payment due after the payment on the LoanAmountDueDate.",
				LoanValues, DateFormat);
			Tag("LoanFutureDueDate2", "The date of the second payment due after the payment on the LoanAmountDueDate.",
				LoanValues, DateFormat);
			Tag("LoanFutureDueDate3", "The date of the third payment due after the payment on the LoanAmountDueDate.",
				LoanValues, DateFormat);
			Tag("LoanFutureDueDate4", "The date of the fourth payment due after the payment on the LoanAmountDueDate.",
				LoanValues, DateFormat);
			Tag("LoanFutureDueDate5", "The date of the fifth payment due after the payment on the LoanAmountDueDate.",
				LoanValues, DateFormat);
			Tag("LoanFutureDueDate6", "The date of the sixth payment due after the payment on the LoanAmountDueDate.",
				LoanValues, DateFormat);
			// Per the description, this amount is meant for regular statements only; a late
			// statement should use the plain amount due, which already carries the late fee.
			Tag("LoanAmountDueIfLate",
				"The amount due for after adding the grace period to the target date (should only be used for regular statements - use Amount Due on the late statement as it will already include the late fee if printed when the loan is late).",
				LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanAmountDueLateDate", "The date when the grace period will be late",
				LoanValues, DateFormat);
			// The description ties this to LoanPreviousAmountDue clamped at zero: a previous
			// amount due of -25.00, a credit, gives 0.00 here, while 75.00 gives 75.00.
			Tag("LoanAmountPastDue", "The amount still currently due from the previous due date.  Same as LoanPreviousAmountDue but will never be less than zero.",
				LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanPreviousAmountDue", "The amount still due from the previous due date, may be negative if a credit exists.",
				LoanValues, ResX.CurrencyStringFormat);
			// Described as the interest-bearing balance, which is usually but not always the
			// principal; LoanOverallBalance on the next call adds interest and fees.
			Tag("LoanPrincipalBalance", "The current interest bearing balance on the loan account. Usually the principal balance.",
				LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanOverallBalance", "The current total balance on the loan account. Includes outstanding principal, interest, and fees.",
				LoanValues, ResX.CurrencyStringFormat);

			// Status, closed flag and loan type are passed without a format, since their
			// descriptions call them ready-formatted strings.
			Tag("LoanStatus", "A formatted string showing the status for the account (Due, 30 Days Late, etc.)",
				LoanValues);
			Tag("LoanClosed", "'Closed' or 'Open' for this loan.",
				LoanValues);
			Tag("LoanType", "Formatted string 'Fixed Term', 'Fixed Payment', or 'Interest Up Front'",
				LoanValues);
			// LoanOpenDate is described as the same value as LoanOriginationDate; both names are
			// kept as separate tags.
			Tag("LoanOpenDate", "Date the loan was opened (same as LoanOriginationDate).", LoanValues, DateFormat);
			Tag("LoanOriginationDate", "Date the loan was created.", LoanValues, DateFormat);
			Tag("LoanOwnershipDate", "Date the loan was purchased from the previous owner.", LoanValues, DateFormat);
			// The description says this is blank for an open loan, so templates using it should
			// allow an empty value.
			Tag("LoanCloseDate", "Date the loan was closed, blank if loan is open.", LoanValues, DateFormat);
			Tag("LoanPrincipalRepaid", "Amount of principal credited to the loan since opening.",
				LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanInterestRepaid", "Amount of interest repaid since the loan was opened.",
				LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanInterestAssessed", "Amount of interest applied to the loan since opened.",
				LoanValues, ResX.CurrencyStringFormat);
			// The three rate tags use InterestStringFormat rather than the currency format.
			Tag("LoanInitialRate", "First interest rate of the loan.", LoanValues, ResX.InterestStringFormat);
			Tag("LoanCurrentRate", "The current interest rate on the loan.", LoanValues, ResX.InterestStringFormat);
			Tag("LoanCurrentDailyRate", "The current interest rate as a daily interest rate.", LoanValues, ResX.InterestStringFormat);
			Tag("LoanRegularPayment", "The regular payment amount for this loan.",
				LoanValues, ResX.CurrencyStringFormat);
			// Per the description, a regular payment of 500.00 plus a current escrow charge of
			// 120.00 gives a PITI payment of 620.00.
			Tag("LoanRegularPITIPayment",
				"The PITI payment amount for this loan - sum of the regular payment plus the current escrow charge. (Principal, Interest, Taxes, and Insurance).",
				LoanValues, ResX.CurrencyStringFormat);
			// Described as the amount initially owed, which differs from LoanPrincipalBalance, the
			// current interest-bearing balance.
			Tag("LoanPrincipal",
				"The dollar amount initially owed on the loan.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanSimpleInterest", "'Simple' if this loan uses simple interest, 'Compound' if the unpaid interest earns interest.",
				LoanValues);
			Tag("LoanBalloonDate", "Date of the last scheduled payment on the loan.", LoanValues, DateFormat);
			Tag("LoanBalloonAmount", "Amount of the last scheduled payment on the loan.",
				LoanValues, ResX.CurrencyStringFormat);
			// The payment count and frequency tags take no format argument, so they are declared
			// like the other plain-text values.
			Tag("LoanPaymentCount", "The total number of payments due over the life of the loan.",
				LoanValues);
			Tag("LoanPaymentFrequency", "A formatted string describing the frequency that payments are due on this loan.",
				LoanValues);
			Tag("LoanCompoundFrequency", "A formatted string describing the frequency that interest applies to this loan.",
				LoanValues);
			Tag("LoanNewFees", "Total of any fees added since the last due date.",
				LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanDueFees", "Any unpaid fees as of the current due date.",
				LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanChargeOffAmount", "The amount charged off on this loan",
				LoanValues, ResX.CurrencyStringFormat);
			// Describes when loan data was last computed, which is the reference date for the
			// as-of values above.
			Tag("LoanComputationDate", "The date when the loan data was last computed.", LoanValues, DateFormat);
			Tag("LoanLateFee", "A formatted representation of the late payment fee.",
				LoanValues);
			Tag("LoanFirstPaymentDate", "The date when the first payment is due.", LoanValues, DateFormat);
			// Described by the oldest unpaid payment, whereas LoanCurrentPaymentDate below is the
			// current due payment; the two can differ when earlier payments are still unpaid.
			Tag("LoanNextPaymentDate", "The date when the oldest unpaid payment is due.", LoanValues, DateFormat);
			Tag("LoanPaidThroughDate", "The newest due date that has been fully paid by the borrower's payments.",
				LoanValues, DateFormat);
			Tag("LoanCurrentPaymentDate", "The date when the current payment is due.", LoanValues, DateFormat);
			Tag("LoanFinalPaymentDate", "The date of the final payment on the account.", LoanValues, DateFormat);
			Tag("LoanNextPaymentLateDate", "The date when the next payment will have incurred a late fee.", LoanValues, DateFormat);
			Tag("LoanNextPaymentNumber", "The number of the oldest payment that is still due.",
				LoanValues);
			Tag("LoanCurrentPaymentNumber", "The number of the payment due.",
				LoanValues);
			// The description marks this as the same date as LoanFinalPaymentDate.
			Tag("LoanMaturationDate", "Date of the last scheduled activity on a loan (Same as LoanFinalPaymentDate).",
				LoanValues, DateFormat);
			// Passes an empty description string; the name, group and format are still given.
			Tag("LoanFirstInterestDate", "", LoanValues, DateFormat);
			Tag("LoanCompoundWithPayment", "If the loan's interest is set to follow the payment schedule.",
				LoanValues);
			Tag("LoanCheckNumber", "Check number of the first principal disbursal on the loan.",
				LoanValues);
			Tag("LoanCheckIssueDate", "Date of the first principal disbursal.", LoanValues, DateFormat);
			Tag("LoanNotes", "The contents of the loan's Notes field.",
				LoanValues);
			// This tag and the Metro2 tags that follow mostly pass empty descriptions.
			Tag("LoanCycle", "",
				LoanValues);

			// Tags with the M2 prefix carry Metro2 reporting values, as the description on
			// LoanM2OldAccountNumber states; only the payment-received tag among them takes the
			// currency format.
			Tag("LoanM2SecondaryAgency", "",
				LoanValues);
			Tag("LoanM2SecondaryAgencyAccount", "",
				LoanValues);
			Tag("LoanM2MortgageID", "",
				LoanValues);
			Tag("LoanIsDeferred", "",
				LoanValues);
			Tag("LoanDeferredDate", "",
				LoanValues);
			Tag("LoanM2PortfolioType", "",
				LoanValues);
			Tag("LoanM2AccountType", "",
				LoanValues);
			Tag("LoanM2PaymentReceived", "",
				LoanValues, ResX.CurrencyStringFormat);
			// Per its description, this holds the prior account number only until the next Metro2
			// report.
			Tag("LoanM2OldAccountNumber", "Previous account number, pending the next Metro2 report",
				LoanValues);
			Tag("LoanM2AccountStatusCode", "",
				LoanValues);
			Tag("LoanM2SpecialComment", "",
				LoanValues);
			Tag("LoanM2ComplianceCondition", "",
				LoanValues);
			// The only Metro2 tag with a date format.
			Tag("LoanM2FirstDelinquency", "Date when the loan first became delinquent.", LoanValues, DateFormat);

			// The "Todays" tags that follow are described as values at the moment the statement
			// prints, not at the current due date.
			Tag("LoanCollateral", "A description of the collateral held against the loan.", LoanValues);
			Tag("LoanTodaysBalance", "The balance on the loan on the date the statement is printed.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanTodaysFees", "Total unpaid fees on the loan up to today's date.", LoanValues, ResX.CurrencyStringFormat);
			// Described as the same value as LoanTodaysFees; both names are declared.
			Tag("LoanTodaysOtherFees", "Total unpaid fees on the loan up to today's date. (Same as LoanTodaysFees)", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanTodaysPrincipalBalance", "The balance of the loan's principal account at the time the statement is printed.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanTodaysInterestBalance", "The balance of the loan's interest account at the time the statement is printed.", LoanValues, ResX.CurrencyStringFormat);
			// Described as the same value as LoanTodaysBalance; both names are declared.
			Tag("LoanTodaysOverallBalance", "The balance of the loan's ledger account at the time the statement is printed (same as LoanTodaysBalance).", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanTodaysAmountDue", "The balance of the loan's amount due account at the time the statement is printed.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanTodaysInterestBearing", "The balance of the loan's interest bearing account at the time the statement is printed.", LoanValues, ResX.CurrencyStringFormat);
			// Three numbered extension-account balances follow, all using the currency format.
			Tag("LoanTodaysExtension1Balance", "The balance of the loan's extension1 account at the time the statement is printed.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanTodaysExtension2Balance", "The balance of the loan's extension2 account at the time the statement is printed.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanTodaysExtension3Balance", "The balance of the loan's extension3 account at the time the statement is printed.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanCreditLimit", "The credit limit on a loan.", LoanValues, ResX.CurrencyStringFormat);
			// Per the description, a credit limit of 5,000.00 with a principal balance of 3,200.00
			// leaves 1,800.00 available.
			Tag("LoanAvailableCredit", "The available credit limit on a loan - the credit limit minus the principal balance.", LoanValues, ResX.CurrencyStringFormat);
			// Late fees are a subset of LoanTotalFeesCharged on the next call, so for the same
			// loan this value should not exceed that one.
			Tag("LoanTotalLateFeesCharged", "Total of all late fees charged since the beginning of the loan to the current due date.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanTotalFeesCharged", "Total of all fees (including late fees) charged since the beginning of the loan to the current due date.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanPointsPaid", "Points paid when the loan was created.", LoanValues, ResX.CurrencyStringFormat);
			// Described as the same value as LoanAmountDue.
			Tag("LoanTotalDue", "The amount due for the current due date on the loan.  Same as LoanAmountDue.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanOriginationFees",
				"Any principal adjustments matching the origination settings for the Loan Control Report", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanDueInterest",
				"The amount of unpaid interest on a loan as of the next payment date.", LoanValues, ResX.CurrencyStringFormat);
			// Per the description, a regular payment of 400.00 with 90.00 of due interest gives
			// 310.00 due principal.
			Tag("LoanDuePrincipal",
				"The difference of the regular payment amount and the amount from LoanDueInterest", LoanValues, ResX.CurrencyStringFormat);
			// The grace period is a day count, so it passes no currency or date format.
			Tag("LoanGracePeriod",
				"The grace period in days on this loan before a late fee will be added.", LoanValues);
			// The year-based tags below split into YTD, the current calendar year, and LastYear,
			// the previous calendar year.
			Tag("LoanInterestPaidYTD",
				"Total interest paid by payments received since the start of the year.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanInterestPaidLastYear",
				"Total interest paid by payments within the previous calendar year.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanInterestEarnedLastYear",
				"Total interest added to the loan during the previous calendar year.", LoanValues, ResX.CurrencyStringFormat);
			// Per the descriptions, points count toward YTD or LastYear only when the origination
			// date falls in that calendar year; otherwise the value is zero for that year.
			Tag("LoanPointsPaidYTD",
				"Points paid on loan if the origination date is within current calendar year.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanPointsPaidLastYear",
				"Points paid on loan if origination date is within the previous calendar year.", LoanValues, ResX.CurrencyStringFormat);
			// Described as the sum of the matching interest-paid and points-paid tags for the same
			// year.
			Tag("LoanInterestAndPointsPaidYTD",
				"Sum of interest and applicable points paid this year.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanInterestAndPointsPaidLastYear",
				"Sum of interest and applicable points paid last year.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanPrincipalPaidYTD",
				"Total principal paid by payments received since the start of the year.", LoanValues, ResX.CurrencyStringFormat);
			// Totals every principal disbursal, while LoanRecentPrincipalAmount below covers only
			// the newest one.
			Tag("LoanPrincipalDisbursed",
				"Total of all principal disbursals on this loan.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanPrincipalPaidLastYear",
				"Total principal paid by payments within the previous calendar year.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanTotalPaidYTD",
				"Total of payments received since the start of the year.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanTotalPaidLastYear",
				"Total of payments received during the previous year.", LoanValues, ResX.CurrencyStringFormat);
			// Lifetime total of payments, unbounded by calendar year, unlike the two tags just
			// above.
			Tag("LoanTotalPaidAllTime",
				"Total of all payments ever made by the borrower.", LoanValues, ResX.CurrencyStringFormat);
			// The recent-payment tags are the only ones here grouped under Payments. Each of
			// payments 1 to 3 (1 is the newest) gets the same eight fields: date, amount,
			// principal, interest, fees, escrow, resulting balance and description.
			Tag("LoanRecentPayment1Date",
				"The date of the most recent payment.", Payments, DateFormat);
			Tag("LoanRecentPayment1Amount",
				"The amount of the most recent payment.", Payments, ResX.CurrencyStringFormat);
			Tag("LoanRecentPayment1Principal",
				"The principal paid by the most recent payment.", Payments, ResX.CurrencyStringFormat);
			Tag("LoanRecentPayment1Interest",
				"The interest paid by the most recent payment.", Payments, ResX.CurrencyStringFormat);
			Tag("LoanRecentPayment1Fees",
				"The fees paid by the most recent payment.", Payments, ResX.CurrencyStringFormat);
			Tag("LoanRecentPayment1Escrow",
				"The amount deposited into the escrow account from the most recent payment.", Payments, ResX.CurrencyStringFormat);
			Tag("LoanRecentPayment1Balance",
				"The balance on the loan after the most recent payment was applied.", Payments, ResX.CurrencyStringFormat);
			// The description field is the only recent-payment value declared without a format.
			Tag("LoanRecentPayment1Description",
				"The description entered for the most recent payment.", Payments);
			// Second most recent payment, repeating the field set used for payment 1.
			Tag("LoanRecentPayment2Date",
				"The date of the second most recent payment.", Payments, DateFormat);
			Tag("LoanRecentPayment2Amount",
				"The amount of the second most recent payment.", Payments, ResX.CurrencyStringFormat);
			Tag("LoanRecentPayment2Principal",
				"The principal paid by the second most recent payment.", Payments, ResX.CurrencyStringFormat);
			Tag("LoanRecentPayment2Interest",
				"The interest paid by the second most recent payment.", Payments, ResX.CurrencyStringFormat);
			Tag("LoanRecentPayment2Fees",
				"The fees paid by the second most recent payment.", Payments, ResX.CurrencyStringFormat);
			Tag("LoanRecentPayment2Escrow",
				"The amount deposited into the escrow account from the second most recent payment.", Payments, ResX.CurrencyStringFormat);
			Tag("LoanRecentPayment2Balance",
				"The balance on the loan after the second most recent payment was applied.", Payments, ResX.CurrencyStringFormat);
			Tag("LoanRecentPayment2Description",
				"The description entered for the second most recent payment.", Payments);
			// Third and last block of recent-payment fields; a fourth payment has no tags here.
			Tag("LoanRecentPayment3Date",
				"The date of the third most recent payment.", Payments, DateFormat);
			Tag("LoanRecentPayment3Amount",
				"The amount of the third most recent payment.", Payments, ResX.CurrencyStringFormat);
			Tag("LoanRecentPayment3Principal",
				"The principal paid by the third most recent payment.", Payments, ResX.CurrencyStringFormat);
			Tag("LoanRecentPayment3Interest",
				"The interest paid by the third most recent payment.", Payments, ResX.CurrencyStringFormat);
			Tag("LoanRecentPayment3Fees",
				"The fees paid by the third most recent payment.", Payments, ResX.CurrencyStringFormat);
			Tag("LoanRecentPayment3Escrow",
				"The amount deposited into the escrow account from the third most recent payment.", Payments, ResX.CurrencyStringFormat);
			Tag("LoanRecentPayment3Balance",
				"The balance on the loan after the third most recent payment was applied.", Payments, ResX.CurrencyStringFormat);
			Tag("LoanRecentPayment3Description",
				"The description entered for the third most recent payment.", Payments);
			// The fee tags that follow return to the LoanValues group.
			Tag("LoanTotalFees",
				"Total unpaid fees (including late fees) on the account.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanPreviousFees",
				"Total unpaid fees (including late fees) due on the previous due date.", LoanValues, ResX.CurrencyStringFormat);
			// Described as the same value as LoanNewFees.
			Tag("LoanCurrentFees",
				"New fees (including late fees) due for the current due date. (same as LoanNewFees)", LoanValues, ResX.CurrencyStringFormat);
			// Per the descriptions, the "SinceLastDueDate" window runs from the previous due date,
			// inclusive, to the current due date, exclusive.
			Tag("LoanPaymentsSinceLastDueDate",
				"The total of all Regular, Interest Only, and Final payments on the loan on or after the previous due date up to but not including the current due date.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanInterestPaidSinceLastDueDate",
				"The total of interest paid by all Regular, Interest Only, and Final payments on the loan on or after the previous due date up to but not including the current due date.", LoanValues, ResX.CurrencyStringFormat);
			// The principal tag counts Principal Only payments and leaves out Interest Only ones,
			// unlike the interest and fee tags around it.
			Tag("LoanPrincipalPaidSinceLastDueDate",
				"The total of principal paid by all Principal Only, Regular, and Final payments on the loan on or after the previous due date up to but not including the current due date.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanFeesPaidSinceLastDueDate",
				"The total of all fees paid by Regular, Interest Only, and Final payments on the loan on or after the previous due date up to but not including the current due date.", LoanValues, ResX.CurrencyStringFormat);
			// Escrow counts Escrow Only payments in addition to Regular, Interest Only and Final
			// payments.
			Tag("LoanEscrowPaidSinceLastDueDate",
				"The total of all escrow deposited as a result of Escrow Only, Regular, Interest Only, and Final payments on the loan on or after the previous due date up to but not including the current due date.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanRecentPrincipalAmount",
				"Amount of the newest principal disbursal on a loan.", LoanValues, ResX.CurrencyStringFormat);
			Tag("LoanRecentPrincipalDate",
				"Date of the newest principal disbursal on a loan.", LoanValues, DateFormat);
			Tag("LoanDownPayment",
				"The amount of the down payment on the loan.", LoanValues, ResX.CurrencyStringFormat);
			// Per the description, a down payment of 2,000.00 with a first principal disbursal of
			// 18,000.00 gives a purchase price of 20,000.00.
			Tag("LoanPurchasePrice",
				"The sum of the down payment and the first principal disbursal on the loan.  If the loan is financing for the sale of something, this can be used to represent the total cost of the item sold.", LoanValues, ResX.CurrencyStringFormat);
			// Its description says previewing a template with this tag copies every tag's name,
			// description and current value to the clipboard, and it warns against using it on
			// real templates.
			Tag("CopyAllTagsAndValuesToClipBoard",
				"Use this tag to get a list of all the available tags for a template, along with the descriptions, and the current value for the loan or situation being printed.  When you preview a template with this tag, all the values for every tag are copied to the clipboard so you can paste into notepad or any other text editor for review.  Use this to help you locate the tags you want.  Don't use it on real templates.", LoanValues);

			// Runs once every loan tag above has been declared, so any new tag added to this
			// method belongs before this line.
			SetTemporarySection(MoneylenderEntities3.RecordID.Loan);
		}
	}
}
