using System;
using System.Collections.Generic;
using System.Linq;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.Templates
{
    /// <summary>
    /// Prints one of the portfolio's templates for the chosen loans. A template printed for one
    /// purpose (an escrow analysis, a check, a payoff quote, a disbursal agreement) gets that
    /// purpose's values as the printer's additional data.
    /// </summary>
    public class PrintTemplateVM : ViewModelBase
    {
        private readonly IPortfolioAccess portfolio;
        private readonly List<Loan> loans;
        private readonly object context;
        private List<Template> templates;
        private Template selectedTemplate;
        private RelayCommand doSomething;

        public PrintTemplateVM(IPortfolioAccess portfolio, List<Loan> loans)
        {
            this.portfolio = portfolio;
            this.loans = loans;
            Templates = portfolio.Read<Template>().OrderBy(t => t.MenuOrder).ThenBy(t => t.Title).ToList();
            SelectedTemplate = Templates.FirstOrDefault();
        }

        public PrintTemplateVM(IPortfolioAccess portfolio, Loan loan, object context)
            : this(portfolio, new List<Loan> { loan })
        {
            this.context = context;
        }

        public List<Template> Templates
        {
            get => templates;
            set => SetProperty(() => Templates, ref templates, value);
        }

        public Template SelectedTemplate
        {
            get => selectedTemplate;
            set => SetProperty(() => SelectedTemplate, ref selectedTemplate, value);
        }

        public RelayCommand DoSomething => doSomething ?? (doSomething = new RelayCommand(Execute));

        /// <summary>
        /// "Print" sends the loans' pages to a printer, "Preview" shows them; nothing happens while no
        /// template is chosen.
        /// </summary>
        private void Execute(object parameter)
        {
            if (SelectedTemplate == null)
                return;
            var printer = new TemplatePrinter(SelectedTemplate, portfolio, DateTime.Today) { AdditionalPrintData = context };
            switch ((string)parameter)
            {
                case "Print":
                    printer.Print(loans);
                    break;
                case "Preview":
                    printer.PrintPreview(loans);
                    break;
            }
        }
    }
}
