/*
 * Holds one borrower's figures for a Form 1098 interest statement and the choice of which address
 * to report as the secured property. PropertyDisplay is copied from one of the three description
 * strings when PropertyAddress is set, so the descriptions must be filled in before
 * PropertyAddress or SelectDefaultPropertyAddress runs. ToString builds a cached display name, and
 * CompareTo orders by that name and then by AmountToReport. Only the flag, property-choice and
 * Errors setters go through SetAndNotify; the other setters just assign their field.
 */
using System;
using System.Collections.Generic;

public class InterestStatement : BindableViewModelBase, IComparable
{
    private string accountNumber;

    private string firstName;

    private string lastName;

    private string company;

    private double amountToReport;

    private double interestAmount;

    private double pointsAmount;

    private bool sendForm;

    private LoanRecordSet bundle;

    private bool reportPremiums;

    private double mortgageInsurancePremiums;

    private bool reportTaxes;

    private double propertyTaxes;

    private MoneylenderInterface.Interop.IrsFire.Form1098.PropertySource propertyAddress;

    private string propertyDisplay;

    private string mailingDesc;

    private string physicalDesc;

    private string collateralDesc;

    private double principalBalance;

    private string displayName;

    private List<ValidationRules> errors;

    public string AccountNumber { get => accountNumber; set => accountNumber = value; }
    public string FirstName { get => firstName; set => firstName = value; }
    public string LastName { get => lastName; set => lastName = value; }
    public string Company { get => company; set => company = value; }

    public double AmountToReport { get => amountToReport; set => amountToReport = value; }

    public double InterestAmount { get => interestAmount; set => interestAmount = value; }
    public double PointsAmount { get => pointsAmount; set => pointsAmount = value; }

    public bool SendForm { get => sendForm; set => SetAndNotify(() => SendForm, ref sendForm, value); }

    public int NumberOfProperties { get => numberOfProperties; set => numberOfProperties = value; }

    public LoanRecordSet Bundle { get => bundle; set => bundle = value; }

    public bool ReportPremiums { get => reportPremiums; set => SetAndNotify(() => ReportPremiums, ref reportPremiums, value); }

    public double MortgageInsurancePremiums { get => mortgageInsurancePremiums; set => mortgageInsurancePremiums = value; }

    public bool ReportTaxes { get => reportTaxes; set => SetAndNotify(() => ReportTaxes, ref reportTaxes, value); }

    public double PropertyTaxes { get => propertyTaxes; set => propertyTaxes = value; }

    public MoneylenderInterface.Interop.IrsFire.Form1098.PropertySource PropertyAddress
    {
        get => propertyAddress;
        set
        {
            SetAndNotify(() => PropertyAddress, ref propertyAddress, value);

            // The switch runs whether or not the value changed, so assigning the same source again
            // refreshes PropertyDisplay from the current description. A source not listed here
            // leaves PropertyDisplay as it was.
            switch (PropertyAddress)
            {
                case MoneylenderInterface.Interop.IrsFire.Form1098.PropertySource.Collateral:
                    PropertyDisplay = CollateralDesc;
                    break;
                case MoneylenderInterface.Interop.IrsFire.Form1098.PropertySource.MailingAddress:
                    PropertyDisplay = MailingDesc;
                    break;
                case MoneylenderInterface.Interop.IrsFire.Form1098.PropertySource.PhysicalAddress:
                    PropertyDisplay = PhysicalDesc;
                    break;
                default:
                    break;
            }
        }
    }

    public string PropertyDisplay { get => propertyDisplay; set => SetAndNotify(() => PropertyDisplay, ref propertyDisplay, value); }

    public string MailingDesc { get => mailingDesc; set => mailingDesc = value; }

    public string PhysicalDesc { get => physicalDesc; set => physicalDesc = value; }

    public string CollateralDesc { get => collateralDesc; set => collateralDesc = value; }

    /// <summary>
    /// Collateral wins only when its text is longer than five characters, so a nine-character
    /// description is chosen and a three-character one is not. Failing that, the physical address
    /// is used if it is non-blank and differs from the mailing description. Otherwise the mailing
    /// address is used.
    /// </summary>
    public void SelectDefaultPropertyAddress()
    {
        if (!string.IsNullOrEmpty(CollateralDesc) && CollateralDesc.Length > 5)
        {
            PropertyAddress = MoneylenderInterface.Interop.IrsFire.Form1098.PropertySource.Collateral;
        }
        else if (!string.IsNullOrWhiteSpace(PhysicalDesc) && PhysicalDesc != MailingDesc)
        {
            PropertyAddress = MoneylenderInterface.Interop.IrsFire.Form1098.PropertySource.PhysicalAddress;
        }
        else
        {
            PropertyAddress = MoneylenderInterface.Interop.IrsFire.Form1098.PropertySource.MailingAddress;
        }
    }

    public double PrincipalBalance { get => principalBalance; set => principalBalance = value; }

    public int CompareTo(object obj)
    {
        // Null, or any object that is not an InterestStatement, compares as equal (0) instead of
        // throwing.
        if (!(obj is InterestStatement h))
            return 0;
        var q = ToString().CompareTo(h.ToString());

        if (q == 0)
            return AmountToReport.CompareTo(h.AmountToReport);
        return q;
    }

    public override string ToString()
    {
        // The name is built once and cached, so changing LastName, FirstName or Company afterwards
        // changes neither ToString nor the sort order.
        if (displayName == null)
        {
            displayName = LastName + ", " + FirstName;
            // Trimming spaces, commas and hyphens from the ends removes separators left by empty
            // parts. Last name "A" with an empty first name gives "A, " and then "A"; adding " - "
            // and an empty company gives "A - " and then "A". Empty names with company "C" give "
            // - C" and then "C". Hyphens at the ends of the names themselves are trimmed too.
            displayName = displayName.Trim(new char[] { ' ', ',', '-' });
            displayName += " - " + Company;
            displayName = displayName.Trim(new char[] { ' ', ',', '-' });
        }

        return displayName;
    }

    public List<ValidationRules> Errors { get => errors; set => SetAndNotify(() => Errors, ref errors, value); }

    private void ClearLenderErrors()
    {
        // A null list is replaced with an empty one. Otherwise each of the seven lender rules is
        // removed, but List.Remove takes out only the first occurrence, so a duplicate entry would
        // remain.
        if (Errors == null)
        {
            Errors = new List<ValidationRules>();
        }
        else
        {
            Errors.Remove(ValidationRules.LenderAddress);
            Errors.Remove(ValidationRules.LenderCity);
            Errors.Remove(ValidationRules.LenderCompany);
            Errors.Remove(ValidationRules.LenderPhoneNumber);
            Errors.Remove(ValidationRules.LenderStateValid);
            Errors.Remove(ValidationRules.LenderTIN);
            Errors.Remove(ValidationRules.LenderZipCode);
        }
    }

    public enum ValidationRules
    {
        FirstName,

        LastName,

        Address,

        City,

        StateValid,

        ZipCode,

        SSN,

        LenderTIN,

        LenderAddress,

        LenderCompany,

        LenderCity,

        LenderStateValid,

        LenderZipCode,

        LenderPhoneNumber
    }

    /// <summary>
    /// Starts at one, so a statement counts a single property until NumberOfProperties is set.
    /// </summary>
    private int numberOfProperties = 1;
}
