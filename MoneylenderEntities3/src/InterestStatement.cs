/*
 * Holds the amounts for an interest statement (interest, points, mortgage insurance, property
 * taxes) plus an address flag and an alternate address. All are plain read/write properties with
 * no totals or validation.
 */
using MineDex;
using System.Data.SqlTypes;

public class InterestStatement
{
    private double interestAmount;
    private double points;
    private double mortgageInsurance;
    private double propertyTaxes;
    /// <summary>
    /// Defaults to false; nothing here ties it to AltAddress, so AltAddress may be set or null
    /// whatever this flag says.
    /// </summary>
    private bool sameAddress;
    private string altAddress;

    public double InterestAmount
    {
        get
        {
            return interestAmount;
        }
        set
        {
            interestAmount = value;
        }
    }

    public double Points
    {
        get
        {
            return points;
        }
        set
        {
            points = value;
        }
    }

    public double MortgageInsurance
    {
        get
        {
            return mortgageInsurance;
        }
        set
        {
            mortgageInsurance = value;
        }
    }

    public double PropertyTaxes
    {
        get
        {
            return propertyTaxes;
        }
        set
        {
            propertyTaxes = value;
        }
    }

    public bool SameAddress
    {
        get
        {
            return sameAddress;
        }
        set
        {
            sameAddress = value;
        }
    }

    public string AltAddress
    {
        get
        {
            return altAddress;
        }
        set
        {
            altAddress = value;
        }
    }
}
