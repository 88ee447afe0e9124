/*
 * Holds the Metro 2 credit-reporting fields of one loan for editing and copies them between this
 * view model and a Loan record. The portfolio type drives the rest: its first letter picks which
 * account types and which special comment codes are offered, and both choice lists are rebuilt
 * from fixed master tables whenever it is set. LoadFromModel sets the portfolio type before
 * anything else so those lists exist before the account type and special comment are looked up in
 * them. SyncToModel writes the selections back as short codes. ShowOngoingValues has to be set
 * before either call, because it decides whether the creditor, mortgage, transfer and comment
 * fields are copied at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Moneylender;
using System.Windows;
using System.Data;

namespace MoneylenderInterface.Interop.Metro2
{
	/// <summary>
	/// Metro2-specific fields in a Loan.
	/// </summary>
	public class LoanMetro2DataVM : NotifyPropertyChangedBase
	{
		/// <summary>
		/// On construction AccountTypeChoices stays null. PortfolioType is still null, so
		/// GenerateSpecialCommentCodes sets SpecialCommentCodes to an empty list;
		/// AccountTypeChoices gets its first list only when a portfolio type is assigned.
		/// </summary>
		public LoanMetro2DataVM()
		{
			// Each entry begins with its one-letter code. The two rebuild methods switch on that
			// first character, and LoadFromModel finds an entry by the stored letter as a prefix,
			// so a stored "M" selects "M - Mortgage".
			PortfolioTypeChoices = new List<string>() { "C - Line of Credit", "I - Installment", "M - Mortgage", "O - Open", "R - Revolving" };
			// Assigns the shared static list itself, not a copy, so every instance constructed
			// here refers to the same list object.
			AccountStatusChoices = AccountStatusChoicesList;
			GenerateSpecialCommentCodes();
		}

		/// <summary>
		/// A list of Metro 2 portfolio types, as strings.
		/// </summary>
		List<string> _PortfolioTypeChoices = null;
		public List<string> PortfolioTypeChoices
		{
			get { return _PortfolioTypeChoices; }
			set { SetProperty(() => PortfolioTypeChoices, ref _PortfolioTypeChoices, value); }
		}

		/// <summary>
		/// Metro 2 portfolio type.
		/// </summary>
		string _PortfolioType = null;
		public string PortfolioType
		{
			get { return _PortfolioType; }
			set
			{
				// The value is stored before the rebuilds because both rebuild methods read
				// PortfolioType.
				SetProperty(() => PortfolioType, ref _PortfolioType, value);
				// The account type and special comment lists are rebuilt on every assignment.
				// AccountType and SpecialComment are not cleared here, so they can keep a value
				// that the new lists do not contain.
				OnPortfolioTypeChanged();
				GenerateSpecialCommentCodes();
			}
		}

		/// <summary>
		/// Metro 2 account type codes and their descriptions.
		/// </summary>
		List<NameValuePair> AccountTypeChoicesList = new List<NameValuePair>()
		{
			new NameValuePair("00", "Auto"),
			new NameValuePair("01", "Unsecured"),
			new NameValuePair("02", "Secured"),
			new NameValuePair("03", "Partially Secured"),
			new NameValuePair("04", "Home Improvement"),
			new NameValuePair("05", "FHA Home Improvement"),
			new NameValuePair("06", "Installment Sales Contract"),
			new NameValuePair("07", "Charge Account"),
			new NameValuePair("08", "Real estate, specific type unknown"),
			new NameValuePair("10", "Business Loan"),
			new NameValuePair("11", "Recreational Merchandise"),
			new NameValuePair("12", "Education"),
			new NameValuePair("13", "Lease"),
			new NameValuePair("15", "Line of Credit"),
			new NameValuePair("17", "Manufactured Housing"),
			new NameValuePair("18", "Credit Card"),
			new NameValuePair("19", "FHA Real Estate Mortgage"),
			new NameValuePair("20", "Note Loan"),
			new NameValuePair("25", "VA Real Estate Mortgage"),
			new NameValuePair("26", "Conventional Real Estate Mortgage (incl Purchase Money First)"),
			new NameValuePair("29", "Rental Agreement (Used by rental companies)"),
			new NameValuePair("37", "Combined Credit Plan"),
			new NameValuePair("43", "Debit Card"),
			new NameValuePair("47", "Credit Line Secured"),
			new NameValuePair("48", "Collection Agency/Attorney"),
			new NameValuePair("50", "Family Support"),
			new NameValuePair("65", "Government Unsecured Guaranteed Loan"),
			new NameValuePair("66", "Government Secured Guaranteed Loan"),
			new NameValuePair("67", "Government Unsecured Direct Loan"),
			new NameValuePair("68", "Government Secured Direct Loan"),
			new NameValuePair("69", "Government Grant"),
			new NameValuePair("70", "Government Overpayment"),
			new NameValuePair("71", "Government Fine"),
			new NameValuePair("72", "Government Fee for Services"),
			new NameValuePair("73", "Government Employee Advance"),
			new NameValuePair("74", "Government Misc. Debt"),
			new NameValuePair("75", "Government Benefit"),
			new NameValuePair("77", "Returned Check"),
			new NameValuePair("89", "Home Equity Line of Credit"),
			new NameValuePair("90", "Medical Debt"),
			new NameValuePair("91", "Debt Consolidation"),
			new NameValuePair("92", "Utility Company"),
			new NameValuePair("93", "Child Support"),
			new NameValuePair("95", "Attorney Fees"),
			new NameValuePair("0A", "Time Share Loan"),
			new NameValuePair("2A", "Secured Credit Card"),
			new NameValuePair("3A", "Auto Lease"),
			new NameValuePair("5A", "Real Estate — Junior Liens and Non-Purchase Money First"),
			new NameValuePair("6A", "Commercial Installment Loan"),
			new NameValuePair("7A", "Commercial Line of Credit"),
			new NameValuePair("8A", "Business Credit Card"),
			new NameValuePair("9A", "Secured Home Improvement"),
			new NameValuePair("5B", "Second Mortgage"),
			new NameValuePair("6B", "Commercial Mortgage Loan"),
			new NameValuePair("7B", "Agricultural"),
			new NameValuePair("8B", "Deposit Account with Overdraft Protection"),
			new NameValuePair("9B", "Business Line Personally Guaranteed"),
			new NameValuePair("0C", "Debt Buyer"),
			new NameValuePair("2C", "US Dept of Ag (USDA) Real Estate Mortgage Loan"),
			new NameValuePair("4D", "Telecommunications/Cellular"),
			new NameValuePair("6D", "Home Equity"),
			new NameValuePair("0F", "Construction Loan"),
			new NameValuePair("0G", "Flexible Spending Credit Card"),
		};

		/// <summary>
		/// Metro 2 account type.
		/// </summary>
		List<NameValuePair> _AccountTypeChoices = null;
		/// <summary>
		/// Holds the subset of AccountTypeChoicesList allowed for the current portfolio type, in
		/// the order written in OnPortfolioTypeChanged. It is null until a portfolio type is first
		/// set, and it becomes an empty list when the portfolio type is set to null.
		/// </summary>
		public List<NameValuePair> AccountTypeChoices
		{
			get { return _AccountTypeChoices; }
			set { SetProperty(() => AccountTypeChoices, ref _AccountTypeChoices, value); }
		}
		NameValuePair _AccountType = null;
		public NameValuePair AccountType
		{
			get { return _AccountType; }
			set
			{
				SetProperty(() => AccountType, ref _AccountType, value);
				// Rebuilds SpecialCommentCodes from the current PortfolioType, replacing the list
				// object with a new one.
				GenerateSpecialCommentCodes();
			}
		}

		/// <summary>
		/// Synchronizes the VM to a Loan.
		/// </summary>
		public void SyncToModel(MoneylenderEntities3.Records.Loan Loan)
		{
			// The portfolio type is stored as its one-letter code, such as "I" for "I - Installment",
			// the form the Metro 2 export switches on; LoadFromModel matches it by prefix.
			Loan.M2PortfolioType = PortfolioType?.Substring(0, 1);
			// Stores the account type's code, the name part of the pair, such as "00" for Auto; it
			// is null when no account type is chosen.
			Loan.M2AccountType = AccountType?.GetName();
			// When ShowOngoingValues is false, only the portfolio type and account type are
			// written, and the loan keeps its stored values for every other Metro 2 field.
			if (ShowOngoingValues)
			{
				// A null status or comment leaves the loan's stored code unchanged rather than
				// clearing it. The special comment is saved as its value part, so choosing the
				// Blank entry saves an empty string.
				if (AccountStatus != null) Loan.M2AccountStatusCode = AccountStatus.GetName();
				if (SpecialComment != null) Loan.M2SpecialComment = (string)SpecialComment.GetValue();
				Loan.M2ComplianceCondition = ComplianceCondition;
				Loan.M2SecondaryAgencyAccount = MortgageAgencyID;
				Loan.M2SecondaryAgencyCode = MortgageAgencyCode;
				Loan.M2MortgageID = MortgageNumber;
				Loan.M2OriginalLender = OriginalCreditor;
				Loan.M2OriginalLenderClassification = CreditorCode;
				// The comparison must happen before the assignment below. When the bought-from
				// party changes, its reported date is reset to DateTime.MinValue: "A" to "B"
				// resets the date, while "A" to "A" keeps it. Null versus "" also counts as a
				// change. SoldTo follows the same pattern.
				if (BoughtFrom != Loan.M2BoughtFrom) Loan.M2BoughtFromReported = DateTime.MinValue;
				Loan.M2BoughtFrom = BoughtFrom;
				if (SoldTo != Loan.M2SoldTo) Loan.M2SoldToReported = DateTime.MinValue;
				Loan.M2SoldTo = SoldTo;
			}
		}

		/// <summary>
		/// Loads fields from a Loan.
		/// </summary>
		public void LoadFromModel(MoneylenderEntities3.Records.Loan Loan)
		{
			// This runs first because setting PortfolioType fills AccountTypeChoices and
			// SpecialCommentCodes, which the lookups below search. An empty stored type leaves the
			// current PortfolioType as it is. A letter that matches no choice sets it to null,
			// which empties both lists.
			if (!string.IsNullOrEmpty(Loan.M2PortfolioType)) PortfolioType = PortfolioTypeChoices.FirstOrDefault(x => x.StartsWith(Loan.M2PortfolioType));
			// The stored code is searched only among the account types allowed for the loaded
			// portfolio type, so a code outside that subset sets AccountType to null.
			if (!string.IsNullOrEmpty(Loan.M2AccountType)) AccountType = AccountTypeChoices.FirstOrDefault(x => x.GetName() == Loan.M2AccountType);
			// The account status is loaded whatever ShowOngoingValues holds, although SyncToModel
			// writes it back only when ShowOngoingValues is true. A stored code that is not in the
			// list sets AccountStatus to null.
			AccountStatus = AccountStatusChoices.FirstOrDefault(x => x.GetName() == Loan.M2AccountStatusCode);
			if (ShowOngoingValues)
			{
				// The match is on the code, the value part, within SpecialCommentCodes. A stored
				// comment that is not offered for the loaded portfolio type therefore comes back
				// as null.
				SpecialComment = SpecialCommentCodes.FirstOrDefault(x => (string)x.GetValue() == Loan.M2SpecialComment);
				ComplianceCondition = Loan.M2ComplianceCondition;
				OriginalCreditor = Loan.M2OriginalLender;
				CreditorCode = Loan.M2OriginalLenderClassification;
				MortgageAgencyCode = Loan.M2SecondaryAgencyCode;
				MortgageAgencyID = Loan.M2SecondaryAgencyAccount;
				MortgageNumber = Loan.M2MortgageID;
				// These are plain copies. The reported dates that SyncToModel resets are not
				// loaded into the view model.
				BoughtFrom = Loan.M2BoughtFrom;
				SoldTo = Loan.M2SoldTo;
			}
		}

		/// <summary>
		/// If true, the ongoing values (account status, special comment, compliance condition,
		/// creditor and mortgage data) are loaded and synchronized as well.
		/// </summary>
		bool _ShowOngoingValues = false;
		/// <summary>
		/// Changing this flag loads and writes nothing by itself; it only affects the next
		/// LoadFromModel or SyncToModel call.
		/// </summary>
		public bool ShowOngoingValues
		{
			get { return _ShowOngoingValues; }
			set { SetProperty(() => ShowOngoingValues, ref _ShowOngoingValues, value); }
		}

		/// <summary>
		/// Public and static, so it is shared by every instance, and the constructor assigns this
		/// same list to each instance's AccountStatusChoices. Its first entry, with an empty code,
		/// is the "-Moneylender Managed-" choice. Codes are matched by the name part.
		/// </summary>
		public static List<NameValuePair> AccountStatusChoicesList = new List<NameValuePair>()
		{
			new NameValuePair("", "-Moneylender Managed-"),
			new NameValuePair("05", "Account transferred"),
			new NameValuePair("11", "Current account (0-29 days past the due date)"),
			new NameValuePair("13", "Paid or closed account/zero balance"),
			new NameValuePair("61", "Account paid in full, was a voluntary surrender"),
			new NameValuePair("62", "Account paid in full, was a collection account"),
			new NameValuePair("63", "Account paid in full, was a repossession"),
			new NameValuePair("64", "Account paid in full, was a charge-off"),
			new NameValuePair("65", "Account paid in full. A foreclosure was started."),
			new NameValuePair("71", "Account 30-59 days past the due date"),
			new NameValuePair("78", "Account 60-89 days past the due date"),
			new NameValuePair("80", "Account 90-119 days past the due date"),
			new NameValuePair("82", "Account 120-149 days past the due date"),
			new NameValuePair("83", "Account 150-179 days past the due date"),
			new NameValuePair("84", "Account 180 days or more past the due date"),
			new NameValuePair("88", "Claim filed with government for insured portion of balance on a defaulted loan"),
			new NameValuePair("89", "Deed received in lieu of foreclosure on a defaulted mortgage; there may be a balance due"),
			new NameValuePair("93", "Account assigned to internal or external collections"),
			new NameValuePair("94", "Foreclosure completed; there may be a balance due"),
			new NameValuePair("95", "Voluntary surrender; there may be a balance due"),
			new NameValuePair("96", "Merchandise was repossessed; there may be a balance due"),
			new NameValuePair("97", "Unpaid balance reported as a loss (charge-off)"),
			new NameValuePair("DA", "Delete entire account (for reasons other than fraud)"),
			new NameValuePair("DF", "Delete entire account due to confirmed fraud (fraud investigation completed)"),
		};

		List<NameValuePair> _AccountStatusChoices = null;
		public List<NameValuePair> AccountStatusChoices
		{
			get { return _AccountStatusChoices; }
			set { SetProperty(() => AccountStatusChoices, ref _AccountStatusChoices, value); }
		}

		NameValuePair _AccountStatus = null;
		public NameValuePair AccountStatus
		{
			get { return _AccountStatus; }
			// Saved as its code through GetName, and only when it is not null and
			// ShowOngoingValues is true.
			set { SetProperty(() => AccountStatus, ref _AccountStatus, value); }
		}

		/// <summary>
		/// Called when PortfolioType is changed.
		/// </summary>
		void OnPortfolioTypeChanged()
		{
			// A null portfolio type gives an empty list, not null, so the later FirstOrDefault
			// lookup in LoadFromModel returns null instead of failing on a null list.
			if (PortfolioType == null)
			{
				AccountTypeChoices = new List<NameValuePair>();
				return;
			}
			// Only the first character counts, and a letter with no case leaves AccountTypeChoices
			// as it was. Each list is built in the order written here, not in master-table order.
			// Every code is looked up with First, which throws InvalidOperationException if the
			// code is missing from AccountTypeChoicesList.
			switch (PortfolioType[0])
			{
				// line of credit
				case 'C':
					// This loop produces the same kind of list as the Select form in the other
					// cases; here the first choice offered is "9B", Business Line Personally
					// Guaranteed.
					var toadd = new[] { "9B", "7A", "47", "43", "89", "15" };
					var accTypeChoices = new List<NameValuePair>();
					foreach (var i in toadd) accTypeChoices.Add(AccountTypeChoicesList.First(x => x.GetName() == i));
					AccountTypeChoices = accTypeChoices;
					break;
				// installment
				case 'I':
					// Codes that fit several portfolio types, such as "12" (Education) or "43"
					// (Debit Card), appear in more than one case. Each occurrence maps to the same
					// NameValuePair object from the master table.
					AccountTypeChoices = new List<NameValuePair>(new[] { "7B", "95", "00", "3A", "10", "6A", "0F", "91", "12", "05", "75", "73", "72", "71", "69", "74", "70", "68", "66", "67", "65", "6D", "04", "06", "13", "17", "90", "20", "03", "11", "29", "02", "9A", "0A", "01" }.Select(x => AccountTypeChoicesList.First(y => y.GetName() == x)));
					break;
				// mortgage
				case 'M':
					AccountTypeChoices = new List<NameValuePair>(new[] { "6B", "26", "19", "5A", "08", "5B", "2C", "25" }.Select(x => AccountTypeChoicesList.First(y => y.GetName() == x)));
					break;
				// open
				case 'O':
					AccountTypeChoices = new List<NameValuePair>(new[] { "8A", "93", "48", "37", "18", "43", "0C", "8B", "12", "50", "75", "73", "72", "71", "69", "74", "70", "68", "66", "67", "65", "90", "77", "2A", "4D", "92" }.Select(x => AccountTypeChoicesList.First(y => y.GetName() == x)));
					break;
				// revolving
				case 'R':
					AccountTypeChoices = new List<NameValuePair>(new[] { "8A", "07", "37", "18", "43", "0G", "2A" }.Select(x => AccountTypeChoicesList.First(y => y.GetName() == x)));
					break;
			}
		}

		/// <summary>
		/// Special comment code choices.
		/// </summary>
		List<NameValuePair> SpecialCommentCodeChoicesList = new List<NameValuePair>()
		{
			new NameValuePair("Blank - Removes previously reported Special Comment Code / no Special Comment applies.", ""),
			new NameValuePair("B - Account payments managed by financial counseling program.", "B"),
			new NameValuePair("C - Paid by Co - maker or Guarantor.", "C"),
			new NameValuePair("H - Loan assumed by another party.", "H"),
			new NameValuePair("I - Election of remedy.", "I"),
			new NameValuePair("M - Account closed at credit grantor's request.", "M"),
			new NameValuePair("O - Account transferred to another company / servicer.", "O"),
			new NameValuePair("S - Special handling.Contact credit grantor for additional information.", "S"),
			new NameValuePair("V - Adjustment pending.", "V"),
			new NameValuePair("AB - Debt being paid through insurance.", "AB"),
			new NameValuePair("AC - Paying under a partial payment agreement.", "AC"),
			new NameValuePair("AH - Purchased by another company.", "AH"),
			new NameValuePair("AI - Recalled to active military duty. (reservists only)", "AI"),
			new NameValuePair("AL - Student loan assigned to government.", "AL"),
			new NameValuePair("AM - Account payments assured by wage garnishment.", "AM"),
			new NameValuePair("AN - Account acquired by FDIC/NCUA.", "AN"),
			new NameValuePair("AO - Voluntarily surrendered - then redeemed or reinstated.", "AO"),
			new NameValuePair("AP - Credit Line suspended.", "AP"),
			new NameValuePair("AS - Account closed due to refinance.", "AS"),
			new NameValuePair("AT - Account closed due to transfer.", "AT"),
			new NameValuePair("AU - Account paid in full for less than the full balance.", "AU"),
			new NameValuePair("AV - First payment never received.", "AV"),
			new NameValuePair("AW - Affected by natural or declared disaster.", "AW"),
			new NameValuePair("AX - Account paid from collateral.", "AX"),
			new NameValuePair("AZ - Redeemed or reinstated repossession.", "AZ"),
			new NameValuePair("BA - Transferred to Recovery.", "BA"),
			new NameValuePair("BB - Full termination/status pending.", "BB"),
			new NameValuePair("BC - Full termination/obligation satisfied.", "BC"),
			new NameValuePair("BD - Full termination/balance owing.", "BD"),
			new NameValuePair("BE - Early termination/status pending.", "BE"),
			new NameValuePair("BF - Early termination/obligation satisfied.", "BF"),
			new NameValuePair("BG - Early termination/balance owing.", "BG"),
			new NameValuePair("BH - Early termination/insurance loss.", "BH"),
			new NameValuePair("BI - Involuntary repossession.", "BI"),
			new NameValuePair("BJ - Involuntary repossession/obligation satisfied.", "BJ"),
			new NameValuePair("BK - Involuntary repossession/balance owing.", "BK"),
			new NameValuePair("BL - Credit card lost or stolen.", "BL"),
			new NameValuePair("BN - Paid by company which originally sold the merchandise.", "BN"),
			new NameValuePair("BO - Foreclosure proceedings started.", "BO"),
			new NameValuePair("BP - Paid through insurance.", "BP"),
			new NameValuePair("BS - Prepaid lease.", "BS"),
			new NameValuePair("BT - Principal deferred/Interest payment only.", "BT"),
			new NameValuePair("CH - Guaranteed/Insured.", "CH"),
			new NameValuePair("CI - Account closed due to inactivity.", "CI"),
			new NameValuePair("CJ - Credit line no longer available – in repayment phase.", "CJ"),
			new NameValuePair("CK - Credit line reduced due to collateral depreciation.", "CK"),
			new NameValuePair("CL - Credit line suspended due to collateral depreciation.", "CL"),
			new NameValuePair("CM - Collateral released by creditor / Balance owing.", "CM"),
			new NameValuePair("CN - Loan modified under a federal government plan.", "CN"),
			new NameValuePair("CO - Loan modified.", "CO"),
			new NameValuePair("CP - Account in forbearance.", "CP"),
			new NameValuePair("CS - Used by Child Support Agencies only when reporting delinquent or collection accounts.", "CS"),
		};

		/// <summary>
		/// Rebuilds the special comment code choices for the current portfolio type.
		/// </summary>
		void GenerateSpecialCommentCodes()
		{
			// As with account types, a null portfolio type yields an empty list, so a
			// SpecialComment lookup in LoadFromModel returns null instead of failing.
			if (PortfolioType == null)
			{
				SpecialCommentCodes = new List<NameValuePair>();
				return;
			}
			// Uses the same first-letter switch as OnPortfolioTypeChanged, and a letter with no
			// case leaves SpecialCommentCodes as it was. Every list starts with "", the Blank
			// entry, so Blank is the first choice offered for each portfolio type.
			switch (PortfolioType[0])
			{
				// line of credit
				case 'C':
					SetSpecialCommentCodes("", "M", "AP", "AS", "AT", "CI", "CJ", "CL", "AM", "S", "V", "AV", "AW", "BO", "CH", "CK", "CM", "CN", "CO", "AS", "B", "C", "AB", "AC", "AI", "AU", "AX", "BP", "BT", "CP", "AT", "O", "AH", "AL", "AN", "BA");
					break;
				// installment
				case 'I':
					SetSpecialCommentCodes("", "I", "AS", "AT", "BB", "BC", "BD", "BE", "BF", "BG", "BH", "BI", "BJ", "BK", "BS", "AM", "S", "V", "AV", "AW", "AZ", "CH", "CM", "CN", "CO", "AS", "B", "C", "AB", "AC", "AI", "AO", "AU", "AX", "BN", "BP", "BT", "CP", "AT", "H", "O", "AH", "AL", "AN", "BA");
					break;
				// mortgage
				case 'M':
					SetSpecialCommentCodes("", "AS", "AT", "AM", "S", "V", "AV", "AW", "BO", "CH", "CM", "CN", "CO", "AS", "B", "C", "AB", "AC", "AI", "AU", "BP", "BT", "CP", "AT", "H", "O", "AH", "AN", "BA");
					break;
				// open
				case 'O':
					SetSpecialCommentCodes("", "M", "AP", "AT", "BL", "CI", "AM", "S", "V", "AV", "AW", "CH", "CN", "CO", "CS", "B", "C", "AB", "AC", "AI", "AU", "BP", "CP", "AT", "O", "AH", "AN", "BA");
					break;
				// revolving
				case 'R':
					SetSpecialCommentCodes("", "I", "M", "AP", "AT", "BL", "CI", "AM", "S", "V", "AV", "AW", "AZ", "CH", "CM", "CN", "CO", "B", "C", "AB", "AC", "AI", "AO", "AU", "AX", "BP", "BT", "CP", "AT", "O", "AH", "AN", "BA");
					break;
			}
		}

		/// <summary>
		/// Sets the special comment code choices to the given codes, in order.
		/// </summary>
		void SetSpecialCommentCodes(params string[] codes)
		{
			// The output keeps the order of the arguments. A code given twice adds the same entry
			// twice. A code missing from SpecialCommentCodeChoicesList makes First throw
			// InvalidOperationException.
			var choices = new List<NameValuePair>();
			// Unlike the account tables, the special comment table holds the description as the
			// name and the code as the value, so entries are matched with GetValue.
			foreach (var code in codes) choices.Add(SpecialCommentCodeChoicesList.First(x => (string)x.GetValue() == code));
			// The list is assigned as a whole, so the property setter runs once per rebuild rather
			// than once per added item.
			SpecialCommentCodes = choices;
		}

		/// <summary>
		/// Account special comment code choices.
		/// </summary>
		List<NameValuePair> _SpecialCommentCodeChoices = null;
		/// <summary>
		/// Holds the subset of special comment entries allowed for the current portfolio type.
		/// While only the rebuild methods assign it, it is a list after construction, and empty
		/// when no portfolio type is set.
		/// </summary>
		public List<NameValuePair> SpecialCommentCodes
		{
			get { return _SpecialCommentCodeChoices; }
			set { SetProperty(() => SpecialCommentCodes, ref _SpecialCommentCodeChoices, value); }
		}

		NameValuePair _SpecialComment = null;
		/// <summary>
		/// SyncToModel stores this entry's code, its value part, rather than its description.
		/// </summary>
		public NameValuePair SpecialComment
		{
			get { return _SpecialComment; }
			set { SetProperty(() => SpecialComment, ref _SpecialComment, value); }
		}

		/// <summary>
		/// Starts as "" while the other text fields start as null; LoadFromModel overwrites it with
		/// whatever the loan holds, including null.
		/// </summary>
		string _ComplianceCondition = "";
		public string ComplianceCondition
		{
			get { return _ComplianceCondition; }
			set { SetProperty(() => ComplianceCondition, ref _ComplianceCondition, value); }
		}
		string _OriginalCreditor = null;
		/// <summary>
		/// Copied to and from the loan's M2OriginalLender field.
		/// </summary>
		public string OriginalCreditor
		{
			get { return _OriginalCreditor; }
			set { SetProperty(() => OriginalCreditor, ref _OriginalCreditor, value); }
		}

		string _CreditorCode = null;
		/// <summary>
		/// Copied to and from M2OriginalLenderClassification.
		/// </summary>
		public string CreditorCode
		{
			get { return _CreditorCode; }
			set { SetProperty(() => CreditorCode, ref _CreditorCode, value); }
		}


		string _MortgageAgencyCode = null;
		/// <summary>
		/// Copied to and from M2SecondaryAgencyCode.
		/// </summary>
		public string MortgageAgencyCode
		{
			get { return _MortgageAgencyCode; }
			set { SetProperty(() => MortgageAgencyCode, ref _MortgageAgencyCode, value); }
		}
		string _MortgageNumber = null;
		/// <summary>
		/// Copied to and from M2MortgageID.
		/// </summary>
		public string MortgageNumber
		{
			get { return _MortgageNumber; }
			set { SetProperty(() => MortgageNumber, ref _MortgageNumber, value); }
		}
		string _MortgageAgencyID = null;
		/// <summary>
		/// Copied to and from M2SecondaryAgencyAccount.
		/// </summary>
		public string MortgageAgencyID
		{
			get { return _MortgageAgencyID; }
			set { SetProperty(() => MortgageAgencyID, ref _MortgageAgencyID, value); }
		}

		string _BoughtFrom = null;
		/// <summary>
		/// Saved to M2BoughtFrom. When SyncToModel finds a changed value, it resets
		/// M2BoughtFromReported.
		/// </summary>
		public string BoughtFrom
		{
			get { return _BoughtFrom; }
			set { SetProperty(() => BoughtFrom, ref _BoughtFrom, value); }
		}
		string _SoldTo = null;
		/// <summary>
		/// Saved to M2SoldTo. When SyncToModel finds a changed value, it resets M2SoldToReported.
		/// </summary>
		public string SoldTo
		{
			get { return _SoldTo; }
			set { SetProperty(() => SoldTo, ref _SoldTo, value); }
		}
	}
}
