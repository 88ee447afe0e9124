/*
 * Pairs a form count with a total amount reported; both are doubles starting at 0, so the count
 * can hold fractions.
 */
using MineDex;
using System.Data.SqlTypes;

public class FormReportSummary
{
    private double formCount;
    private double amountReported;

    public double FormCount
    {
        get
        {
            return formCount;
        }
        set
        {
            formCount = value;
        }
    }

    public double AmountReported
    {
        get
        {
            return amountReported;
        }
        set
        {
            amountReported = value;
        }
    }
}
