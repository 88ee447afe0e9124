using MoneylenderInterface.BackplaneProcess;
using MoneylenderInterface.Interop.AchDisbursement;
using MoneylenderInterface.Interop.IrsFire.Form1098;
using MoneylenderInterface.Interop.Metro2;
using MoneylenderInterface.Portfolio;
using MoneylenderInterface.Views.Wizards;

namespace MoneylenderInterface
{
    /// <summary>
    /// The Portfolio menu of the main view model: the portfolio's AutoPay enrolment and its exports.
    /// </summary>
    public partial class MainVM
    {
        private LikeMVVM _portfolioMenuChoice;

        public LikeMVVM PortfolioMenuChoice => _portfolioMenuChoice ?? (_portfolioMenuChoice = new LikeMVVM(choice =>
        {
            if (data == null)
                return;
            switch ((string)choice)
            {
                case "AutoPay":
                    Common.ShowDialog(() => new AutoPayEnroll(), new AutoPayEnrollVM(data), mainView);
                    break;
                case "Metro2":
                    Common.ShowDialog(() => new ExportMetro2(), new ExportMetro2VM(data), mainView);
                    break;
                case "AchDisbursements":
                    Common.ShowDialog(() => new MainWizardWindow { Title = "ACH Disbursements" }, new AchDisbursementVM(data), mainView);
                    break;
                case "Form1098":
                    Common.ShowDialog(() => new MultistepWindow { Title = "Form 1098" }, new Form1098WizardVM(data), mainView);
                    break;
            }
        }));
    }
}
