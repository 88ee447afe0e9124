/*
 * Carries the figures and text of an escrow projection as independent read/write properties: a new
 * payment amount, expected disbursals, starting and minimum balances, a shortfall and its prorated
 * form, plus four description strings. No property is derived from another and no setter validates
 * its value, so whatever code fills this object must keep the payment, shortfall and balances
 * consistent itself.
 */
using MineDex;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System.Data.SqlTypes;
using System.Windows.Forms;

public class EscrowProjection
{
    private double newPaymentAmount;
    private double expectedDisbursals;
    private double startingBalance;
    /// <summary>
    /// Stored exactly as given; it is not computed from StartingBalance, MinimumBalance or
    /// ExpectedDisbursals, and changing those later leaves it unchanged.
    /// </summary>
    private double shortfall;
    /// <summary>
    /// Set independently of Shortfall, so the two can disagree if only one is updated.
    /// </summary>
    private double proratedShortfall;
    /// <summary>
    /// Four separate strings for dates, amounts, descriptions and balances; each starts null, and
    /// nothing here keeps them aligned with one another.
    /// </summary>
    private string projectionDescriptionDates;
    private string projectionDescriptionAmounts;
    private string projectionDescriptionDescriptions;
    private string projectionDescriptionBalances;
    /// <summary>
    /// Defaults to 0 and is never compared with StartingBalance here.
    /// </summary>
    private double minimumBalance;

    public double NewPaymentAmount
    {
        get
        {
            return newPaymentAmount;
        }
        set
        {
            newPaymentAmount = value;
        }
    }

    public double ExpectedDisbursals
    {
        get
        {
            return expectedDisbursals;
        }
        set
        {
            expectedDisbursals = value;
        }
    }

    public double StartingBalance
    {
        get
        {
            return startingBalance;
        }
        set
        {
            startingBalance = value;
        }
    }

    public double Shortfall
    {
        get
        {
            return shortfall;
        }
        set
        {
            shortfall = value;
        }
    }

    public double ProratedShortfall
    {
        get
        {
            return proratedShortfall;
        }
        set
        {
            proratedShortfall = value;
        }
    }

    public string ProjectionDescriptionDates
    {
        get
        {
            return projectionDescriptionDates;
        }
        set
        {
            projectionDescriptionDates = value;
        }
    }

    public string ProjectionDescriptionAmounts
    {
        get
        {
            return projectionDescriptionAmounts;
        }
        set
        {
            projectionDescriptionAmounts = value;
        }
    }

    public string ProjectionDescriptionDescriptions
    {
        get
        {
            return projectionDescriptionDescriptions;
        }
        set
        {
            projectionDescriptionDescriptions = value;
        }
    }

    public string ProjectionDescriptionBalances
    {
        get
        {
            return projectionDescriptionBalances;
        }
        set
        {
            projectionDescriptionBalances = value;
        }
    }

    public double MinimumBalance
    {
        get
        {
            return minimumBalance;
        }
        set
        {
            minimumBalance = value;
        }
    }
}
