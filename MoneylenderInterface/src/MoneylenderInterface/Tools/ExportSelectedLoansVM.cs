/*
 * Backs the dialog that copies the loans selected in the parent window into another portfolio
 * file. The user picks the file through BrowseTarget, which sets TargetPortfolio.
 * CheckFieldsFilled reports whether a path was given. ExportLoans opens the file, copies each
 * selected loan with DataContext.copyLoan, closes the file and reports success. The parent's
 * selection feeds both the count label and the copy loop.
 */
using System.IO;
using System.Windows.Forms;

using MoneylenderEntities3;
using MineDex;
using MoneylenderInterface.Views.File;
using MoneylenderInterface.CustomDataTypes;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.Tools
{
	public class ExportSelectedLoansVM : NotifyingObject
	{
		readonly IPortfolioAccess DataContext;

		private string loanCount = "15 loans";
		public string LoanCount { get { return loanCount; } set { SetField(() => LoanCount, ref loanCount, value); } }
		private string targetPortfolio;
		public string TargetPortfolio { get { return targetPortfolio; } set { SetField(() => TargetPortfolio, ref targetPortfolio, value); } }
		private ExportSelectedLoans parent;
		private bool keepIDs;
		public bool KeepIDs { get { return keepIDs; } set { SetField(() => KeepIDs, ref keepIDs, value); } }


		public ExportSelectedLoansVM() : base()
		{
		}
		public ExportSelectedLoansVM(IPortfolioAccess dataContext, ExportSelectedLoans parent) : base()
		{
			this.DataContext = dataContext;
			this.parent = parent;
			// One loan gets the singular wording; any other count is shown as a number, e.g. 3
			// selected gives "3 loans".
			if (parent.SelectedLoans.Count == 1)
				LoanCount = "1 loan";
			else
				LoanCount = parent.SelectedLoans.Count.ToString() + " loans";
		}
		RelayCommand DoSomethingCommand;
		public RelayCommand DoSomething { get { return DoSomethingCommand ?? (DoSomethingCommand = new RelayCommand(CommandHandler)); } }
		private void CommandHandler(object parameter) 
		{
			switch((string)parameter) {
				case "browse": BrowseTarget(); break;
			}
		}

		/// <summary>
		/// Set the textbox for TargetPortfolio.
		/// </summary>
		private void BrowseTarget()
		{
			// Overwrite prompting is off because choosing an existing portfolio is expected:
			// ExportLoans opens such a file rather than replacing it.
			SaveFileDialog saveFileDialog1 = new SaveFileDialog()
			{
				Title = "Choose or create destination folder",
				OverwritePrompt = false,
				DefaultExt = "mlp3",
				Filter = "Moneylender 3 Portfolios (*.mlp3)|*.mlp3|All Files (*.*)|*.*",
				FilterIndex = 0,
				InitialDirectory = Common.Settings.DefaultFolder
			};
			if (saveFileDialog1.ShowDialog() == DialogResult.OK) {
				TargetPortfolio = saveFileDialog1.FileName;
			}
		}


		public bool ExportLoans()
		{
			// Open or create the requested file.
			VaultFile target_portfolio = new VaultFile();
			
			// A new file is tried only with the default password. An existing file gets the
			// default password first and the user is prompted after that.
			if (!System.IO.File.Exists(TargetPortfolio)) {
				if (!target_portfolio.Open(TargetPortfolio))
					return false;
				target_portfolio.OpenActualFileWithPassword(VaultFile.DefaultPassword);
			}
			else {
				target_portfolio.Open(TargetPortfolio);
				bool success = target_portfolio.OpenActualFileWithPassword(VaultFile.DefaultPassword);
				// Keeps asking until a password opens the file or the user leaves the dialog
				// without confirming; in that case ExportLoans returns false before copying
				// anything.
				while (!success) {
					var passwordVM = new PasswordDialogVM();
					var result = new PasswordDialog() { DataContext = passwordVM }.ShowDialog();
					if (result != true)
						break;
					success = target_portfolio.OpenActualFileWithPassword(passwordVM.Password);
				}
				if (!success)
					return false;
			}

			// Copy each of the loans to the target file.
			foreach(LoanComboItem item in parent.SelectedLoans){
				// When KeepIDs is false the copies get new IDs in the target.
				DataContext.copyLoan(item.LoanID, target_portfolio, KeepIDs);
			}

			// The target is closed only after every selected loan has been copied.
			target_portfolio.Close();
			Common.DisplayMessageBox("Export completed successfully.");
			return true;
		}

		/// <summary>
		/// The export needs the portfolio file to export to; without one the user is told so.
		/// </summary>
		public bool CheckFieldsFilled()
		{
			// Any non-blank path passes here; whether the file exists is handled later in
			// ExportLoans.
			if (!string.IsNullOrWhiteSpace(TargetPortfolio))
				return true;
			Common.ShowMessage("Choose the portfolio to export the loans to.");
			return false;
		}
	}
}
