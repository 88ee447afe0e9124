/*
 * Fills a shared set of named tags (m_tags) with values for borrowers, the lender, dates, a payoff
 * quote, a check and a scheduled payment, and Substitute then runs every tag over a template
 * string. The Populate methods only look up existing entries and overwrite their TagValue, so each
 * key they use must already be in m_tags. PopulatePayoffQuote reads the "EscrowBalanceToday" tag,
 * so that tag must already hold a Double when it runs. InitializeTaxTags registers tags whose
 * values are computed from a Lender, several of them by summing or counting over its portfolio.
 * GetTaxableInterestToDate loads a loan by id and passes it, with m_target, to an overload.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Evlatia;

using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderEntities3.Common;
using MoneylenderEntities3.Statements;
using MineDex;

namespace MoneylenderEntities3
{
	/// <summary>
	/// Class used to generate statements using a template and loan data.
	/// </summary>
	public partial class StatementGenerator
	{
		#region Static Methods

		/// <summary>
		/// Returns the AccountBalance of the last transaction of the given account type dated on or
		/// before target, or 0 when there is none. For example, with transactions on day 5 (balance
		/// 100) and day 20 (balance 80), a target of day 10 gives 100. "Last" means last in the
		/// order Transactions returns them.
		/// </summary>
		public static double GetAccountType(LoanServicer servicer, Records.AccountType accountType, DateTime target)
		{
			// Returning early means Transactions is never asked for an account type the servicer
			// lacks.
			if (!servicer.Accounts.Any(p => p.AccountType == accountType))
                return 0;

            LoanTransaction trans = servicer.Transactions(accountType).LastOrDefault(p => p.Date <= target);

            if (trans != null)
                return trans.AccountBalance;

            return 0;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// The number picks the tag set, so number 2 fills keys such as "Borrower2FirstName" and
		/// "Borrower2SafeSSN". Calling it for two numbers fills two independent sets.
		/// </summary>
		void PopulateBorrower(Int32 number, Records.Borrower borr)
		{
			string suffix = "Borrower" + number.ToString();

			m_tags[suffix + "FirstName"].TagValue = borr.FirstName;
			m_tags[suffix + "MiddleName"].TagValue = borr.MiddleName;
			m_tags[suffix + "LastName"].TagValue = borr.LastName;
			m_tags[suffix + "FormattedName"].TagValue = borr.FormattedName;
			m_tags[suffix + "MailingAddress"].TagValue = borr.MailingAddress;
			m_tags[suffix + "MailingAddress2"].TagValue = borr.MailingAddress2;
			m_tags[suffix + "MailingCity"].TagValue = borr.MailingCity;
			m_tags[suffix + "MailingState"].TagValue = borr.MailingState;
			m_tags[suffix + "MailingCountry"].TagValue = borr.MailingCountry;
			m_tags[suffix + "MailingPostalCode"].TagValue = borr.MailingPostalCode;
			m_tags[suffix + "PhysicalAddress"].TagValue = borr.PhysicalAddress;
			m_tags[suffix + "PhysicalAddress2"].TagValue = borr.PhysicalAddress2;
			m_tags[suffix + "PhysicalCity"].TagValue = borr.PhysicalCity;
			m_tags[suffix + "PhysicalState"].TagValue = borr.PhysicalState;
			m_tags[suffix + "PhysicalCountry"].TagValue = borr.PhysicalCountry;
			m_tags[suffix + "PhysicalPostalCode"].TagValue = borr.PhysicalPostalCode;

            string safeSSN;
            string fullSSN;

            // An SSN that reduces to nine zeros once NoFormatting has removed its formatting
            // counts as absent, so both SSN tags become empty instead of showing zeros.
            if (borr.SSN.NoFormatting() == "000000000") {
                safeSSN = "";
                fullSSN = "";
            }
            else {
                // SafeSSN gets the RedactMobile form, while the SSN tag keeps the value exactly as
                // stored.
                safeSSN = borr.SSN.RedactMobile();
                fullSSN = borr.SSN;
            }

			m_tags[suffix + "SSN"].TagValue = fullSSN;
			m_tags[suffix + "SafeSSN"].TagValue = safeSSN;
			m_tags[suffix + "Company"].TagValue = borr.Company;
			m_tags[suffix + "Birthday"].TagValue = borr.DOB;
			m_tags[suffix + "Notes"].TagValue = borr.Notes;
			m_tags[suffix + "DayPhone"].TagValue = borr.DayPhone;
			m_tags[suffix + "EveningPhone"].TagValue = borr.EveningPhone;
			m_tags[suffix + "OtherPhone"].TagValue = borr.OtherPhone;
			m_tags[suffix + "Fax"].TagValue = borr.Fax;
			m_tags[suffix + "Email"].TagValue = borr.EmailAddress;
			m_tags[suffix + "CreditScore"].TagValue = borr.CreditScore;
			m_tags[suffix + "Employer"].TagValue = borr.EmployerName;
			m_tags[suffix + "PdfPassword"].TagValue = borr.EmailPdfPassword;
			// A constant separator, the same for every borrower number, that templates can place
			// between names.
			m_tags[suffix + "Ampersand"].TagValue = " & ";

            m_tags[suffix + "BankAccountFullNumber"].TagValue = borr.BankAccountNumber;
            // As with the SSN, the bank account number is offered both in full and in RedactMobile
            // form.
            m_tags[suffix + "BankAccountSafeNumber"].TagValue = borr.BankAccountNumber.RedactMobile();
            // The two bank flags become words, so true gives "Business" or "Checking" and false
            // gives "Personal" or "Savings".
            m_tags[suffix + "BankBusinessPersonal"].TagValue = borr.BankIsBusiness ? "Business" : "Personal";
            m_tags[suffix + "BankCheckingSavings"].TagValue = borr.BankIsChecking ? "Checking" : "Savings";
            m_tags[suffix + "BankRoutingNumber"].TagValue = borr.BankRoutingNumber;
            m_tags[suffix + "BankAccountHolderName"].TagValue = borr.AccountHolderName;
		}

		/// <summary>
		/// Lender keys carry no number, so only one lender's values are held at a time and a later
		/// call overwrites them.
		/// </summary>
		void PopulateLender(Records.Lender lender)
		{
			m_tags["LenderCompany"].TagValue = lender.Company;
			m_tags["LenderMailingAddress"].TagValue = lender.MailingAddress;
			m_tags["LenderMailingAddress2"].TagValue = lender.MailingAddress2;
			m_tags["LenderMailingCity"].TagValue = lender.MailingCity;
			m_tags["LenderMailingState"].TagValue = lender.MailingState;
			m_tags["LenderMailingPostalCode"].TagValue = lender.MailingPostalCode;
			m_tags["LenderMailingCountry"].TagValue = lender.MailingCountry;
			m_tags["LenderPhysicalAddress"].TagValue = lender.PhysicalAddress;
			m_tags["LenderPhysicalAddress2"].TagValue = lender.PhysicalAddress2;
			m_tags["LenderPhysicalCity"].TagValue = lender.PhysicalCity;
			m_tags["LenderPhysicalState"].TagValue = lender.PhysicalState;
			m_tags["LenderPhysicalPostalCode"].TagValue = lender.PhysicalPostalCode;
			m_tags["LenderPhysicalCountry"].TagValue = lender.PhysicalCountry;
			m_tags["LenderServicePhone"].TagValue = lender.ServicePhone;
			m_tags["LenderPayableTo"].TagValue = lender.PayableTo;
			m_tags["LenderOtherPhone"].TagValue = lender.OtherPhone;
			m_tags["LenderFax"].TagValue = lender.Fax;
			m_tags["LenderEmail"].TagValue = lender.EmailAddress;
			m_tags["LenderNotes"].TagValue = lender.Notes;
			m_tags["LenderTaxID"].TagValue = lender.TaxID;
		}

		/// <summary>
		/// ThisYear and LastYear come from target, but the Month, Year and Day number tags come
		/// from DateTime.Today, so they follow the day the code runs, not the target.
		/// </summary>
		void PopulateDateTags(DateTime target)
		{
			m_tags["GracePeriod"].TagValue = Common.Settings.GracePeriod;
			m_tags["TargetDate"].TagValue = target;
			m_tags["Today"].TagValue = DateTime.Today;
			m_tags["ThisYear"].TagValue = target.Year;
			m_tags["LastYear"].TagValue = target.Year - 1;
			// Kept as an integer: a target year of 2024 gives 2023 % 100 = 23.
			m_tags["LastYearShort"].TagValue = (target.Year - 1) % 100;
			// "00" pads to two digits, so month 3 gives "03" here and "3" in the short tag.
			m_tags["MonthNumber"].TagValue = DateTime.Today.Month.ToString("00");
			m_tags["MonthNumberShort"].TagValue = DateTime.Today.Month.ToString();
			// The month name follows the current culture, so its language depends on the machine's
			// settings.
			m_tags["MonthName"].TagValue = DateTime.Today.ToString("MMMM", CultureInfo.CurrentCulture);
			m_tags["YearNumber"].TagValue = DateTime.Today.Year.ToString();
			// Drops the first two characters of the four-digit year, so 2024 gives "24".
			m_tags["YearNumberShort"].TagValue = DateTime.Today.Year.ToString().Substring(2);
			m_tags["DayNumber"].TagValue = DateTime.Today.Day.ToString("00");
			m_tags["DayNumberShort"].TagValue = DateTime.Today.Day.ToString();
		}

		void PopulatePayoffQuote(PayoffQuote quote)
		{
			m_tags["PayoffBalanceAmount"].TagValue = quote.OverallBalance;
            m_tags["PayoffBalanceDate"].TagValue = quote.OverallBalanceDate;
			m_tags["PayoffPerDiemInterest"].TagValue = quote.PerDiemInterest;
			m_tags["PayoffDailyInterestAmount"].TagValue = quote.DailyInterest;
            m_tags["PayoffDailyInterestDescription"].TagValue = quote.DailyInterestDescription;
            m_tags["PayoffPenaltyAmount"].TagValue = quote.Penalty;
            m_tags["PayoffPenaltyDescription"].TagValue = quote.PenaltyDescription;
            m_tags["PayoffNegativeEscrowAmount"].TagValue = quote.NegativeEscrowBalance;
			m_tags["PayoffAmount"].TagValue = quote.TotalPayoff;
			m_tags["PayoffDate"].TagValue = quote.PayoffTargetDate;
			m_tags["PayoffSuspendedPayments"].TagValue = quote.SuspendedPayments;
			// Unboxes the escrow tag as a Double; any other stored type throws. Example: payoff
			// 10000 and escrow 250 give 9750.
			m_tags["PayoffAmountMinusEscrow"].TagValue = quote.TotalPayoff -
				(Double)m_tags["EscrowBalanceToday"].TagValue;
			m_tags["PayoffPrincipalBalance"].TagValue = quote.Principal;
			m_tags["PayoffInterestBalance"].TagValue = quote.Interest;
			// Adds the accrued daily interest to the interest balance, so 120 and 15.50 give
			// 135.50.
			m_tags["PayoffInterestTotal"].TagValue = quote.Interest + quote.DailyInterest;
            m_tags["PayoffPayoffFee"].TagValue = quote.PayoffFee;
			m_tags["PayoffFeeBalance"].TagValue = quote.Fees;
			m_tags["PayoffClosingFees"].TagValue = quote.ClosingFees;
            m_tags["PayoffItemizedClosingFees"].TagValue = quote.ItemizedClosingFees;
			// Combines the three fee parts, so fees 50, payoff fee 25 and closing fees 100 give
			// 175.
			m_tags["PayoffFeeTotal"].TagValue = quote.Fees + quote.PayoffFee + quote.ClosingFees;
            m_tags["PayoffFeeTotal"].TagValue = quote.Fees + quote.PayoffFee + quote.ClosingFees;
            m_tags["Extension1Fees"].TagValue = quote.ExtensionAmount1;
            m_tags["Extension2Fees"].TagValue = quote.ExtensionAmount2;
            m_tags["Extension3Fees"].TagValue = quote.ExtensionAmount3;
            m_tags["ExtensionFeesTotal"].TagValue = quote.ExtensionTotal;
		}

		private void PopulateCheck(CheckData checkData)
		{
			// Scales amounts to the smallest currency unit; a precision of 2 gives 100.
			Int64 multi = (Int64)Math.Pow(10, Common.Settings.CurrencyPrecision);

			m_tags["CheckAmount"].TagValue = checkData.Amount;
			m_tags["CheckAmountNoCurrency"].TagValue = checkData.Amount;
			m_tags["CheckAmountWrittenWhole"].TagValue = Evlatia.TextFunctions.NumToWord(checkData.Amount);
			m_tags["CheckAmountWrittenFraction"].TagValue = Evlatia.TextFunctions.MoneyFractionToWord(
				checkData.Amount, (Int32)Common.Settings.CurrencyPrecision);
			// The cast drops the fraction toward zero, so 12.34 gives 12.
			m_tags["CheckAmountWhole"].TagValue = (Int64)checkData.Amount;
			// Rounds to the nearest unit, so a binary value just under the exact cents keeps
			// its value: 12.34 * 100 may give 1233.99..., which becomes 34.
			m_tags["CheckAmountFraction"].TagValue = ((Int64)Math.Round(checkData.Amount * multi)) % multi;
			m_tags["CheckDate"].TagValue = checkData.Date;
			m_tags["CheckPayToTheOrderOf"].TagValue = checkData.PayTo;
			m_tags["CheckNumber"].TagValue = checkData.CheckNumber;
			m_tags["CheckNote"].TagValue = checkData.Note;
			// Shows what the OtherFunds balance at the check date would be after this check; a
			// balance of 500 and a check of 200 give 300, with ZeroOutBelowHalfCent applied to the
			// result.
			m_tags["CheckOtherFunds"].TagValue = Common.ZeroOutBelowHalfCent(
                GetAccountType(AccountType.OtherFunds, checkData.Date) - checkData.Amount
			);
		}

		/// <summary>
		/// Copies one scheduled payment's number, amount and due date, so a template is filled for
		/// one payment at a time.
		/// </summary>
		private void PopulateSchedulePaymentNumber(PaymentData paymentData)
		{
			m_tags["PaymentNumber"].TagValue = paymentData.Number;
			m_tags["PaymentAmount"].TagValue = paymentData.Amount;
			m_tags["PaymentDueDate"].TagValue = paymentData.DueDate;
		}

		/// <summary>
		/// Public so a caller can set the page counters before substituting each page.
		/// </summary>
		public void PopulatePageNumbers(int pageNumber, int pageTotal)
		{
			m_tags["PageNumber"].TagValue = pageNumber;
			m_tags["TotalPages"].TagValue = pageTotal;
		}
			

		/// <summary>
		/// Each tag rewrites the result of the one before it, so text produced by one tag is seen
		/// by every later tag, in the order m_tags.Values enumerates.
		/// </summary>
		public string Substitute(string template)
		{
			foreach (var tag in m_tags.Values)
				template = tag.Substitute(template);

			return template;
		}

		public void OutputTagsAsJSON(Dictionary<String, String> JSONObject)
		{
		}

		/// <summary>
		/// The 1098 tags read tax amounts already stored on the lender, while the 1096 tags count
		/// or sum over every loan in lender.Portfolio that HasTaxableInterest accepts.
		/// </summary>
		private void InitializeTaxTags()
		{
			// 1098 Text tags
			SetSimpleValueTag("1098MortgageInterest", "The amount of interest paid by the borrower for the previous calendar year.",
				(lender) => lender.Taxes1098MortgageInterest, Common.CurrencyStringTaxFormat);
            SetSimpleValueTag("1098MortgagePrincipal", "The principal balance at the beginning of the previous calendar year, but blank if the loan was originated or purchased during the previous calendar year.",
				(lender) => lender.Taxes1098MortgagePrincipal, Common.CurrencyStringTaxFormat);
            SetSimpleValueTag("1098MortgageInsurance", "The mortgage premiums disbursed from the escrow account in the previous calendar year.",
				(lender) => lender.Taxes1098MortgageInsurance, Common.CurrencyStringTaxFormat);
            SetSimpleValueTag("1098PropertyTax", "The total property tax disbursed from the escrow account in the previous calendar year.",
				(lender) => lender.Taxes1098PropertyTax, Common.CurrencyStringTaxFormat);
            SetSimpleValueTag("1098PointsPaid", "If the loan originated during the previous calendar year, the points are shown, otherwise blank.",
				(lender) => lender.Taxes1098PointsPaid, Common.CurrencyStringTaxFormat);

            // 1096 Text tags
            SetSimpleValueTag("1096FormCount", "The number of loans that this lender received a payment from in the previous year.",
				delegate (Lender lender)
				{
					// Counts qualifying loans as an Int64 with no formatter, so an empty portfolio
					// gives 0.
					Int64 total = 0;
					foreach (Principal borrower in lender.Portfolio)
					{
						if (HasTaxableInterest(borrower))
						{
							total += 1;
						}
					}
					return total;
				});
            SetSimpleValueTag("1096FormCountNoBusiness", "The number of loans that this lender received a payment from in the previous year, not counting any loans that have non-blank company fields.",
				delegate (Lender lender)
				{
					Int64 total = 0;
					foreach (Principal borrower in lender.Portfolio)
					{
						// Also requires the servicing borrower's Company to be null or empty, so
						// business borrowers are left out of the count.
						if (HasTaxableInterest(borrower) && String.IsNullOrEmpty(borrower.ServicingBorrower.Company))
						{
							total += 1;
						}
					}
					return total;
				});
            SetSimpleValueTag("1096Form1098Total", "The sum of interest and fees from all payments reported on form 1098",
                delegate (Lender lender)
                {
                    Double total = 0;
                    foreach (Principal borrower in lender.Portfolio)
                    {
                        if (HasTaxableInterest(borrower))
                        {
                            // Each qualifying loan adds its own lender-side 1098 interest, so
                            // loans with 1200.50 and 800 give 2000.50.
                            total += borrower.ServicingLender.Taxes1098MortgageInterest;
                        }
                    }
                    return total;
                }, Common.CurrencyStringTaxFormat);
            SetSimpleValueTag("1096Form1098TotalNoBusiness", "The sum of interest and fees from all payments reported on form 1098, but omitting all loans where the borrower's Company field is not blank.",
				delegate(Lender lender)
				{
					Double total = 0;
					foreach (Principal borrower in lender.Portfolio)
					{
						// Same sum as above, but a loan whose borrower has a Company value adds
						// nothing.
						if (HasTaxableInterest(borrower) && String.IsNullOrEmpty(borrower.ServicingBorrower.Company))
						{
							total += borrower.ServicingLender.Taxes1098MortgageInterest;
						}
					}
					return total;
				}, Common.CurrencyStringTaxFormat);

            SetSimpleValueTag("1098OwnershipDate", "Date of ownership on the loan if different from the origination date and within the previous calendar year, otherwise blank.",
                delegate(Lender lender)
                {
                    // The value is always an empty string, so this tag renders the same way for
                    // every lender.
                    return "";
                }, s_currencyFormat);
        }

		/// <summary>
		/// Looks the loan up in m_portfolio by id and returns 0 when it is not found, so a stale id
		/// gives no taxable interest instead of an error.
		/// </summary>
		private Double GetTaxableInterestToDate(Guid guid, bool omitBizBorrower = false)
		{
			Records.Loan loan = m_portfolio.Read<Records.Loan>(guid);
			
			if (loan == null)
			{
				return 0;
			}

			LoanServicer svc = new LoanServicer(m_portfolio, loan);

			if (omitBizBorrower && !String.IsNullOrEmpty(svc.ServicingBorrower.Company))
			{
				return 0; // since business borrower, don't mark as taxable
			}
			else
			{
				// Uses m_target as the cut-off date, so m_target must be set before this is
				// called.
				return GetTaxableInterestToDate(svc, m_target);
			}
		}

		#endregion
	}
}
