using System.Linq;
using System.Windows;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.NewLoan.Custom;
using Evlatia;
using MineDex;

/// <summary>
/// Logic for new loan help view.
/// </summary>
public class NewLoanTemplatesViewModel : ViewModelBase
{
    #region Properties

    /// <summary>
    /// The portfolio access.
    /// </summary>
    private IPortfolioAccess portfolioAccess;

    /// <summary>
    /// The loan templates.
    /// </summary>
    private NewLoanTemplate[] loanTemplates;

    /// <summary>
    /// The selected template.
    /// </summary>
    private NewLoanTemplate selectedTemplate;

    /// <summary>
    /// The do something.
    /// </summary>
    private CommandBase doSomething;

    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="NewLoanTemplatesViewModel"/> class.
    /// </summary>
    public NewLoanTemplatesViewModel()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NewLoanTemplatesViewModel"/> class.
    /// </summary>
    /// <param name="access">
    /// The portfolio access.
    /// </param>
    public NewLoanTemplatesViewModel(IPortfolioAccess access)
    {
        portfolioAccess = access;
        LoadLoanTemplates();
    }

    /// <summary>
    /// Loads the loan types.
    /// </summary>
    private void LoadLoanTemplates()
    {
        // Active templates sort before inactive ones (true orders above false under a descending
        // sort), and within each group they sort by name. Each call replaces the whole array, so
        // the list view rebinds to a fresh copy from the store.
        LoanTemplates = portfolioAccess.Read<NewLoanTemplate>()
            .OrderByDescending(template => template.Visible)
            .ThenBy(template => template.Name)
            .ToArray();
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets or sets the loan templates.
    /// </summary>
    public NewLoanTemplate[] LoanTemplates
    {
        get { return loanTemplates; }
        set
        {
            SetProperty(() => LoanTemplates, ref loanTemplates, value);
        }
    }

    /// <summary>
    /// Gets or sets the selected template.
    /// </summary>
    public NewLoanTemplate SelectedTemplate
    {
        get { return selectedTemplate; }
        set
        {
            SetProperty(() => SelectedTemplate, ref selectedTemplate, value);
        }
    }

    #endregion

    /// <summary>
    /// Gets the do something.
    /// </summary>
    public CommandBase DoSomething
    {
        get
        {
            return doSomething ?? (doSomething = new CommandBase(ExecuteDoSomething));
        }
    }

    /// <summary>
    /// Do something
    /// </summary>
    /// <param name="parameter">
    /// The parameter.
    /// </param>
    private void ExecuteDoSomething(object parameter)
    {
        // The parameter must be a string, or this cast throws. Unknown command names are ignored.
        string command = (string)parameter;
        if (command == "loanNew")
        {
            NewLoanType();
        }
        else if (command == "loanEdit")
        {
            EditLoanType();
        }
        else if (command == "loanDelete")
        {
            DeleteLoanType();
        }
        else if (command == "loanMenu")
        {
            // The "loanMenu" command toggles the active flag rather than opening a menu.
            ToggleLoanType();
        }
    }

    /// <summary>
    /// New loan type
    /// </summary>
    private void NewLoanType()
    {
        NewLoanTemplate template = new NewLoanTemplate();
        // The new template starts from the portfolio-wide settings, so only the name, description
        // and active flag below differ from the current defaults.
        Evlatia.Common.CopyProperties(portfolioAccess.PortfolioSettings, template);
        template.Name = "New Loan Type";
        template.Description = "A standard type of loan that we occasionally make.";
        template.Visible = true;
        var dialog = new CustomLoanTemplate { DataContext = template, Owner = Application.Current.MainWindow };
        var result = dialog.ShowDialog();
        // ShowDialog returns a nullable bool, so a closed or cancelled dialog (false or null)
        // leaves the store unchanged.
        if (result == true)
        {
            portfolioAccess.Write(template);
            LoadLoanTemplates();
        }
    }

    /// <summary>
    /// Edit loan type
    /// </summary>
    private void EditLoanType()
    {
        if (SelectedTemplate == null)
        {
            return;
        }

        NewLoanTemplate template = new NewLoanTemplate();
        // The dialog edits a copy, so cancelling leaves the listed template untouched; only a
        // confirmed dialog writes the copy back.
        Evlatia.Common.CopyProperties(SelectedTemplate, template);
        var dialog = new CustomLoanTemplate { DataContext = template, Owner = Application.Current.MainWindow };

        var result = dialog.ShowDialog();
        if (result == true)
        {
            portfolioAccess.Write(template);
            LoadLoanTemplates();
        }
    }

    /// <summary>
    /// Delete loan type
    /// </summary>
    private void DeleteLoanType()
    {
        if (SelectedTemplate == null)
        {
            return;
        }

        if (!MoneylenderInterface.Common.Confirm("Are you sure you want to remove this custom loan setup?", "Confirm Delete"))
        {
            return;
        }

        // The reload that follows rebuilds the list from the store, so the deleted template
        // disappears from it.
        portfolioAccess.Delete(SelectedTemplate);
        LoadLoanTemplates();
    }

    /// <summary>
    /// Toggles whether the selected loan type is active
    /// </summary>
    private void ToggleLoanType()
    {
        if (SelectedTemplate == null)
        {
            return;
        }

        // The selected instance is changed in place and saved at once, with no dialog or
        // confirmation.
        SelectedTemplate.Visible = !SelectedTemplate.Visible;
        portfolioAccess.Write(SelectedTemplate);
        // The reload re-sorts the list, so a toggled template moves between the active and
        // inactive groups.
        LoadLoanTemplates();
    }
}
