/*
 * View model for the main window: the constructor prepares settings and commands, checks the
 * license and any update, then starts the backup timer. It also opens a demo portfolio when no
 * license is found. The license result is copied into both the interface's Common and the entity
 * library's demo mode, so the check must finish before InitializeMoneylenderData runs. Startup
 * later reopens the last portfolio, either from a file or from a "#net#host:port" entry. The open
 * portfolio is held in data, whose setter closes whatever it replaces. The timer's backup handler
 * copies that portfolio to a timestamped file and prunes old copies. SetControls turns the user's
 * permission flags into the bindable Allow properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows;
namespace MoneylenderInterface
{
	public partial class MainVM   : MVVMViewModel
	{
		public const string Program = "Moneylender 3 Professional" ;

		private const string UpdateDownloadURL = "http://downloads.example/release/Moneylender3Setup.exe" ;
		private const string AlternateUpdateDownloadURL = "http://downloads.example/download-loan-servicing-software.aspx" ;

		private MainWindow
			_mainView ;

		/// <summary>
		/// Nullable so that a missing answer stays distinct from a definite "no newer version"; the
		/// setter of IsNewerVersionAvailable turns this into IsCurrentVersion.
		/// </summary>
		private bool?
			_isNewerVersionAvailable ;

		private bool
			_isCurrentVersion ;

		private bool
			_isLicensed ;

		private MoneylenderEntities3 . UserPermissions
			_currentPermission ;

		private bool
			_allowImport ,
			_allowViewLoans ,
			_allowBulk ;

		private TimerNotifier
			_backupNotifier ;

		private LikeMVVM
			_fileMenuChoice ;

		private MoneylenderEntities3 . IPortfolioAccess
			_data ;

		private string
			_portfolioName ;

		private bool
			_isPortfolioConnected ,
			_isFilePortfolioConnected ;

		private Thread
			_openThread ,
			_saveThread ;

		private string
			_statusMessage ;

		private long
			_progressValue ;

		private bool
			_isBusy ;

		private Views . File . ReindexProgressDialog
			_reindexProgressDialog ;

		private bool
			_isReindexing ,
			_isClosing ;

		public event EventHandler ExitApp ;

		private NetworkListener
			_networkListener ;

		private double
			_progressPercent ;

		private Thread
			_importThread ;

		private List<FrameworkElement>
			_borrowerElements ;

		private LikeMVVM
			_editMenuChoice ,
			_viewMenuChoice ;

		private bool
			_isLoading ,
			_isSaving ;

		private ImportState
			_importState ;

		private LikeMVVM
			_loanMenuChoice ,
			_borrowerMenuChoice ;

		private List<FrameworkElement>
			_lenderElements ;

		private bool
			_isImporting ,
			_isExporting ,
			_isRefreshing ,
			_isReporting ;

		private MoneylenderEntities3 . Records . Loan
			_selectedLoan ;

		private bool
			_isSearching ,
			_isFiltering ;

		private long
			_lastUpdateTicks ;

		private LikeMVVM
			_lenderMenuChoice ,
			_reportMenuChoice ;

		private static MoneylenderEntities3 . ReportTemplateTypes [ ]
			_reportTemplateTypes = { MoneylenderEntities3 . ReportTemplateTypes . Transaction , MoneylenderEntities3 . ReportTemplateTypes . Payment , MoneylenderEntities3 . ReportTemplateTypes . Amortization , MoneylenderEntities3 . ReportTemplateTypes . LoanExpenses } ;

		private LikeMVVM
			_toolsMenuChoice ;

		private bool
			_isGeneratingReport ;

		private LikeMVVM
			_helpMenuChoice ;

		private Views . Tools . ProgressWindow
			_progressWindow ;

		private long
			_progressMaximum ,
			_progressMinimum ;

		private List<string>
			_importMessages ,
			_importErrors ;

		private LikeMVVM
			_settingsCommand ,
			_searchCommand ;

		private bool
			_isNetworkBusy ,
			_isNetworkConnected ;

		private string
			_networkHost ;

		private string [ ]
			_commandLineArguments ;

		private string
			_searchText ;

		private bool
			_isSearchActive ;

		private int
			_networkPort ;

		private LikeMVVM
			_refreshCommand ;

		private MoneylenderEntities3 . Records . QuickNote
			_currentQuickNote ;

		private bool
			_isQuickNoteEditing ;

		private Thread
			_networkThread ;

		/// <summary>
		/// Each assignment adds another Visible handler to the new window. If a portfolio is
		/// already open in data, the drawing area's theme is refreshed straight away.
		/// </summary>
		public MainWindow mainView
		{
			get => _mainView ;
			set
				{
					_mainView = value ;
					_mainView . IsVisibleChanged += Visible ;

					if ( this . data != null )
					{
						_mainView . NyxDrawingArea . RefreshTheme ( ) ;
					}
				}
		}

		/// <summary>
		/// The dialog is built here rather than in the mainView setter, because WPF will not accept
		/// as Owner a window that has never been shown. This runs on every visibility change, so
		/// each show or hide replaces the dialog with a fresh one.
		/// </summary>
		private void Visible ( object
			sender , DependencyPropertyChangedEventArgs
			e )
		{
			_reindexProgressDialog = new Views . File . ReindexProgressDialog ( ) { Owner = mainView } ;
		}

		public bool?
			IsNewerVersionAvailable
		{
			get => _isNewerVersionAvailable ;
			set
			{
				Set ( ( ) => IsNewerVersionAvailable , ref _isNewerVersionAvailable , value ) ;
				bool? newIsCurrent = IsNewerVersionAvailable ;
				// True only for a definite false: null gives false, true gives false, and false
				// gives true. An unknown update state therefore never shows the version as
				// current.
				var x =newIsCurrent . GetValueOrDefault( ) == false && newIsCurrent . HasValue ;
				IsCurrentVersion = x ;
			}
		}

		public bool IsCurrentVersion
		{
			get => _isCurrentVersion ;
			set
				{
				Set ( ( ) => IsCurrentVersion , ref _isCurrentVersion , value ) ;

				}

		}

		#region Properties

		/// <summary>
		/// All start as true and keep that value until SetControls applies a permission set.
		/// </summary>
		private bool
		_allowBorrowers = true,
		_allowLenders = true,
		_allowBorrowersOrLenders = true,
		_allowLoanSettings = true,
		_allowLoans = true,
		_allowCloseLoans = true,
		_canOpenPortfolio = true;
		/// <summary>
		/// Placeholder size; the constructor replaces it with the saved ListOfLoansFontSize
		/// setting.
		/// </summary>
		private long
			_listFontSize = 100 ;

		private Controls.LoanDetailsPanelVM _loanDetailsPanel = new Controls.LoanDetailsPanelVM ( ) ;

		private List<FrameworkElement>
			cpaList = new List<FrameworkElement> ( ) ;
		private List<FrameworkElement>
			ssList = new List<FrameworkElement> ( ) ;

		private bool
			_listOfBorrowersFilterIsVisible = true ,
			_listOfLendersFilterIsVisible = true ;

		private ObservableCollection
			< MoneylenderEntities3 . Records . QuickNote>
			_quickNotes = new ObservableCollection
			<MoneylenderEntities3 . Records . QuickNote> ( ) ;

		/// <summary>
		/// InitializeSettings runs first so that DefaultFolder is valid before anything opens a
		/// dialog. Any exception from CheckLicense is caught and leaves the program in demo mode
		/// with an explanation. The backup timer gets its settings-changed handler registered, so
		/// later settings edits reach it. The demo portfolio is opened last, after demo mode has
		/// been set on the entity library.
		/// </summary>
		public MainVM ( )
		{
			InitializeSettings ( ) ;
			InitializeCommands ( ) ;
			ListFontSize = Common . Settings . ListOfLoansFontSize ;

			Evlatia . LicenseManager
				licenseManager = new Evlatia . LicenseManager ( "Moneylender Professional\\config300.dat" , Common . ProductCode , true ) ;

			// Starts as false so that every path except a successful CheckLicense ends in demo
			// mode.
			_isLicensed = false ;

			try
			{
				_isLicensed = licenseManager . CheckLicense ( ) ;

				if ( ! _isLicensed )
				{
					Common . ShowMessage ( "When running as a demo, you are limited to three payments on any loan, and the text on some records will be shortened.  Activate a license on this computer to immediately remove these limitations." ) ;
				}
			}
			catch ( Exception ex )
			{
				_isLicensed = false ;
				Common . ShowMessage ( "Moneylender was unable to create a serial number for your computer.\r\n\r\nSometimes this happens if an anti-virus program is scanning Moneylender while it's trying to get the hardware serial numbers for your CPU and disk drives.\r\n\r\nSometimes it's because the Windows account you're using to run Moneylender doesn't have the privileges to access the computer's hardware configuration.\r\n\r\nIf the problem continues, try adding Moneylender to your anti-virus's whitelist and/or running Moneylender as Administrator.  Moneylender will start in Demo mode.\r\n\r\nError message: " + ex . Message ) ;
			}

			// Runs whether or not the license check succeeded; the setter also updates
			// IsCurrentVersion.
			IsNewerVersionAvailable = licenseManager . CheckForUpdate ( Common . ProgramVersion ) ;

			BackupNotifier = new TimerNotifier ( ) ;
			BackupNotifier . OnShowSettings += BackupNotifier_RequestBackup ;
			BackupNotifier . OnBackupRequested += BackupPortfolio ;
			Common . Settings . AddSettingsChangedHandler ( BackupNotifier . SettingsChanged ) ;

			InitializeMoneylenderData ( ) ;

			if ( ! _isLicensed )
			{
				OpenNewDemoPortfolio ( ) ;
			}
		}

		/// <summary>
		/// Replaces a null or empty default folder, or one with no backslash, with a folder under
		/// the user's Documents. Settings are saved on every start, even when nothing changed.
		/// </summary>
		private void InitializeSettings ( )
		{
			string
				defaultFolder = Common . Settings . DefaultFolder ;

			// For example, "Portfolios" has no backslash and is replaced, while "D:\Loans" is kept
			// as it is.
			if ( defaultFolder == null || defaultFolder . Length < 1 || ! defaultFolder . Contains ( "\\" ) )
			{
				Common . Settings . DefaultFolder =
					Environment . GetFolderPath ( Environment . SpecialFolder . Personal ) + "\\Moneylender Portfolios" ;
			}

			if ( Common . Settings . NetworkDebugLogging )
			{
				Evlatia . DebugLogging . Log ( "Moneylender Started" ) ;
			}

			Common . Settings . Save ( ) ;
		}

		public MoneylenderEntities3 . UserPermissions
			CurrentPermission
		{
			get => _currentPermission ;
			set
				{
					Set ( ( ) => CurrentPermission , ref _currentPermission , value ) ;
				}
		}

		public bool
			AllowBorrowers
		{
			get => _allowBorrowers ;
			set
			{
				Set ( ( ) => AllowBorrowers , ref _allowBorrowers , value ) ;
				// AllowBorrowersOrLenders is recomputed whenever either flag changes, so any value
				// written to it directly lasts only until the next change to either flag.
				AllowBorrowersOrLenders = _allowBorrowers || AllowLenders ;
			}
		}

		public bool
			AllowLenders
		{
			get => _allowLenders ;
			set
			{
				Set ( ( ) => AllowLenders , ref _allowLenders , value ) ;
				AllowBorrowersOrLenders = _allowBorrowers || AllowLenders ;
			}
		}

		public bool
			AllowBorrowersOrLenders
		{
			get => _allowBorrowersOrLenders ;
			set
				{
					Set ( ( ) => AllowBorrowersOrLenders , ref _allowBorrowersOrLenders , value ) ;
				}
		}




		public bool AllowLoanSettings
		{
			get => _allowLoanSettings ;
			set
			{
				Set ( ( ) => AllowLoanSettings , ref _allowLoanSettings , value ) ;
			}
		}



		public bool AllowLoans
		{
			get => _allowLoans ;
			set
			{
				Set ( ( ) => AllowLoans , ref _allowLoans , value ) ;
			}
		}



		public bool AllowCloseLoans
		{
			get => _allowCloseLoans ;
			set
			{
				Set ( ( ) => AllowCloseLoans , ref _allowCloseLoans , value ) ;
			}
		}

		public bool AllowImport
		{
			get => _allowImport ;
			set
				{
					Set ( ( ) => AllowImport , ref _allowImport , value ) ;
				}
		}


		public bool AllowViewLoans
		{
			get => _allowViewLoans ;
			set
				{
					Set ( ( ) => AllowViewLoans , ref _allowViewLoans , value ) ;
				}
		}

		public bool AllowBulk
		{
			get => _allowBulk ;
			set
			{
				Set ( ( ) => AllowBulk , ref _allowBulk , value ) ;
			}
		}

		#endregion Properties

		internal
			TimerNotifier
			BackupNotifier { get => _backupNotifier ; set { Set ( ( ) => BackupNotifier , ref _backupNotifier , value ) ; } }

		/// <summary>
		/// The timer asks for its settings through ChangeServerSettings with true, whereas the
		/// settings menu item passes false.
		/// </summary>
		private void BackupNotifier_RequestBackup (
			object sender , EventArgs e )
		{
			ChangeServerSettings ( true ) ;
		}

		/// <summary>
		/// Reports one of four outcomes through TOA. With no file portfolio open, it reports
		/// success without marking the portfolio inactive. An unmodified portfolio is reported as
		/// success and marked inactive. A missing or unset backup folder is reported as failure.
		/// Otherwise a copy is made and old copies are pruned. The cast assumes that
		/// IsFilePortfolioConnected being true means data is a FilePortfolio.
		/// </summary>
		void BackupPortfolio ( object Sender , TimerNotifier . BackupRequestedEventArgs TOA )
		{
			if ( ! IsFilePortfolioConnected )
			{
				TOA . BackupMessage = "No portfolio open." ;
				TOA . BackupSuccessful = true ;
				TOA . PortfolioInactive = false ;
				return ;
			}

			var
				d = this . data as MoneylenderEntities3 . FilePortfolio ;

			if ( ! d . IsModified ( ) )
			{
				TOA . PortfolioInactive = true ;
				TOA . BackupSuccessful = true ;
				TOA . BackupMessage = "Backup skipped because portfolio was unmodified." ;
				return ;
			}

			if ( string . IsNullOrEmpty ( Common . Settings . BackupFolder ) ||
				! Directory . Exists ( Common . Settings . BackupFolder ) )
			{
				TOA . BackupSuccessful = false ;
				TOA . PortfolioInactive = false ;
				TOA . BackupMessage = "Backup folder inaccessible." ;
				return ;
			}


			// The backup folder's trailing backslashes are trimmed before a single one is added.
			// In the file name, ".mlp3" becomes "-" plus a 14-digit yyyyMMddHHmmss stamp plus
			// ".mlp3", so "loans.mlp3" becomes "loans-<stamp>.mlp3". If the name has no ".mlp3",
			// no stamp is added.
			string
				tmpFileName = Common . Settings . BackupFolder . TrimEnd ( '\\' ) + @"\" +
				Path . GetFileName ( d . GetFileName ( ) ) . Replace ( ".mlp3" ,
					@"-" + DateTime . Now . ToString ( "yyyyMMddHHmmss" ) + ".mlp3" ) ;

			// Pruning below runs whatever this returns; BackupSuccessful alone records the outcome
			// of the copy.
			TOA . BackupSuccessful = d . BackupTo ( tmpFileName ) ;
			// The flag is cleared only after a successful copy, so the next timer tick skips
			// the backup unless the portfolio changes again.
			if ( TOA . BackupSuccessful ) d . SetModified ( false ) ;

			// Clean up older backups so we don't fill the user's disk drive!

			var
				BackupFiles = Directory . GetFiles ( Common . Settings . BackupFolder ,
				Path . GetFileName ( d . GetFileName ( ) ) . Replace ( ".mlp3" , @"-??????????????.mlp3" ) ) ;
			// The search pattern puts 14 "?" characters where the stamp goes, the same length as
			// yyyyMMddHHmmss. The listing therefore picks up this portfolio's stamped copies and
			// leaves other portfolios' backups alone.
			Array . Sort ( BackupFiles , StringComparer . OrdinalIgnoreCase ) ;

			// BackupCount is the number of backups kept. This loop deletes the entries at indices
			// Length-BackupCount-1 down to 0. For example, with 7 matches and BackupCount 5 it
			// deletes indices 1 and 0. The timestamp suffix makes name order match age order, so
			// with the listing sorted by name above, these are the oldest backups.
			if ( BackupFiles . Length > Common . Settings . BackupCount )
			{
				for ( int i = Common . Settings . BackupCount ; i < BackupFiles . Length ; i ++ )
				{
					try
					{
						File . Delete ( BackupFiles [ BackupFiles . Length - i - 1 ] ) ;
					}
					catch { } // do nothing -- the file wasn't deleted; oh well
				}
			}

			// This message is set on both branches of the copy; callers must read BackupSuccessful
			// to learn whether the copy worked.
			TOA . BackupMessage = "Backup completed." ;
		}

		/// <summary>
		/// Must run after the license check, because it copies _isLicensed into both the interface
		/// settings and the entity library.
		/// </summary>
		private void InitializeMoneylenderData ( )
		{
			Common . IsLicensed = _isLicensed ;
			MoneylenderEntities3 . Common . Instance . SetDemoMode ( ! _isLicensed ) ;
		}

		/// <summary>
		/// Does nothing unless AutoOpenLastFile is on and LastPortfolio is non-empty.
		/// "#net#srv:5000" has its five-character prefix removed, then "srv:5000" splits into host
		/// "srv" and port 5000. A value with any number of colons other than one, or a non-numeric
		/// port, is silently ignored. A file that no longer exists is skipped.
		/// </summary>
		public void Startup ( )
		{
			if ( Common . Settings . AutoOpenLastFile )
			{
				string
					fileName = Common . Settings . LastPortfolio ;

				if ( string . IsNullOrEmpty ( fileName ) ) return ;

				if ( fileName . StartsWith ( "#net#" ) )
				{
					fileName = fileName . Substring ( 5 ) ;

					string [ ]
						bits = fileName . Split ( new char [ ] { ':' } ) ;

					if ( bits . Length != 2 ) return ;

					int
						port ;

					if ( ! int . TryParse ( bits [ 1 ] , out port ) ) return ;

					BeginConnectToNetwork ( bits [ 0 ] , port ) ;

					return ;
				}

				if ( ! File . Exists ( fileName ) ) return ;

				// Clearing and saving the setting before opening means a file that crashes the
				// program on open is not reopened automatically at the next start.
				Common . Settings . LastPortfolio = "" ;            // To prevent crash-that-wouldn't-go-away
				Common . Settings . Save ( ) ;
				OpenFilePortfolio ( fileName ) ;
			}
		}

		/// <summary>
		/// The dialog starts in DefaultFolder, creating it if needed; if creating it throws,
		/// Documents is used instead. GetFullPath then turns the folder into an absolute path
		/// before it becomes InitialDirectory.
		/// </summary>
		public System . Windows . Forms . OpenFileDialog GetOpenFileDialog ( string Title = "Open Portfolio" )
		{
			string
				dfPath = Common . Settings . DefaultFolder ;

			try
			{
				if ( ! Directory . Exists ( dfPath ) )
					Directory . CreateDirectory ( dfPath ) ;
			}
			catch
			{
				dfPath = Environment . GetFolderPath ( Environment . SpecialFolder . Personal ) ;
			}

			dfPath = Path . GetFullPath ( dfPath ) ;

			return new System . Windows . Forms . OpenFileDialog
			{
				Filter = "Moneylender3 Portfolios (*.mlp3)|*.mlp3|All Files (*.*)|*.*" ,
				DefaultExt = "mlp3" ,
				InitialDirectory = dfPath ,
				Title = Title
			} ;
		}

		/// <summary>
		/// Uses the same folder fallback as GetOpenFileDialog, but passes the folder on without
		/// calling GetFullPath.
		/// </summary>
		public System . Windows . Forms . SaveFileDialog GetSaveFileDialog ( string Title = "New Portfolio" )
		{
			string
				dfPath = Common . Settings . DefaultFolder ;

			try
			{
				if ( ! Directory . Exists ( dfPath ) )
					Directory . CreateDirectory ( dfPath ) ;
			}
			catch
			{
				dfPath = Environment . GetFolderPath ( Environment . SpecialFolder . Personal ) ;
			}

			return new System . Windows . Forms . SaveFileDialog
			{
				Filter = "Moneylender3 Portfolios (*.mlp3)|*.mlp3|All Files (*.*)|*.*" ,
				DefaultExt = "mlp3" ,
				InitialDirectory = dfPath ,
				Title = Title
			} ;
		}

		/// <summary>
		/// Several properties share one flag. ViewLoans sets both AllowLoans and AllowViewLoans,
		/// and EditLoans sets both AllowLoanSettings and AllowBulk. AllowBorrowersOrLenders follows
		/// through the setters of AllowBorrowers and AllowLenders.
		/// </summary>
		private void SetControls ( MoneylenderEntities3 . UserPermissions permissions )
		{
			CurrentPermission = permissions ;
			AllowBorrowers = permissions . HasFlag ( MoneylenderEntities3 . UserPermissions . EditBorrowers ) ;
			AllowLenders = permissions . HasFlag ( MoneylenderEntities3 . UserPermissions . EditLenders ) ;
			AllowLoanSettings = permissions . HasFlag ( MoneylenderEntities3 . UserPermissions . EditLoans ) ;
			AllowLoans = permissions . HasFlag ( MoneylenderEntities3 . UserPermissions . ViewLoans ) ;
			AllowCloseLoans = permissions . HasFlag ( MoneylenderEntities3 . UserPermissions . CloseLoans ) ;
			AllowImport = permissions . HasFlag ( MoneylenderEntities3 . UserPermissions . ImportData ) ;

			AllowViewLoans = permissions . HasFlag ( MoneylenderEntities3 . UserPermissions . ViewLoans ) ;
			AllowBulk = permissions . HasFlag ( MoneylenderEntities3 . UserPermissions . EditLoans ) ;
		}

		/// <summary>
		/// The command is created on first access and then reused. Its parameter must be a string
		/// or the cast throws; a string matching no case does nothing.
		/// </summary>
		public LikeMVVM FileMenuChoice => _fileMenuChoice ?? ( _fileMenuChoice = new LikeMVVM ( item =>
		{
			switch ( ( string ) item )
			{
				case "FileNewPortfolio" :
					NewPortfolio ( ) ;

					break ;

				case "FileOpenPortfolio" :
					OpenPortfolio ( ) ;

					break ;

				case "FileOpenNetworkPortfolio" :
					ConnectToNetwork ( null , -1 ) ;

					break ;

				case "FileBackupPortfolio" :
					BackupData ( ) ;

					break ;

				case "FileClosePortfolio" :
					ClosePortfolio ( ) ;

					break ;

				case "FileImportMLP2" :
					ImportFromMLP2Wizard ( null ) ;

					break ;

				case "FileImportPayments" :
					ImportPaymentsFromExcel ( ) ;

					break ;

				case "FileImportBorrowers" :
					ImportBorrowersFromExcel ( ) ;

					break ;

				case "FileImportLoans" :
					ImportLoansFromExcel ( ) ;

					break ;

				case "FileMoneylenderSettings" :
					ChangeServerSettings ( false ) ;

					break ;

				case "FileExit" :
					// Raised only if something has subscribed; this view model does not close
					// anything itself.
					ExitApp
					?.Invoke ( this , EventArgs . Empty ) ;

					break ;

				case "FileUpdateMoneylender" :
					UpgradeSoftware ( ) ;

					break ;

				case "FilePurchaseActivate" :
					PurchaseActivate ( ) ;
					break ;

				case "FileExportDatabase" :
					ExportData ( ) ;

					break ;
			}
		} ) ) ;

		#region Portfolio manipulation

		/// <summary>
		/// Assigning the same instance does nothing. Any other assignment, including null, first
		/// closes the current portfolio and then stores the new one. The connection flags below are
		/// not changed here.
		/// </summary>
		public MoneylenderEntities3 . IPortfolioAccess data
		{
			get => _data ;
			set
			{
				if ( _data == value ) return ;

				if ( _data != null )
				{
					_data . Close ( ) ;
					_data = null ;
				}

				_data = value ;
			}
		}

		// -------------------------- Monitor portfolio access --------------------------
		// Which type of portfolio is connected?

		public bool
			IsPortfolioConnected
		{
			get => _isPortfolioConnected ;
			set
				{
					Set ( ( ) => IsPortfolioConnected , ref _isPortfolioConnected , value ) ;
				}
		}

		public bool
			IsFilePortfolioConnected
		{
			get => _isFilePortfolioConnected ;
			set
				{
					Set ( ( ) => IsFilePortfolioConnected , ref _isFilePortfolioConnected , value ) ;
				}
		}

		#endregion Portfolio manipulation
		#region Shared Properties between IPortfolioAccess implementers

		/// <summary>
		/// Starts as true and is exposed for binding.
		/// </summary>
		public bool
			CanOpenPortfolio
		{
			get => _canOpenPortfolio ;
			set
				{
					Set ( ( ) => CanOpenPortfolio , ref _canOpenPortfolio , value ) ;
				}
		}

		#endregion Shared Properties between IPortfolioAccess implementers
	}
}
