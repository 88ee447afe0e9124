/*
 * Fills a keyed table of tags, Strings, with values from borrowers, the lender, dates, payoff
 * quotes, checks and due-date entries, and SubstBody then runs each tag's substitution over a
 * template. Helper properties work out the included borrowers (cached on first use), the previous
 * regular and extended due dates, and the grace days. Balance lookups go through a static method
 * that reads the last transaction on or before a date. The escrow tag read by PopulatePayoffTags
 * must hold a double before that method runs. StandardCSharpTags registers tax-form tags whose
 * values come from GetTaxFormTagValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Evlatia;
using MoneylenderEntities3.Records;
using MoneylenderEntities3;
using MoneylenderEntities3.Statements;
using System.Globalization;

namespace MoneylenderEntities3 {
	public partial class StatementData {
		/// <summary>
		/// Builds the list on first read and reuses it afterwards. It keeps only the settings that
		/// pass IsBorrowerIncluded and sorts them by BorrowerSortFlag, then by BorrowerSortDate.
		/// While Loan is null, nothing is built and null is returned.
		/// </summary>
		private List<LoanBorrowerSetting> LoanBorrowers {
			get {
				if (mLoanBorrowers == null && Loan != null) {
					mLoanBorrowers = Loan.BorrowerSettings
						.Where(IsBorrowerIncluded)
						.OrderBy(BorrowerSortFlag)
						.ThenBy(BorrowerSortDate)
						.ToList();
				}
				return mLoanBorrowers;
			}
		}
		/// <summary>
		/// The entry just before the loan's current due date in Loan.DueDates. For example, with
		/// dates [A, B, C] and current due date B, the index is 1 and the result is A.
		/// </summary>
		private DateTime? PreviousDueDate {
			get {
				if (Loan.DueDates.Count < 1) {
					return null;
				}
				int i = Loan.DueDates.IndexOf(Loan.Loan.CurrentDueDate);
				// This covers two cases: IndexOf returns -1 when the current due date is not in
				// the list, and 0 when it is the first entry, which has no predecessor.
				if (i < 1) {
					return null;
				}
				return Loan.DueDates[i - 1];
			}
		}
		/// <summary>
		/// The same lookup as PreviousDueDate, but it searches the extended schedule for the same
		/// current due date.
		/// </summary>
		private DateTime? ExtendedPreviousDueDate {
			get {
				if (Loan.ExtendedDueDates.Count < 1) {
					return null;
				}
				int i = Loan.ExtendedDueDates.IndexOf(Loan.Loan.CurrentDueDate);
				if (i < 1) {
					return null;
				}
				return Loan.ExtendedDueDates[i - 1];
			}
		}
		private int GraceDays {
			get {
				// A loan GracePeriod of int.MinValue counts as having no loan-specific value, so
				// the configured grace period is used.
				if (Loan.Loan.GracePeriod != int.MinValue) {
					return Loan.Loan.GracePeriod;
				}
				return TheConfig.GracePeriod;
			}
		}



		/// <summary>
		/// Passes this statement's Loan to the static overload.
		/// </summary>
		private double GetBalanceAtDate(AccountType t, DateTime d) {
			return StatementProcessor.GetBalanceAtDate(Loan, t, d);
		}

		/// <summary>
		/// Returns the balance in the account of the specified AccountType as of the end end of the day (i.e. starting the following morning)
		/// on the specified date.
		/// </summary>
		/// <param name="t">AccountType to get the balance for.</param>
		/// <param name="d">Date, inclusive, to query the account balance at the end of the day.</param>
		/// <returns>The balance at the end of the day.</returns>
		public static double GetBalanceAtDate(CompleteLoanRecord Loan, AccountType t, DateTime d) {
			// If the loan has no account of this type, the result is 0 and its transactions are
			// never read.
			if (!Loan.Accounts.Any(x => x.AccountType == t)) {
				return 0;
			}
			// Takes the last transaction, in the order GetTransactions yields them, dated on or
			// before d. That is the latest one only if the sequence is in date order.
			var tr = Loan.GetTransactions(t).LastOrDefault(x => x.TransactionDate <= d);
			if (tr != null) {
				return tr.AccountBalance;
			}
			else {
				// When every transaction is dated after d, the balance is 0.
				return 0;
			}
		}

		private void PopulateBorrowerTags(int ordinal, Borrower TheBorrower) {
			// The ordinal becomes a key prefix, so ordinal 2 gives keys such as
			// "Borrower2FirstName". Each composed key must already exist in Strings.
			string key = "Borrower" + ordinal.ToString();
			Strings[key + "FirstName"].TagValue = TheBorrower.FirstName;
			Strings[key + "MiddleName"].TagValue = TheBorrower.MiddleName;
			Strings[key + "LastName"].TagValue = TheBorrower.LastName;
			Strings[key + "FormattedName"].TagValue = TheBorrower.FormattedName;
			Strings[key + "MailingAddress"].TagValue = TheBorrower.MailingAddress;
			Strings[key + "MailingAddress2"].TagValue = TheBorrower.MailingAddress2;
			Strings[key + "MailingCity"].TagValue = TheBorrower.MailingCity;
			Strings[key + "MailingState"].TagValue = TheBorrower.MailingState;
			Strings[key + "MailingCountry"].TagValue = TheBorrower.MailingCountry;
			Strings[key + "MailingPostalCode"].TagValue = TheBorrower.MailingPostalCode;
			Strings[key + "PhysicalAddress"].TagValue = TheBorrower.PhysicalAddress;
			Strings[key + "PhysicalAddress2"].TagValue = TheBorrower.PhysicalAddress2;
			Strings[key + "PhysicalCity"].TagValue = TheBorrower.PhysicalCity;
			Strings[key + "PhysicalState"].TagValue = TheBorrower.PhysicalState;
			Strings[key + "PhysicalCountry"].TagValue = TheBorrower.PhysicalCountry;
			Strings[key + "PhysicalPostalCode"].TagValue = TheBorrower.PhysicalPostalCode;
			string SafeSSN, SSN;
			// An SSN whose digits are nine zeros counts as absent, so both the full and safe tags
			// are left blank.
			if (TextFunctions.Digits(TheBorrower.SSN) == "000000000") {
				SafeSSN = "";
				SSN = "";
			}
			else {
				SafeSSN = TextFunctions.GetSafeSSN(TheBorrower.SSN);
				SSN = TheBorrower.SSN;
			}
			Strings[key + "SSN"].TagValue = SSN;
			Strings[key + "SafeSSN"].TagValue = SafeSSN;
			Strings[key + "Company"].TagValue = TheBorrower.Company;
			Strings[key + "Birthday"].TagValue = TheBorrower.DOB;
			Strings[key + "Notes"].TagValue = TheBorrower.Notes;
			Strings[key + "DayPhone"].TagValue = TheBorrower.DayPhone;
			Strings[key + "EveningPhone"].TagValue = TheBorrower.EveningPhone;
			Strings[key + "OtherPhone"].TagValue = TheBorrower.OtherPhone;
			Strings[key + "Fax"].TagValue = TheBorrower.Fax;
			Strings[key + "Email"].TagValue = TheBorrower.EmailAddress;
			Strings[key + "CreditScore"].TagValue = TheBorrower.CreditScore;
			Strings[key + "Employer"].TagValue = TheBorrower.EmployerName;
			Strings[key + "PdfPassword"].TagValue = TheBorrower.EmailPdfPassword;
			Strings[key + "Ampersand"].TagValue = " & ";
			Strings[key + "BankAccountFullNumber"].TagValue = TheBorrower.BankAccountNumber;
			// The bank account number also goes through GetSafeSSN for its safe form, without the
			// all-zero check applied to the SSN.
			Strings[key + "BankAccountSafeNumber"].TagValue = TextFunctions.GetSafeSSN(TheBorrower.BankAccountNumber);
			// The two flags are turned into fixed words for the template.
			Strings[key + "BankBusinessPersonal"].TagValue = TheBorrower.BankIsBusiness ? "Business" : "Personal";
			Strings[key + "BankCheckingSavings"].TagValue = TheBorrower.BankIsChecking ? "Checking" : "Savings";
			Strings[key + "BankRoutingNumber"].TagValue = TheBorrower.BankRoutingNumber;
			Strings[key + "BankAccountHolderName"].TagValue = TheBorrower.AccountHolderName;
		}

		/// <summary>
		/// Lender tags use fixed keys with no ordinal, so a statement holds one lender's values.
		/// </summary>
		private void PopulateLenderTags(Lender TheLender) {
			Strings["LenderCompany"].TagValue = TheLender.Company;
			Strings["LenderMailingAddress"].TagValue = TheLender.MailingAddress;
			Strings["LenderMailingAddress2"].TagValue = TheLender.MailingAddress2;
			Strings["LenderMailingCity"].TagValue = TheLender.MailingCity;
			Strings["LenderMailingState"].TagValue = TheLender.MailingState;
			Strings["LenderMailingPostalCode"].TagValue = TheLender.MailingPostalCode;
			Strings["LenderMailingCountry"].TagValue = TheLender.MailingCountry;
			Strings["LenderPhysicalAddress"].TagValue = TheLender.PhysicalAddress;
			Strings["LenderPhysicalAddress2"].TagValue = TheLender.PhysicalAddress2;
			Strings["LenderPhysicalCity"].TagValue = TheLender.PhysicalCity;
			Strings["LenderPhysicalState"].TagValue = TheLender.PhysicalState;
			Strings["LenderPhysicalPostalCode"].TagValue = TheLender.PhysicalPostalCode;
			Strings["LenderPhysicalCountry"].TagValue = TheLender.PhysicalCountry;
			Strings["LenderServicePhone"].TagValue = TheLender.ServicePhone;
			Strings["LenderPayableTo"].TagValue = TheLender.PayableTo;
			Strings["LenderOtherPhone"].TagValue = TheLender.OtherPhone;
			Strings["LenderFax"].TagValue = TheLender.Fax;
			Strings["LenderEmail"].TagValue = TheLender.EmailAddress;
			Strings["LenderNotes"].TagValue = TheLender.Notes;
			Strings["LenderTaxID"].TagValue = TheLender.TaxID;
		}

		private void PopulateDateTags(DateTime SelectedDate) {
			// This uses the configured grace period, not the loan-specific GraceDays.
			Strings["GracePeriod"].TagValue = TheConfig.GracePeriod;
			// TargetDate, ThisYear and LastYear follow the selected date, while the month, year
			// and day number tags below come from today's date.
			Strings["TargetDate"].TagValue = SelectedDate;
			Strings["Today"].TagValue = DateTime.Today;
			Strings["ThisYear"].TagValue = SelectedDate.Year;
			Strings["LastYear"].TagValue = SelectedDate.Year - 1;
			// The result is an integer, so a previous year ending in 09 yields 9, with no leading
			// zero.
			Strings["LastYearShort"].TagValue = (SelectedDate.Year - 1) % 100;
			// The "00" format pads to two digits, so month 3 gives "03", while the short form
			// gives "3".
			Strings["MonthNumber"].TagValue = DateTime.Today.Month.ToString("00");
			Strings["MonthNumberShort"].TagValue = DateTime.Today.Month.ToString();
			Strings["MonthName"].TagValue = DateTime.Today.ToString("MMMM", CultureInfo.CurrentCulture);
			Strings["YearNumber"].TagValue = DateTime.Today.Year.ToString();
			// Drops the first two characters of the year text, leaving the last two digits of a
			// four-digit year.
			Strings["YearNumberShort"].TagValue = DateTime.Today.Year.ToString().Substring(2);
			Strings["DayNumber"].TagValue = DateTime.Today.Day.ToString("00");
			Strings["DayNumberShort"].TagValue = DateTime.Today.Day.ToString();
		}

		private void PopulatePayoffTags(PayoffQuoteData PO) {
			Strings["PayoffBalanceAmount"].TagValue = PO.OverallBalance;
			Strings["PayoffBalanceDate"].TagValue = PO.OverallBalanceDate;
			Strings["PayoffPerDiemInterest"].TagValue = PO.PerDiemInterest;
			Strings["PayoffDailyInterestAmount"].TagValue = PO.DailyInterest;
			Strings["PayoffDailyInterestDescription"].TagValue = PO.DailyInterestDescription;
			Strings["PayoffPenaltyAmount"].TagValue = PO.Penalty;
			Strings["PayoffPenaltyDescription"].TagValue = PO.PenaltyDescription;
			Strings["PayoffNegativeEscrowAmount"].TagValue = PO.NegativeEscrowBalance;
			Strings["PayoffAmount"].TagValue = PO.TotalPayoff;
			Strings["PayoffDate"].TagValue = PO.PayoffTargetDate;
			Strings["PayoffSuspendedPayments"].TagValue = PO.SuspendedPayments;
			// Unboxes the EscrowBalanceToday tag as a double, so that tag must be filled first.
			// For example, a payoff of 10500 with 500 in escrow gives 10000.
			Strings["PayoffAmountMinusEscrow"].TagValue = PO.TotalPayoff - (double)Strings["EscrowBalanceToday"].TagValue;
			Strings["PayoffPrincipalBalance"].TagValue = PO.Principal;
			Strings["PayoffInterestBalance"].TagValue = PO.Interest;
			// Adds the daily interest amount to the accrued interest balance.
			Strings["PayoffInterestTotal"].TagValue = PO.Interest + PO.DailyInterest;
			Strings["PayoffPayoffFee"].TagValue = PO.PayoffFee;
			Strings["PayoffFeeBalance"].TagValue = PO.Fees;
			Strings["PayoffClosingFees"].TagValue = PO.ClosingFees;
			Strings["PayoffItemizedClosingFees"].TagValue = PO.ItemizedClosingFees;
			// Adds the fee balance, the payoff fee and the closing fees into one total.
			Strings["PayoffFeeTotal"].TagValue = PO.Fees + PO.PayoffFee + PO.ClosingFees;
			Strings["PayoffFeeTotal"].TagValue = PO.Fees + PO.PayoffFee + PO.ClosingFees;
			// The three extension amounts and their total are copied from the quote unchanged.
			Strings["Extension1Fees"].TagValue = PO.ExtensionAmount1;
			Strings["Extension2Fees"].TagValue = PO.ExtensionAmount2;
			Strings["Extension3Fees"].TagValue = PO.ExtensionAmount3;
			Strings["ExtensionFeesTotal"].TagValue = PO.ExtensionTotal;
		}

		private void PopulateCheckTags(Check c) {
			// Math.Pow returns a double, which is cast to a whole scale factor; precision 3 gives
			// 1000.
			long Facs = (long)Math.Pow(10, TheConfig.CurrencyPrecision);
			Strings["CheckAmount"].TagValue = c.Amount;
			Strings["CheckAmountNoCurrency"].TagValue = c.Amount;
			// The whole and fractional parts are written out as words by TextFunctions. The
			// fraction uses the configured precision.
			Strings["CheckAmountWrittenWhole"].TagValue = TextFunctions.WriteCurrencyAsText(c.Amount);
			Strings["CheckAmountWrittenFraction"].TagValue = TextFunctions.WriteCurrencyFractionOnlyAsText(c.Amount, (int)TheConfig.CurrencyPrecision);
			// The cast truncates toward zero, so 123.99 gives 123.
			Strings["CheckAmountWhole"].TagValue = (long)c.Amount;
			// Keeps only the fractional part scaled to the configured precision. With precision 2
			// and an amount of 123.45, Facs is 100, giving 12345 % 100 = 45. The scaled amount is
			// rounded first, so 12.34 (stored just below 1234 cents) still gives 34.
			Strings["CheckAmountFraction"].TagValue = (long)Math.Round(c.Amount * Facs) % Facs;
			Strings["CheckDate"].TagValue = c.Date;
			Strings["CheckPayToTheOrderOf"].TagValue = c.PayTo;
			Strings["CheckNumber"].TagValue = c.CheckNumber;
			Strings["CheckNote"].TagValue = c.Note;
			// Principal balance at the end of the check date, minus the check amount, in the
			// configured currency format. Because the balance includes that day's transactions, a
			// principal of 50000 and a check of 20000 give 30000.
			Strings["CheckOtherFunds"].TagValue = TheConfig.CurrencyFormat(GetBalanceAtDate(AccountType.Principal,c.Date) - c.Amount);
		}

		private void PopulatePaymentTags(DueDateEntry item) {
			Strings["PaymentNumber"].TagValue = item.Number;
			Strings["PaymentAmount"].TagValue = item.Amount;
			Strings["PaymentDueDate"].TagValue = item.DueDate;
		}
		public void SetPageNoInformation(int PageNumber,int TotalPages) {
			// These tags keep whatever values were last set, so they must be set before SubstBody
			// for the page being produced.
			Strings["PageNumber"].TagValue = PageNumber;
			Strings["TotalPages"].TagValue = TotalPages;
		}
		public string SubstBody(string Template) {
			// Each tag's Substitute receives the output of the previous one, in the order
			// Strings.Values enumerates. Substituted text that contains another tag's marker can
			// therefore be replaced by a later tag.
			foreach (var F in Strings.Values) {
				Template = F.Substitute(Template);
			}
			return Template;
		}
		public void CreateReportTemplateHelpFile(Dictionary<string, string> TagDescriptions) {
		}

		private void StandardCSharpTags() {
			// Each call gives a tag name, a description, GetTaxFormTagValue as the value source,
			// and a format. The two 1096 count tags pass null as their format, the ownership date
			// uses safeDateFormat, and the rest use the tax currency format.
			AddOverwriteTag("1098MortgageInterest", "The amount of interest paid by the borrower for the previous calendar year.", GetTaxFormTagValue, TheConfig.CurrencyStringTaxFormat);
			AddOverwriteTag("1098MortgagePrincipal", "The principal balance at the beginning of the previous calendar year, but blank if the loan was originated or purchased during the previous calendar year.", GetTaxFormTagValue, TheConfig.CurrencyStringTaxFormat);
			AddOverwriteTag("1098MortgageInsurance", "The mortgage premiums disbursed from the escrow account in the previous calendar year.", GetTaxFormTagValue, TheConfig.CurrencyStringTaxFormat);
			AddOverwriteTag("1098PropertyTax", "The total property tax disbursed from the escrow account in the previous calendar year.", GetTaxFormTagValue, TheConfig.CurrencyStringTaxFormat);
			AddOverwriteTag("1098PointsPaid", "If the loan originated during the previous calendar year, the points are shown, otherwise blank.", GetTaxFormTagValue, TheConfig.CurrencyStringTaxFormat);
			AddOverwriteTag("1096FormCount", "The number of loans that this lender received a payment from in the previous year.", GetTaxFormTagValue, null);
			AddOverwriteTag("1096FormCountNoBusiness", "The number of loans that this lender received a payment from in the previous year, not counting any loans that have non-blank company fields.", GetTaxFormTagValue, null);
			AddOverwriteTag("1096Form1098Total", "The sum of interest and fees from all payments reported on form 1098", GetTaxFormTagValue, TheConfig.CurrencyStringTaxFormat);
			AddOverwriteTag("1096Form1098TotalNoBusiness", "The sum of interest and fees from all payments reported on form 1098, but omitting all loans where the borrower's Company field is not blank.", GetTaxFormTagValue, TheConfig.CurrencyStringTaxFormat);
			AddOverwriteTag("1098OwnershipDate", "Date of ownership on the loan if different from the origination date and within the previous calendar year, otherwise blank.", GetTaxFormTagValue, safeDateFormat);
		}
	}
}
