using System;
using System.Windows.Controls;
using MoneylenderEntities3.Records;
using Evlatia;

namespace MoneylenderEntities3.Reporting
{
    /// <summary>
    /// A report that can be limited by loan status.
    /// </summary>
    public interface IClipLoans
    {
        ReportFilterLoanStatus LoanFilterOption { get; set; }
    }

    /// <summary>
    /// A report that can be limited to one lender.
    /// </summary>
    public interface IClipLender
    {
        Lender TargetLender { get; set; }
    }
}
