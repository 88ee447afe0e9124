using System;

namespace MoneylenderInterface.Templates
{
    /// <summary>
    /// The values a principal disbursal agreement prints: the amount, the rate in force on the
    /// disbursal date, the dates, and the primary borrower's name.
    /// </summary>
    public class DisbursalAgreementContextVM
    {
        public double Amount { get; set; }
        public double InterestRate { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime WrittenDate { get; set; }
        public string Borrower { get; set; }
    }
}
