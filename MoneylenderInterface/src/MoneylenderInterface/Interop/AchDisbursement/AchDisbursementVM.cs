/*
 * Runs a wizard that picks loan principal disbursements, takes the originating bank (ODFI) header
 * data and writes them out as a NACHA ACH file. The constructor loads the stored ODFI record,
 * refreshes the disbursement list and shows the selection step. Next and Back move between the
 * selection and header steps through GoToStep, which saves the ODFI data whenever the header step
 * is left. Finish saves the ODFI data again, asks for a file name, writes the file with
 * WriteAchFile and opens it. Each DisbursementItem wraps a loan bundle and its principal record,
 * works out the amount and decides whether it starts included.
 */
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Evlatia;
using FendaFen.NACHA;
using MineDex;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace MoneylenderInterface.Interop.AchDisbursement
{
	public partial class AchDisbursementVM : WizardApp
	{
		/// <summary>
		/// Store for ODFI data, lenders and principal records; the parameterless constructor leaves
		/// it null.
		/// </summary>
		private IPortfolioAccess data { get; set; }

		private enum AchWizardSteps
		{
			None,
			SelectDisbursements,
			HeaderData,
			SaveFile
		}

		private DateTime _rngStart = DateTime.Today;
		private DateTime _rngEnd = DateTime.Today;
		private DateTime _batchDate = DateTime.Today.AddDays(1);
		/// <summary>
		/// Starts as None; GoToStep reads the old value before replacing it, which is how it knows
		/// the header step is being left.
		/// </summary>
		private AchWizardSteps _step;
		private bool _subtractPoints = true;

		private List<DisbursementItem> _mstDisbursements;
		private AchOdfiInfo _odfi;

		public AchDisbursementVM() { }

		/// <summary>
		/// ODFI data is loaded before the first step is shown, so OdfiInfo is never null once this
		/// constructor has run.
		/// </summary>
		public AchDisbursementVM(IPortfolioAccess dbh)
		{
			data = dbh;
			RetrieveOdfiData();
			RefreshDisbursements();
			GoToStep(AchWizardSteps.SelectDisbursements);
		}

		/// <summary>
		/// The buttons are cleared first and each step turns on only its own, so None and SaveFile
		/// show no new content and leave every button off.
		/// </summary>
		private void GoToStep(AchWizardSteps step)
		{
			if (_step == AchWizardSteps.HeaderData)
				SaveOdfiData();
				
			CanBack = false;
			CanNext = false;
			CanFinish = false;
			switch (step)
			{
				case AchWizardSteps.SelectDisbursements:
					CurrentContent = new AchSelectDisbursements { DataContext = this };
					CanNext = true;
					break;
				case AchWizardSteps.HeaderData:
					AchOdfiProperties ch = new AchOdfiProperties { DataContext = this };
					CurrentContent = ch;
					CanBack = true;
					CanFinish = true;
					break;
				default:
					break;
			}
			_step = step;
		}

		/// <summary>
		/// Back does nothing outside the header step.
		/// </summary>
		public override void doBack()
		{
			if ( _step == AchWizardSteps.HeaderData )
				GoToStep(AchWizardSteps.SelectDisbursements);
		}

		public override void doFinish()
		{
			// Finish does not pass through GoToStep, so header edits would not be saved without
			// this call.
			SaveOdfiData();

			SaveFileDialog sfd = new SaveFileDialog {
				Title = "Save ACH File",
				Filter = "Text File (*.txt)|*.txt",
				FileName = "ach-disbursements " + DateTime.Today.ToString("yyyy-MM-dd") + ".txt"
			};
			// Cancelling writes nothing and leaves every principal record unchanged.
			if ( sfd.ShowDialog() == DialogResult.OK )
			{
				WriteAchFile(sfd.FileName);
				Process.Start(sfd.FileName);
			}
		}

		/// <summary>
		/// Writes the NACHA file of the included disbursements: a batch per lender, crediting the
		/// borrowers and debiting the lender; each principal record is marked disbursed.
		/// </summary>
		public void WriteAchFile(string fileName)
		{
			{
				var af = new AchFile {
					CompanyName = OdfiInfo.CompanyName,
					ReferenceCode = OdfiInfo.ReferenceCode,
					GenerationDate = DateTime.Now,
					OdfiName = OdfiInfo.OdfiName,
					OdfiRoutingNumber = OdfiInfo.OdfiRoutingNumber,
					BankIssuedOriginNumber = OdfiInfo.BankIssuedOriginNumber
				};
				// One batch per lender ID, made on that lender's first included item, so a
				// lender's items share a batch even when they are not next to each other in the
				// list.
				var dictStageBatch = new Dictionary<Guid, AchBatch>();
				foreach ( var process in DisbursementList.Where(x => x.Included) )
				{
					AchBatch current;
					if ( dictStageBatch.ContainsKey(process.Bundle.Lender.LenderID) )
						current = dictStageBatch[process.Bundle.Lender.LenderID];
					else
					{
						current = new AchBatch {
							BatchDescDate = BatchDate,
							CompanyName = process.Bundle.Lender.ToString(),
							BatchDirection = AchDirection.Debit,
							BatchDescription = TextFunctions.ToAchText(process.Bundle.Lender.AchBatchDescription),
							CompanyIdNumber = process.Bundle.Lender.TaxID,
							ODFINumber = OdfiInfo.OdfiRoutingNumber
						};
						dictStageBatch.Add(process.Bundle.Lender.LenderID, current);
					}

					var aot = new AchTransaction {
						AccountHolderName = process.Bundle.Borrower.AccountHolderName,
						AccountNumber = process.Bundle.Borrower.BankAccountNumber,
						AccountType = process.Bundle.Borrower.BankIsChecking ? AchAccountType.Checking : AchAccountType.Savings,
						Amount = (decimal)process.Amount,
						Direction = AchDirection.Credit,
						RoutingNumber = process.Bundle.Borrower.BankRoutingNumber,
						SponsorRecordID = process.Principal.LoanPrincipalID,
						SponsorRecordType = "Principal"
					};
					current.Transactions.Add(aot);
				}
				foreach ( var k in dictStageBatch.Keys )
				{
					// The lender is read again by ID to get the bank details for the balancing
					// debit.
					var L = data.Read<Lender>(k);
					// For example, borrower credits of 4874.50 and 1000.00 give a lender debit of
					// 5874.50, so each batch's debit equals the sum of its credits.
					decimal ach_total = dictStageBatch[k].Transactions.Sum(x => x.Amount);
					var temp = new AchTransaction {
						AccountHolderName = L.AccountHolderName,
						AccountNumber = L.BankAccountNumber,
						AccountType = L.BankIsChecking ? AchAccountType.Checking : AchAccountType.Savings,
						Amount = ach_total,
						Direction = AchDirection.Debit,
						RoutingNumber = L.BankRoutingNumber,
						SponsorRecordID = k,
						SponsorRecordType = "Lender"
					};
					dictStageBatch[k].Transactions.Add(temp);
					af.Batches.Add(dictStageBatch[k]);
				}
				// The file is written in one call; doFinish then opens it with the default program
				// for .txt files.
				File.WriteAllBytes(fileName, af.Render());
				// The principals are marked not pending and saved only once the file is written, so
				// a failed write leaves them to be offered again.
				foreach ( var process in DisbursementList.Where(x => x.Included) )
				{
					process.Principal.ShouldDisburse = false;
					process.Principal.Description += " ACH " + BatchDate.ToString("MM/dd");
					data.Write(process.Principal);
				}
			}
		}

		/// <summary>
		/// Next from the selection step goes to the header step; from any other step it returns to
		/// selection.
		/// </summary>
		public override void doNext()
		{
			switch ( _step )
			{
				case AchWizardSteps.SelectDisbursements:
					GoToStep(AchWizardSteps.HeaderData);
					break;
				default:
					GoToStep(AchWizardSteps.SelectDisbursements);
					break;
			}
		}

		/// <summary>
		/// The Included flags in this list decide both what WriteAchFile puts in the file and which
		/// principal records it then updates.
		/// </summary>
		public List<DisbursementItem> DisbursementList
		{
			get { return _mstDisbursements; }
			set { SetProperty(() => DisbursementList, ref _mstDisbursements, value); }
		}

		public DateTime RangeStart
		{
			get { return _rngStart; }
			set { SetProperty(() => RangeStart, ref _rngStart, value); RefreshDisbursements(); }
		}

		public DateTime RangeEnd
		{
			get { return _rngEnd; }
			set { SetProperty(() => RangeEnd, ref _rngEnd, value); RefreshDisbursements(); }
		}

		/// <summary>
		/// Defaults to tomorrow; it is used as each batch's description date and in the text added
		/// to each principal's description.
		/// </summary>
		public DateTime BatchDate
		{
			get { return _batchDate; }
			set { SetProperty(() => BatchDate, ref _batchDate, value); }
		}

		public bool SubtractPointsOnPrincipalDisbursements
		{
			get { return _subtractPoints; }
			// The list is rebuilt because the points are subtracted only when a DisbursementItem
			// is constructed.
			set { SetProperty(() => SubtractPointsOnPrincipalDisbursements, ref _subtractPoints, value); RefreshDisbursements(); }
		}

		public AchOdfiInfo OdfiInfo
		{
			get { return _odfi; }
			set { SetProperty(() => OdfiInfo, ref _odfi, value); }
		}

		/// <summary>
		/// Only the first stored record is kept and any others are deleted. When none is stored, a
		/// blank record is used, and it is written on the first save.
		/// </summary>
		private void RetrieveOdfiData()
		{
			var ODFI_list = data.Read<AchOdfiInfo>();
			if ( ODFI_list.Length > 0 )
			{
				for ( int ii = 1; ii < ODFI_list.Length; ii++ )
					data.Delete(ODFI_list[ii]);
				OdfiInfo = ODFI_list[0];
			}
			else
				OdfiInfo = new AchOdfiInfo();
		}

		private void SaveOdfiData()
		{
			if ( OdfiInfo != null )
				data.Write(OdfiInfo);
		}

		public class DisbursementItem : ModelBase
		{
			private bool _included;

			public DisbursementItem() { }
			/// <summary>
			/// Included starts from the principal's ShouldDisburse flag. It is then cleared if
			/// either the borrower's or the lender's bank details fail IsBankInfoValid.
			/// </summary>
			public DisbursementItem(LoanBundle bundle, LoanPrincipalSetting principal, bool subtractPoints)
			{
				Bundle = bundle;
				Principal = principal;
				Account = bundle.Loan.AccountNumber;
				Amount = principal.PrincipalAmount;
				// Trim removes the joining space when the first or last name is empty.
				Borrower = (bundle.Borrower.FirstName + " " + bundle.Borrower.LastName).Trim();
				Lender = bundle.Lender.ToString();
				Date = principal.DatePaid;
				Included =  Principal.ShouldDisburse;
				// Points paid are taken off. For example 5000.00 with 125.50 of points becomes
				// 4874.50.
				if ( subtractPoints )
					Amount = Common.RoundToCents(Amount - bundle.Loan.PointsPaid);
				BorrowerBankOK = IsBankInfoValid(Bundle.Borrower.BankRoutingNumber, Bundle.Borrower.BankAccountNumber, Bundle.Borrower.AccountHolderName);
				LenderBankOK = IsBankInfoValid(Bundle.Lender.BankRoutingNumber, Bundle.Lender.BankAccountNumber, Bundle.Lender.AccountHolderName);
				Included = Included && BorrowerBankOK && LenderBankOK;
			}

			public double Amount { get; set; }
			public DateTime Date { get; set; }
			public string Account { get; set; }
			public string Borrower { get; set; }
			public string Lender { get; set; }
			public bool BorrowerBankOK { get; set; }
			public bool LenderBankOK { get; set; }
			public LoanBundle Bundle { get; set; }
			public LoanPrincipalSetting Principal { get; set; }

			public bool Included
			{
				get { return _included; }
				set { SetProperty(() => Included, ref _included, value); }
			}

			/// <summary>
			/// ABA ACH Check Digit Verification Algorithm: 
			/// First digit =>3, Second => 7, Third => 1
			/// Sum of Digitx({3},{7},{1}) %10= 0
			/// </summary>
			/// <param name="routing"></param>
			/// <param name="account"></param>
			/// <param name="accountName"></param>
			/// <returns></returns>
			public bool IsBankInfoValid(string routing, string account, string accountName)
			{
				// A name, an account and a routing number must all be present. Every routing
				// character must be a digit, and the weights 3, 7, 1 repeat over all the digits;
				// for example "123" gives 3+14+3=20 and passes, while "124" gives 21 and fails.
				if (string.IsNullOrEmpty(accountName) )
					return false;
				if ( string.IsNullOrEmpty(account) )
					return false;
				if ( string.IsNullOrEmpty(routing) )
					return false;
				int sum = 0, j = 0;
				foreach ( var c in routing )
				{
					int number;
					if ( !int.TryParse(new string(c, 1), out number) )
						return false;
					switch ( j )
					{
						case 0:
							sum += 3 * number;
							break;
						case 1:
							sum += 7 * number;
							break;
						case 2:
							sum += number;
							break;
					}
					j += 1;
					// j cycles 0, 1, 2, so the fourth digit takes weight 3 again.
					if ( j == 3 ) j = 0;
				}
				if ( sum % 10 != 0 )
					return false;
				else
					return true;
			}
		}

		private static string[] ExcludedPrincipalDescriptions = new string[]
		{
			"down payment",
			"payoff refinanced loan"
		};

	}
}
