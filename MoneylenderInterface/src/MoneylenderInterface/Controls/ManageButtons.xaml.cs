/*
 * Provides a reusable strip of action buttons whose visibility and enabled state are set from
 * outside, and whose clicks are forwarded as text keys to one shared command. Each flag is a
 * private bool field behind a CLR property, and the property's setter stores the value and pushes
 * it straight to the matching named button. Enabled flags and the command also have dependency
 * properties whose change callbacks call those same CLR setters, so bindings reach the buttons;
 * visibility flags are plain properties only. Each click handler builds a key from CommandPrefix
 * plus a fixed word and passes it to Command.Execute.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MoneylenderInterface.Controls
{
    /// <summary>
    /// Interaction logic for ManageButtons.xaml
    /// </summary>
    public partial class ManageButtons : UserControl
    {
        /// <summary>
        /// Backing fields for the flags below. A getter returns its field, which holds the last
        /// value given to the setter. It is not read back from the button or from the matching
        /// dependency property, so code that changes a button directly leaves the field stale.
        /// </summary>
        private bool _NewEnabled;
        private bool _IsNewVisible;
        private bool _EditEnabled;
        private bool _DeleteEnabled;
        private bool _MenuEnabled;
        private bool _IsMenuVisible;
        private bool _MoveUpEnabled;
        private bool _MoveDownEnabled;
        private bool _IsMovementVisible;
        private bool _DesignEnabled;
        private bool _IsDesignVisible;
        private bool _PrintEnabled;
        private bool _IsPrintVisible;
        private bool _PrimaryEnabled;
        private bool _IsPrimaryVisible;
        private bool _IsCopyVisible;
        private bool _CopyEnabled;
        private bool _ImportEnabled;
        private bool _IsImportVisible;
        private bool _ExportEnabled;
        private bool _IsExportVisible;
        private bool _IsRevertVisible;
        private bool _IsEditVisible;
        private bool _IsDeleteVisible;
        private bool _FolderEnabled;
        private bool _IsFolderVisible;

        /// <summary>
        /// InitializeComponent must run first, because every setter below writes straight to a
        /// named button, and those fields are null until the XAML is loaded. NewEnabled is set
        /// through its dependency property, and the other defaults go through the plain setters, so
        /// their registered defaults of false stay as they are. Since NewEnabled is already true here, a later binding that also
        /// yields false does change the value and reaches the button. A binding that yields true
        /// does not fire the callback, and the button keeps this constructor value.
        /// </summary>
        public ManageButtons()
        {
            InitializeComponent();

            SetCurrentValue(NewEnabledProperty, true);
            // Only New, Edit and Delete start visible, and only New starts enabled. All other
            // buttons start collapsed and disabled, except Revert, which has no enabled flag at
            // all.
            IsNewVisible = true;
            // These enabled values match the false default of their dependency properties. So for
            // these flags, a later binding to true changes the value and runs the callback, and a
            // binding to false finds the button already disabled.
            EditEnabled = false;
            DeleteEnabled = false;
            IsEditVisible = true;
            IsDeleteVisible = true;
            MoveUpEnabled = false;
            MoveDownEnabled = false;
            IsMovementVisible = false;
            DesignEnabled = false;
            IsDesignVisible = false;
            IsRevertVisible = false;
            IsMenuVisible = false;
            MenuEnabled = false;
            IsPrintVisible = false;
            PrintEnabled = false;
            IsImportVisible = false;
            ImportEnabled = false;
            IsExportVisible = false;
            ExportEnabled = false;
            IsPrimaryVisible = false;
            PrimaryEnabled = false;
            IsCopyVisible = false;
            CopyEnabled = false;
            IsFolderVisible = false;
            FolderEnabled = false;
        }

        /// <summary>
        /// A plain auto-property that every click handler reads. CommandProperty only copies into
        /// it, so assigning it in code bypasses the dependency property. A later change of the
        /// bound value then overwrites it, and until then GetValue(CommandProperty) can differ from
        /// it.
        /// </summary>
        public ICommand Command { get; set; }

        /// <summary>
        /// Registered with a null default. A binding whose value later changes to null clears
        /// Command through the callback, and after that every click does nothing.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command",
            typeof(ICommand), typeof(ManageButtons), new PropertyMetadata(null, CommandPropertyChanged));

        /// <summary>
        /// WPF calls this only when the effective value changes, and it copies the new value into
        /// the CLR property the handlers read.
        /// </summary>
        private static void CommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ManageButtons).Command = (ICommand) e.NewValue;
        }

        /// <summary>
        /// Setting this in code updates the field and NewButton but not NewEnabledProperty. The
        /// next change to the dependency property calls this setter again and replaces the value.
        /// </summary>
        public bool NewEnabled
        {
            get { return _NewEnabled; }
            set
            {
                _NewEnabled = value;
                NewButton.IsEnabled = _NewEnabled;
            }
        }

        /// <summary>
        /// The static field is named after the CLR property with a Property suffix, so XAML
        /// bindings on NewEnabled resolve to this dependency property.
        /// </summary>
        public static readonly DependencyProperty NewEnabledProperty = DependencyProperty.Register("NewEnabled",
            typeof(bool), typeof(ManageButtons), new PropertyMetadata(false, NewEnabledPropertyChanged));

        /// <summary>
        /// Routes each change to the CLR setter, which is the only place in this class that writes
        /// NewButton.IsEnabled.
        /// </summary>
        private static void NewEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ManageButtons).NewEnabled = (bool) e.NewValue;
        }

        /// <summary>
        /// Visibility flags have no dependency property, so they cannot be binding targets. Set
        /// them as literal values in XAML or from code. False maps to Collapsed rather than Hidden,
        /// so a hidden button also gives up its layout space.
        /// </summary>
        public bool IsNewVisible
        {
            get { return _IsNewVisible; }

            set
            {
                _IsNewVisible = value;
                NewButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same pattern as NewEnabled. The setter reads back the property it just stored, which
        /// equals value, and pushes that to EditButton.
        /// </summary>
        public bool EditEnabled
        {
            get { return _EditEnabled; }
            set
            {
                _EditEnabled = value;
                EditButton.IsEnabled = EditEnabled;
            }
        }

        public static readonly DependencyProperty EditEnabledProperty = DependencyProperty.Register("EditEnabled",
            typeof(bool), typeof(ManageButtons), new PropertyMetadata(false, EditEnabledPropertyChanged));

        private static void EditEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ManageButtons).EditEnabled = (bool) e.NewValue;
        }

        public bool DeleteEnabled
        {
            get { return _DeleteEnabled; }
            set
            {
                _DeleteEnabled = value;
                DeleteButton.IsEnabled = DeleteEnabled;
            }
        }

        public static readonly DependencyProperty DeleteEnabledProperty = DependencyProperty.Register("DeleteEnabled",
            typeof(bool), typeof(ManageButtons), new PropertyMetadata(false, DeleteEnabledPropertyChanged));

        /// <summary>
        /// The cast to bool is safe because the property is registered as typeof(bool). A bound
        /// value of any other type fails at the dependency-property level before this runs.
        /// </summary>
        private static void DeleteEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ManageButtons).DeleteEnabled = (bool) e.NewValue;
        }

        /// <summary>
        /// The enabled and visibility flags are independent: each setter changes only its own
        /// button property. A button can therefore be visible yet disabled, or enabled yet
        /// collapsed.
        /// </summary>
        public bool MenuEnabled
        {
            get { return _MenuEnabled; }
            set
            {
                _MenuEnabled = value;
                MenuButton.IsEnabled = MenuEnabled;
            }
        }

        public static readonly DependencyProperty MenuEnabledProperty = DependencyProperty.Register("MenuEnabled",
            typeof(bool), typeof(ManageButtons), new PropertyMetadata(false, MenuEnabledPropertyChanged));

        private static void MenuEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ManageButtons).MenuEnabled = (bool)e.NewValue;
        }

        public bool IsMenuVisible
        {
            get { return _IsMenuVisible; }

            set
            {
                _IsMenuVisible = value;
                MenuButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Each move direction has its own enabled flag, but both share one visibility flag.
        /// </summary>
        public bool MoveUpEnabled
        {
            get { return _MoveUpEnabled; }
            set
            {
                _MoveUpEnabled = value;
                MoveUpButton.IsEnabled = MoveUpEnabled;
            }
        }

        public static readonly DependencyProperty MoveUpEnabledProperty = DependencyProperty.Register("MoveUpEnabled",
            typeof(bool), typeof(ManageButtons), new PropertyMetadata(false, MoveUpEnabledPropertyChanged));

        private static void MoveUpEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ManageButtons).MoveUpEnabled = (bool) e.NewValue;
        }

        public bool MoveDownEnabled
        {
            get { return _MoveDownEnabled; }
            set
            {
                _MoveDownEnabled = value;
                MoveDownButton.IsEnabled = MoveDownEnabled;
            }
        }

        public static readonly DependencyProperty MoveDownEnabledProperty = DependencyProperty.Register("MoveDownEnabled",
            typeof(bool), typeof(ManageButtons), new PropertyMetadata(false, MoveDownEnabledPropertyChanged));

        private static void MoveDownEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ManageButtons).MoveDownEnabled = (bool) e.NewValue;
        }

        /// <summary>
        /// One flag governs both move buttons. For example, IsMovementVisible true with
        /// MoveUpEnabled false and MoveDownEnabled true shows both buttons, with only Down
        /// clickable.
        /// </summary>
        public bool IsMovementVisible
        {
            get { return _IsMovementVisible; }

            set
            {
                _IsMovementVisible = value;
                // Chained assignment: MoveUpButton receives the computed Visibility, and that same
                // value is then assigned to MoveDownButton.
                MoveDownButton.Visibility = MoveUpButton.Visibility =
                    value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Design follows the same enabled and visibility pair; both start false in the
        /// constructor.
        /// </summary>
        public bool DesignEnabled
        {
            get { return _DesignEnabled; }
            set
            {
                _DesignEnabled = value;
                DesignButton.IsEnabled = DesignEnabled;
            }
        }

        public static readonly DependencyProperty DesignEnabledProperty = DependencyProperty.Register("DesignEnabled",
            typeof(bool), typeof(ManageButtons), new PropertyMetadata(false, DesignEnabledPropertyChanged));

        private static void DesignEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ManageButtons).DesignEnabled = (bool) e.NewValue;
        }

        public bool IsDesignVisible
        {
            get { return _IsDesignVisible; }

            set
            {
                _IsDesignVisible = value;
                DesignButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool PrintEnabled
        {
            get { return _PrintEnabled; }
            set
            {
                _PrintEnabled = value;
                PrintButton.IsEnabled = PrintEnabled;
            }
        }

        public static readonly DependencyProperty PrintEnabledProperty = DependencyProperty.Register("PrintEnabled",
            typeof(bool), typeof(ManageButtons), new PropertyMetadata(false, PrintEnabledPropertyChanged));

        private static void PrintEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ManageButtons).PrintEnabled = (bool)e.NewValue;
        }

        public bool IsPrintVisible
        {
            get { return _IsPrintVisible; }

            set
            {
                _IsPrintVisible = value;
                PrintButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Primary follows the same pair pattern. It stays collapsed until IsPrimaryVisible is set
        /// true, even if PrimaryEnabled is bound to true.
        /// </summary>
        public bool PrimaryEnabled
        {
            get { return _PrimaryEnabled; }
            set
            {
                _PrimaryEnabled = value;
                PrimaryButton.IsEnabled = PrimaryEnabled;
            }
        }

        public static readonly DependencyProperty PrimaryEnabledProperty = DependencyProperty.Register("PrimaryEnabled",
            typeof(bool), typeof(ManageButtons), new PropertyMetadata(false, PrimaryEnabledPropertyChanged));

        private static void PrimaryEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ManageButtons).PrimaryEnabled = (bool)e.NewValue;
        }

        public bool IsPrimaryVisible
        {
            get { return _IsPrimaryVisible; }

            set
            {
                _IsPrimaryVisible = value;
                PrimaryButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Copy visibility is declared before its enabled flag, but the two behave exactly like the
        /// other pairs.
        /// </summary>
        public bool IsCopyVisible
        {
            get { return _IsCopyVisible; }

            set
            {
                _IsCopyVisible = value;
                CopyButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool CopyEnabled
        {
            get { return _CopyEnabled; }
            set
            {
                _CopyEnabled = value;
                CopyButton.IsEnabled = CopyEnabled;
            }
        }

        public static readonly DependencyProperty CopyEnabledProperty = DependencyProperty.Register("CopyEnabled",
            typeof(bool), typeof(ManageButtons), new PropertyMetadata(false, CopyEnabledPropertyChanged));

        private static void CopyEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ManageButtons).CopyEnabled = (bool) e.NewValue;
        }

        public bool ImportEnabled
        {
            get { return _ImportEnabled; }
            set
            {
                _ImportEnabled = value;
                ImportButton.IsEnabled = ImportEnabled;
            }
        }

        public static readonly DependencyProperty ImportEnabledProperty = DependencyProperty.Register("ImportEnabled",
            typeof(bool), typeof(ManageButtons), new PropertyMetadata(false, ImportEnabledPropertyChanged));

        private static void ImportEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ManageButtons).ImportEnabled = (bool) e.NewValue;
        }

        public bool IsImportVisible
        {
            get { return _IsImportVisible; }

            set
            {
                _IsImportVisible = value;
                ImportButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool ExportEnabled
        {
            get { return _ExportEnabled; }
            set
            {
                _ExportEnabled = value;
                ExportButton.IsEnabled = ExportEnabled;
            }
        }

        public static readonly DependencyProperty ExportEnabledProperty = DependencyProperty.Register("ExportEnabled",
            typeof(bool), typeof(ManageButtons), new PropertyMetadata(false, ExportEnabledPropertyChanged));

        private static void ExportEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ManageButtons).ExportEnabled = (bool) e.NewValue;
        }

        public bool IsExportVisible
        {
            get { return _IsExportVisible; }

            set
            {
                _IsExportVisible = value;
                ExportButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// RevertButton has only this visibility flag. Nothing in this class changes its IsEnabled,
        /// so it keeps the state it had when the control loaded.
        /// </summary>
        public bool IsRevertVisible
        {
            get { return _IsRevertVisible; }

            set
            {
                _IsRevertVisible = value;
                RevertButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Edit and Delete visibility default to true in the constructor, unlike every other
        /// visibility flag except New. A caller must set these to false to hide the buttons.
        /// </summary>
        public bool IsEditVisible
        {
            get { return _IsEditVisible; }

            set
            {
                _IsEditVisible = value;
                EditButton.Visibility = _IsEditVisible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool IsDeleteVisible
        {
            get { return _IsDeleteVisible; }

            set
            {
                _IsDeleteVisible = value;
                DeleteButton.Visibility = _IsDeleteVisible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public bool FolderEnabled
        {
            get { return _FolderEnabled; }
            set
            {
                _FolderEnabled = value;
                FolderButton.IsEnabled = FolderEnabled;
            }
        }

        public static readonly DependencyProperty FolderEnabledProperty = DependencyProperty.Register("FolderEnabled",
            typeof(bool), typeof(ManageButtons), new PropertyMetadata(false, FolderEnabledPropertyChanged));

        private static void FolderEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ManageButtons).FolderEnabled = (bool)e.NewValue;
        }

        /// <summary>
        /// Folder is the last pair. It starts collapsed and disabled like most flags.
        /// </summary>
        public bool IsFolderVisible
        {
            get { return _IsFolderVisible; }

            set
            {
                _IsFolderVisible = value;
                FolderButton.Visibility = _IsFolderVisible ? Visibility.Visible : Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Prepended to each click's key. C# string concatenation treats null as empty, so null
        /// plus "Edit" gives "Edit", and "Loan" plus "Edit" gives "LoanEdit". Like Command, it has
        /// no dependency property, so it cannot be a binding target.
        /// </summary>
        public string CommandPrefix { get; set; }

        /// <summary>
        /// Each handler passes its key as the command parameter, and when Command is null the click
        /// is ignored. Execute is called without first calling CanExecute, so the button's enabled
        /// state, not the command, decides whether a click gets through.
        /// </summary>
        private void NewButton_Click(object sender, RoutedEventArgs e)
        {
            Command?.Execute(CommandPrefix + "New");
        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            Command?.Execute(CommandPrefix + "Edit");
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            Command?.Execute(CommandPrefix + "Delete");
        }

        /// <summary>
        /// The move buttons send "Up" and "Down" rather than "MoveUp" and "MoveDown". A command
        /// handler comparing keys must expect these shorter words after the prefix.
        /// </summary>
        private void MoveUpButton_Click(object sender, RoutedEventArgs e)
        {
            Command?.Execute(CommandPrefix + "Up");
        }

        private void MoveDownButton_Click(object sender, RoutedEventArgs e)
        {
            Command?.Execute(CommandPrefix + "Down");
        }

        private void DesignButton_Click(object sender, RoutedEventArgs e)
        {
            Command?.Execute(CommandPrefix + "Design");
        }

        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            Command?.Execute(CommandPrefix + "Print");
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            Command?.Execute(CommandPrefix + "Import");
        }

        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            Command?.Execute(CommandPrefix + "Export");
        }

        /// <summary>
        /// Revert has no enabled flag in this class, so its clicks are gated only by visibility and
        /// by Command being set.
        /// </summary>
        private void RevertButton_Click(object sender, RoutedEventArgs e)
        {
            Command?.Execute(CommandPrefix + "Revert");
        }

        /// <summary>
        /// Sends "Menu" with the prefix. This works like the other keys: the command, not this
        /// control, decides what a menu click does.
        /// </summary>
        private void MenuButton_Click(object sender, RoutedEventArgs e)
        {
            Command?.Execute(CommandPrefix + "Menu");
        }

        private void PrimaryButton_Click(object sender, RoutedEventArgs e)
        {
            Command?.Execute(CommandPrefix + "Primary");
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            Command?.Execute(CommandPrefix + "Copy");
        }

        /// <summary>
        /// Folder sends "Folder" with the prefix. As with every handler, nothing here checks the
        /// enabled flag again, because a disabled button raises no Click.
        /// </summary>
        private void FolderButton_Click(object sender, RoutedEventArgs e)
        {
            Command?.Execute(CommandPrefix + "Folder");
        }
    }
}
