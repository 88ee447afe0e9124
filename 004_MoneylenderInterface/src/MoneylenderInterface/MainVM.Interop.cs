using MoneylenderInterface.Portfolio;

namespace MoneylenderInterface
{
    /// <summary>
    /// The Portfolio menu of the main view model: the portfolio's AutoPay enrolment.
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
                    new AutoPayEnroll { DataContext = new AutoPayEnrollVM(data), Owner = mainView }.ShowDialog();
                    break;
            }
        }));
    }
}
