/*
 * Manages a loan's attachments, its extension settings and the lists of loan settings that the
 * panel binds to. All records go through PortfolioAccess, which reads, writes and deletes them.
 * Attachment changes end with RefreshAttachmentsList(true), and extension changes and transaction
 * actions end with calculateLoan so the loan's figures are rebuilt. Attachments are stored as byte
 * arrays: importing reads the whole file, exporting calls RetrieveDataFrom before GetData and
 * writes the bytes back to disk. Opening an attachment exports it to a temporary folder first, and
 * only if its extension is not in DangerousExtensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.IO;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Evlatia.Scheduling;
using static Evlatia.Common;
using static MoneylenderInterface.Common;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Microsoft.Win32;
using MoneylenderInterface.LoanRecords;

namespace MoneylenderInterface.Controls
{
    public partial class LoanDetailsPanelVM : VMBase
    {
        #region Public Properties
        /// <summary>
        /// RecalcTransactions is called after every assignment, whether or not Set treats the value
        /// as a change.
        /// </summary>
        public AccountType          SelectedAccount                 			{ get => _SelectedAccount;              set { Set( () => SelectedAccount, ref _SelectedAccount, value ); RecalcTransactions(); } }
        public List<LoanTransaction>    Transactions                		{ get => _Transactions;				set => Set( () => Transactions, ref _Transactions, value ); }
        public LoanTransaction          SelectedTransaction             		{ get => _SelectedTransact;             set => Set( () => SelectedTransaction, ref _SelectedTransact, value ); }
        #endregion

        /// <summary>
        /// Deletes everything under the folder, depth first: each child folder (one whose
        /// destination is InFolderID) is emptied by the recursive call before its own record is
        /// deleted. Loose attachments in InFolderID go last. The folder InFolderID itself is not
        /// deleted here.
        /// </summary>
        private void DeleteAttachmentFolder( Guid	InFolderID )
        {
            foreach( AttachmentFolder B in PortfolioAccess.Matches<AttachmentFolder>( ff => ff.GetDestinationFolderID() == InFolderID ) )
            {
                DeleteAttachmentFolder( B.ID() );
                
                PortfolioAccess.Delete( B );
            }

            foreach( Attachment A in PortfolioAccess.Matches<Attachment>( aa => aa.GetFolderID() == InFolderID ) )
            {
                DeleteAttachment( A );
            }
        }
        
        private void DeleteAttachment( Attachment InAttachment )
        {
            // The data is cleared and the link set before Delete, in that order.
            InAttachment.SetData( null );
            InAttachment.SetLink( PortfolioAccess );
            
            PortfolioAccess.Delete( InAttachment );
        }
        
        private void ExportAttachment()
        {
            if( SelectedAttachment is null || SelectedAttachment.IsGroup || SelectedAttachment.Attachment is null) return;
            
            Attachment SelectedRecord = SelectedAttachment.Attachment;
            
            // For a name such as "report.pdf", Ext is ".pdf" and the filter becomes ".pdf file
            // (*.pdf)|*.pdf". A name with no extension gives an empty Ext and the filter " file
            // (*)|*".
            string Ext = Path.GetExtension( SelectedAttachment.Attachment.Name() );
            string ExtFilter = Ext + " file (*" + Ext + ")|*" + Ext;
            
            SaveFileDialog SFD = new SaveFileDialog
                                 {
                                     FileName         = Environment.GetFolderPath( Environment.SpecialFolder.Personal ) + @"\" + SelectedRecord.Name(),
                                     OverwritePrompt  = true,
                                     InitialDirectory = Environment.GetFolderPath( Environment.SpecialFolder.Personal ),
                                     Filter           = ExtFilter,
                                     AddExtension     = true
                                 };

            // ShowDialog returns bool?, so a closed or cancelled dialog (false or null) exports
            // nothing.
            if( SFD.ShowDialog() == true )
            {
                // The attachment's data is fetched only after the user has picked a target, so
                // cancelling costs no retrieval.
                SelectedRecord.RetrieveDataFrom(PortfolioAccess);

                try
                {
                    using (FileStream fs = File.Create( SFD.FileName ))
                    {
                        fs.Write(SelectedRecord.GetData(), 0, SelectedRecord.GetData().Length);
                    }

                    // MAKE SURE THAT THE DOWNLOADED ATTACHMENT HAS THE SAME CREATION DATE AS THE ORIGINAL FILE
                    FileInfo newFileInfo = new FileInfo(SFD.FileName);
                    // This runs after the using block has closed the stream. The stamp is the
                    // stored CreationDate, not the time of the export.
                    newFileInfo.CreationTime = SelectedRecord.CreationDate();
                }
                catch
                {
                    
                    // Every exception in the try lands here, including one from setting the
                    // creation time after the file was written.
                    ShowMessage("Unable to export.  Check that you are not trying to export to a file that already exists and is currently open.");
                }
            }
        }
        
        /// <summary>
        /// Writes straight to InBasePath\Name with no prompt; File.Create truncates any file
        /// already there. Exceptions are ignored, so the caller gets no signal whether the file was
        /// written.
        /// </summary>
        private void ExportAttachment( String InBasePath )
        {
            if( SelectedAttachment is null || SelectedAttachment.IsGroup || SelectedAttachment.Attachment is null) return;
            
            Attachment SelectedRecord = SelectedAttachment.Attachment;

            SelectedRecord.RetrieveDataFrom(PortfolioAccess);

            try
            {
                using (FileStream fs = File.Create( InBasePath + @"\" + SelectedRecord.Name() ))
                {
                    fs.Write(SelectedRecord.GetData(), 0, SelectedRecord.GetData().Length);
                }

                // MAKE SURE THAT THE DOWNLOADED ATTACHMENT HAS THE SAME CREATION DATE AS THE ORIGINAL FILE
                FileInfo newFileInfo = new FileInfo(InBasePath + @"\" + SelectedRecord.Name());
                newFileInfo.CreationTime = SelectedRecord.CreationDate();
            }
            catch
            {
            }
        }
        
        public void OpenSelectedAttachment()
        {

             if( SelectedAttachment is null || SelectedAttachment.IsGroup || SelectedAttachment.Attachment is null) return;
			
			Attachment					 SelectedRecord		= SelectedAttachment.Attachment;
			
			bool						 Safe				= true;
			// Lower-casing lets the lower-case entries in DangerousExtensions match any casing.
			// For example, "Setup.EXE" becomes "setup.exe", which ends with ".exe", so Safe is
			// false.
			String						 Filename			= SelectedRecord.Name().ToLower();
			foreach( String Danger in DangerousExtensions )
			{
				if( Filename.EndsWith( Danger ) )
				{
					Safe = false;
				}
			}

            if( Safe )
            {
                // The temporary copies go into a "temp_export" subfolder of the configured default
                // folder. The folder is created on first use.
                string SaveFolderPath = Settings.DefaultFolder + @"\temp_export";

                try { if (!Directory.Exists(SaveFolderPath)) Directory.CreateDirectory( SaveFolderPath ); }
                catch
                {
                    ShowMessage("Moneylender can't create a folder to temporarily export the attachment.  Make sure your Windows account has permission to create folders and files in the folder specified in File > Moneylender Settings > Default Portfolio Folder.");
                    return;
                }

                ExportAttachment( SaveFolderPath );

                // This rebuilds the same path that ExportAttachment(string) wrote to, so the shell
                // opens the exported copy. It is opened even if that export failed silently.
                SaveFolderPath = SaveFolderPath + @"\" + SelectedRecord.Name();
                ShellOpen( SaveFolderPath );
            }
            else
            {
                ShowMessage("This attachment has a potentially dangerous file type.  To use this attachment, export it and then access it from the file system.");
            }
            
        }
        
        public void AddAttachments( string[] FileNames )
        {
	        // Guid.Empty is passed as the destination folder when the caller gives none.
	        AddAttachments( FileNames, Guid.Empty );
        }
        
        /// <summary>
        /// Does nothing without a loan. Each file is read fully into memory and written as its own
        /// Attachment, so one bad file does not stop the rest. Failure messages are collected and
        /// shown once, after the list is refreshed. The list is refreshed even if every import
        /// failed.
        /// </summary>
        public void AddAttachments( string[] FileNames, Guid DestinationFolderID )
        {
			if( ! HasLoan )
			{
				return;
			}
			
			String Failures = "";
			
			foreach( String FileName in FileNames )
			{
				// The FileInfo is built outside the try, so an exception from this constructor
				// leaves the method, skipping the refresh and the message.
				FileInfo fi = new FileInfo( FileName );
				try
				{
					Attachment A = new Attachment();
					A.SetAttachmentDate(DateTime.Today);
					A.SetCreationDate(fi.CreationTime);
					A.SetName(fi.Name);
					A.SetData(File.ReadAllBytes( FileName ));
					A.SetTargetLoanID(Loan.ID());
					A.SetFolderID(DestinationFolderID);
					// Write comes before SetLink, matching the order used elsewhere for newly
					// created records.
					PortfolioAccess.Write(A);
					A.SetLink(PortfolioAccess);
				}
				catch ( Exception ex )
				{
					// Messages are appended with no separator between them.
					Failures += "Unable to import " + fi.Name + ": " + ex.Message;
				}
			}
			
			RefreshAttachmentsList( true );

			if( Failures.Length > 0 )
				ShowMessage( Failures );
        }

        public void SaveAttachment( Attachment A )
        {
	        PortfolioAccess.Write(A);
			RefreshAttachmentsList( true );
        }

        public void SaveAttachmentFolder( AttachmentFolder AF )
        {
	        PortfolioAccess.Write(AF);
			RefreshAttachmentsList( true );
        }

        public void EditFolderDestination( AttachmentFolder AF, Guid DestinationFolder )
        {
	        // Returns without writing when the folder already has this destination.
	        if( AF.GetDestinationFolderID() == DestinationFolder )
				return;

	        // Refuses to place a folder inside itself or inside one of its own descendants.
	        // Example: folder B sits inside A, and A is asked to move into B. The walk starts at
	        // B, finds that B's parent is A, returns true, and nothing is written.
	        if( IsAttachmentFolderAncestor( AF.ID(), DestinationFolder ) )
	        {
		        return;
	        }

	        AF.SetDestinationFolderID(DestinationFolder);
	        PortfolioAccess.Write(AF);
	        
	        RefreshAttachmentsList( true );
        }

        /// <summary>
        /// Walks up the attachment tree from the destination folder through its parents and returns
        /// true if the potential ancestor is met, i.e. the move would put a folder inside itself.
        /// </summary>
        private bool IsAttachmentFolderAncestor( Guid PotentialAncestorID, Guid DestinationFolderID )
        {
	        // Only folder nodes already loaded in Attachments are searched. A destination with no
	        // matching folder, such as Guid.Empty when no folder has that ID, ends the walk with
	        // false. Each step recurses to the matched folder's own destination, climbing one
	        // level at a time.
	        foreach (AttachmentTreeTest A in this.Attachments.Where(x => x.IsGroup && x.Folder.ID() == DestinationFolderID))
	        {
		        if( A.Folder.ID() == PotentialAncestorID )
		        {
			        return true;
		        }

		        if( IsAttachmentFolderAncestor(PotentialAncestorID, A.Folder.GetDestinationFolderID()) )
		        {
			        return true;
		        }
	        }
	        
	        return false;
        }

        #region Adjustment - Extensions
        
        public ObservableCollection<LoanExtensionAccountSetting>   ExtensionSettings						{ get; set; }
        /// <summary>
        /// HasExtension follows the selection, so it is false whenever nothing is selected.
        /// </summary>
        public  LoanExtensionAccountSetting							SelectedExtension						{ get => _SelectedExtension;						set { Set( () => SelectedExtension, ref _SelectedExtension, value ); HasExtension = (SelectedExtension is not null); } }
        
        public bool HasExtension { get => _HasExtension; set => Set( () => HasExtension, ref _HasExtension, value); }
        
        private void PopulateExtensions()
        {
	        // The list is cleared before refilling so reloading does not add duplicates. It needs
	        // _Loan to be set.
	        ExtensionSettings.Clear();
	        // Each extension gets its text label from AddExtensionSetting before it is added.
	        _Loan.GetExtensions().ToList().ForEach( AddExtensionSetting );
        }
		
        /// <summary>
        /// Returns True if User saved.
        /// </summary>
        public bool AddExtension( DateTime? LastDateToExtend = null )
        {
	        if( Loan is null )
	        {
		        return false;
	        }
	        
			var NewSetting = new LoanExtensionAccountSetting { LoanID = Loan.ID(), FirstInstance = DateTime.Today, ScheduleType = ScheduleTypes.Monthly, DayQuantity = 1 };
			
			bool? Saved = Common.ShowDialog( () => new ExtensionDialog(), NewSetting, CallingWindow );
			
			if( Saved == true )
			{
				PortfolioAccess.Write( NewSetting );
				
				// The recalculation starts at the earlier of the caller's date and the new
				// setting's FirstInstance. For example, if the caller passes a date before
				// FirstInstance, that earlier date is used.
				if( LastDateToExtend.HasValue)
					LastDateToExtend = Evlatia.Common.Min(LastDateToExtend.Value, NewSetting.FirstInstance);
				else
					LastDateToExtend = NewSetting.FirstInstance;
				
				PortfolioAccess.calculateLoan( Loan.ID(), LastDateToExtend.Value );
				return true;
			}
			
			return false;
        }
		
        private void EditSelectedExtension()
        {
	        if( SelectedExtension is null)
	        {
		        return;
	        }
	        
	        // The dialog edits this copy, not SelectedExtension. Cancelling leaves the selection
	        // untouched, and SelectedExtension still holds the old FirstInstance that the
	        // recalculation below needs.
	        var EditedSetting = new LoanExtensionAccountSetting();
			OverwriteObject( SelectedExtension, EditedSetting );

			bool? Saved = Common.ShowDialog( () => new ExtensionDialog(), EditedSetting, CallingWindow );
			
			if( Saved == true )
			{
				PortfolioAccess.Write( EditedSetting );
				
				// Recalculating from the earlier of the old and new first dates covers the
				// affected period whichever way the start date moved.
				PortfolioAccess.calculateLoan( Loan.ID(), Evlatia.Common.Min(SelectedExtension.FirstInstance, EditedSetting.FirstInstance) );
			}
        }
        
        private void DeleteSelectedExtension()
        {
	        if( SelectedExtension is null)
	        {
		        return;
	        }
	        
	        bool Confirmed = ConfirmPrompt("Are you sure you want to delete the extension setting " + SelectedExtension.TextLabel + "?", "Confirm Delete");

			if( Confirmed )
			{
				PortfolioAccess.Delete( SelectedExtension );
				// FirstInstance is read from the in-memory object after Delete, and the loan is
				// recalculated from that date.
				PortfolioAccess.calculateLoan( Loan.ID(), SelectedExtension.FirstInstance );
			}
        }
        #endregion

        #region Dangerous Files for Loan Attachments (not allowed to be directly opened with OpenSelectedAttachment())
        /// <summary>
        /// Entries are lower case and include the leading dot, because OpenSelectedAttachment
        /// compares them against a lower-cased file name with EndsWith. A new entry written any
        /// other way would never match.
        /// </summary>
        private static String[] DangerousExtensions =
										                new String[] {
											                             ".exe", ".msi", ".bat", ".vb", ".dll", ".tmp", ".py", ".vbs",
                                                                         ".vba", ".msp", ".cmd", ".vbe", ".js", ".jse",
                                                                         ".ps1", ".ps1xml", ".ps2", ".ps2xml", ".psc1", ".psc2", ".scf", ".inf",
                                                                         ".com", ".scr", ".pif", ".cpl", ".msc", ".jar", ".hta", ".wsf", ".wsh", ".wsc", ".ws",
                                                                         ".lnk", ".reg", ".psm1", ".psd1", ".sct", ".shs", ".shb", ".chm", ".application", ".appref-ms", ".gadget"
											                             };
		#endregion


        #region Vedit functions, etc
        
        ////BLOCK - COMMANDS (ESSENTIALLY)
        private void RefreshTransactions()
        {
			RefreshLoanTransactionsList();
        }

        private void AddBorrower( Borrower InBorrower )
        {
	        PortfolioAccess.Write( InBorrower );
        }
        
        private void AddLoanBorrowerSetting( LoanBorrowerSetting InLoanBorrowerSetting )
        {
        	// BorrowerSettingID comes from the setting's LoanBorrowerID. Borrower is left unset
        	// here.
        	BorrowerSettings.Add( new BorrowerItem { BorrowerSetting = InLoanBorrowerSetting, BorrowerID = InLoanBorrowerSetting.BorrowerID, BorrowerSettingID = InLoanBorrowerSetting.LoanBorrowerID, IsPrimary = InLoanBorrowerSetting.IsPrimary } );
        }
        
        private void AddPeriodPaymentSetting( LoanPaymentSetting InPaymentSetting )
        {
	        // Each AddPeriod… helper builds the record's text label from the portfolio settings
	        // before adding it, so bound lists show formatted text. Special settings and notes are
	        // added without a label step.
	        InPaymentSetting.CreateTextLabel( PortfolioAccess.PortfolioSettings );
        	RegularPaymentSettings.Add( InPaymentSetting );
        }
        
		private void AddPeriodPrincipalChangesSetting(LoanPrincipalSetting InPrincipalSetting)
		{
	        InPrincipalSetting.FormatTextLabel( PortfolioAccess.PortfolioSettings );
			PrincipalSettings.Add(InPrincipalSetting);
		}
		
        private void AddPeriodAdjustment( LoanAdjustment InAdjustment )
        {
	        InAdjustment.SetTextLabel( PortfolioAccess.PortfolioSettings );
        	Adjustments.Add( InAdjustment );
        }
        
		private void AddPeriodInterestChangesSetting(LoanInterestSetting InInterestSetting)
		{
	        InInterestSetting.InitTextLabel( PortfolioAccess.PortfolioSettings );
			InterestRateSettings.Add(InInterestSetting);
		}
		
		private void AddPeriodLateFeeChangesSetting(LoanLateFeeSetting InLateFeeSetting)
		{
	        InLateFeeSetting.CreateLateFeeTextLabel( PortfolioAccess.PortfolioSettings );
			LateFeeSettings.Add(InLateFeeSetting);
		}
		
		private void AddPeriodOtherFeeChangesSetting(LoanOtherFeeSettings InOtherFeeSettings)
		{
	        InOtherFeeSettings.CreateTextLabel( PortfolioAccess.PortfolioSettings );
			OtherFeeSettings.Add(InOtherFeeSettings);
		}
		
		private void AddSpecialSetting(LoanSpecialSetting InSpecialSetting)
		{
			SpecialSettings.Add(InSpecialSetting);
		}
		
		private void AddNote(QuickNote InStickyNote)
		{
			Notes.Add(InStickyNote);
		}
		
		private void AddExtensionSetting(LoanExtensionAccountSetting InExtensionSetting)
		{
	        InExtensionSetting.FormatTextLabel( PortfolioAccess.PortfolioSettings );
			ExtensionSettings.Add(InExtensionSetting);
		}
		
        private void ActOnSelectedTransaction()
        {
	        if( SelectedTransaction is null ) return;
	        
			// Only late-fee and payment transactions have an action; any other source type does
			// nothing. Declining a prompt leaves through break with nothing written.
			switch ( SelectedTransaction.SourceRecordType )
			{
              case RecordID.LoanLateFeeSetting : //Add Waive Late Fee Option
	                if( ! ConfirmPrompt("Waive the late fee on " + SelectedTransaction.Date.ToShortDateString() + "?", "Waive Fee") ) break;

	                // The waiver is a Fees adjustment of the negated amount on the same date. For
	                // example, a late fee of 25 produces an adjustment of -25 on Fees.
	                LoanAdjustment Waive = new LoanAdjustment { AdjustmentID = Guid.NewGuid(), LoanID = Loan.ID(), Account = AccountType.Fees, AdjustmentDate = SelectedTransaction.Date, Amount = -SelectedTransaction.Amount, Description = "Waived Late Fee", SpecialMarker = 0 };
	                PortfolioAccess.Write( Waive );
						
					PortfolioAccess.calculateLoan( Loan.ID() );
                    break;
              case RecordID.LoanPaymentSetting : //Skip Payment
	                if( ! ConfirmPrompt("Defer the " + ToAmountString(SelectedTransaction.Amount) + " payment due on " + SelectedTransaction.Date.ToShortDateString() + "?", "Confirm Delete") ) break;
	                // A deferral offsets the amount due on that date with a negative AmountDue
	                // adjustment and is tagged with the Deferral marker.
	                LoanAdjustment Delayed = new LoanAdjustment { AdjustmentID = Guid.NewGuid(), LoanID = Loan.ID(), Account = AccountType.AmountDue, AdjustmentDate = SelectedTransaction.Date, Amount = -SelectedTransaction.Amount, Description = "Payment Deferred", SpecialMarker = AdjustmentSpecialMarkers.Deferral };
	                PortfolioAccess.Write( Delayed );
					
					// Both actions recalculate the loan by ID alone, with no start date.
					PortfolioAccess.calculateLoan( Loan.ID() );
                    break;
			}
        }
        #endregion
        


		#region BLOCK - Borrower
		
        public partial class BorrowerItem : VMBase
        {
	        public Guid                 BorrowerID              { get; set; }
	        public Guid                 BorrowerSettingID       { get; set; }
	        public LoanBorrowerSetting  BorrowerSetting         { get; set; }
	        public Borrower             Borrower                { get; set; }
	        
	        /// <summary>
	        /// Only IsPrimary goes through Set; the other properties are plain auto-properties.
	        /// </summary>
	        public bool                 IsPrimary               { get => _IsPrimary;        set => Set(() => IsPrimary, ref _IsPrimary, value); }
	        private bool                _IsPrimary;
        }
		#endregion

	}
}
