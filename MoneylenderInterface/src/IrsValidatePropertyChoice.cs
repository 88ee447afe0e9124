/*
 * A validation row for choosing which address a Form 1098 reports as the property, holding
 * editable copies of the loan's collateral text and the borrower's physical address. The
 * constructor copies those values from the Loan and Borrower, then sets PropertySource. That
 * pushes the choice into the linked InterestStatement and runs checkValid. Each later edit reruns
 * checkValid, which marks the row fixed when the chosen source has the data it needs and writes
 * that data back to the Loan or Borrower through PortfolioAccess.
 */
using MoneylenderEntities3.Records;

public class IrsValidatePropertyChoice : IrsValidate
{
    public IrsValidatePropertyChoice()
    {
    }

    public IrsValidatePropertyChoice(string accountNumber, string description, Loan loan, Borrower borrower, InterestStatement selection, MoneylenderInterface.Interop.IrsFire.Form1098.PropertySource propertySource) :
        base(accountNumber, description, null, null, MoneylenderInterface.Interop.IrsFire.Form1098.ErrorRule.BadPropertyChoice)
    {
        // Selection, Loan and Borrower are assigned first, because the copies below dereference
        // Loan and Borrower, and the PropertySource setter dereferences Selection.
        Selection = selection;
        Loan = loan;
        Borrower = borrower;
        Collateral = Loan.Collateral;
        PhysicalAddress = Borrower.PhysicalAddress;
        PhysicalCity = Borrower.PhysicalCity;
        PhysicalState = Borrower.PhysicalState;
        PhysicalZip = Borrower.PhysicalPostalCode;
        // initialized stays false through the copies above and through the base constructor's
        // NewValue assignment. Until then checkValid returns early and nothing is written back
        // while loading, so only the final PropertySource assignment validates.
        initialized = true;
        PropertySource = propertySource;
    }

    private Loan loan;

    public Loan Loan { get => loan; set => loan = value; }

    private Borrower borrower;

    public Borrower Borrower { get => borrower; set => borrower = value; }

    private bool initialized;

    private InterestStatement selection;

    public InterestStatement Selection { get => selection; set => selection = value; }

    private string collateral;

    public string Collateral
    {
        get => collateral;
        set
        {
            SetAndNotify(() => Collateral, ref collateral, value);
            checkValid();
            checkValid();
        }
    }

    private string physicalAddress;

    public string PhysicalAddress
    {
        get => physicalAddress;
        set
        {
            SetAndNotify(() => PhysicalAddress, ref physicalAddress, value);
            checkValid();
        }
    }

    private string physicalState;

    public string PhysicalState
    {
        get => physicalState;
        set
        {
            SetAndNotify(() => PhysicalState, ref physicalState, value);
            checkValid();
        }
    }

    private string physicalCity;

    public string PhysicalCity
    {
        get => physicalCity;
        set
        {
            SetAndNotify(() => PhysicalCity, ref physicalCity, value);
            checkValid();
        }
    }

    private string physicalZip;

    public string PhysicalZip
    {
        get => physicalZip;
        set
        {
            SetAndNotify(() => PhysicalZip, ref physicalZip, value);
            checkValid();
        }
    }

    private MoneylenderInterface.Interop.IrsFire.Form1098.PropertySource propertySource;

    public MoneylenderInterface.Interop.IrsFire.Form1098.PropertySource PropertySource
    {
        get => propertySource;
        set
        {
            SetAndNotify(() => PropertySource, ref propertySource, value);
            // This runs on every assignment, changed or not, so the InterestStatement's
            // PropertyDisplay follows the choice. That display comes from the statement's own
            // stored descriptions, not from the fields edited here.
            Selection.PropertyAddress = PropertySource;
            checkValid();
        }
    }

    /// <summary>
    /// Every setter calls this, so while the chosen source is valid each edit saves the Loan or
    /// Borrower again.
    /// </summary>
    protected override void checkValid()
    {
        if (!initialized)
        {
            return;
        }
        else
        {
            switch (PropertySource)
            {
                default:
                    return;

                // The mailing address needs no data from this row, so it is accepted as is and
                // nothing is saved.
                case MoneylenderInterface.Interop.IrsFire.Form1098.PropertySource.MailingAddress:
                    IsFixed = true;
                    break;

                case MoneylenderInterface.Interop.IrsFire.Form1098.PropertySource.Collateral:
                    // Any non-empty collateral text is accepted here, unlike the
                    // longer-than-five-characters test in SelectDefaultPropertyAddress.
                    if (!string.IsNullOrEmpty(Collateral))
                    {
                        IsFixed = true;
                        Loan.Collateral = Collateral;
                        PortfolioAccess.Write(Loan);
                    }
                    else
                    {
                        IsFixed = false;
                    }
                    break;

                case MoneylenderInterface.Interop.IrsFire.Form1098.PropertySource.PhysicalAddress:
                    {
                        // All four physical fields must be non-empty. A missing ZIP, for example,
                        // keeps IsFixed false and leaves the Borrower unchanged, even if the other
                        // three fields were edited.
                        var q = true;
                        q = q && !string.IsNullOrEmpty(PhysicalAddress);
                        q = q && !string.IsNullOrEmpty(PhysicalCity);
                        q = q && !string.IsNullOrEmpty(PhysicalState);
                        q = q && !string.IsNullOrEmpty(PhysicalZip);
                        IsFixed = q;
                        if (q)
                        {
                            Borrower.PhysicalAddress = PhysicalAddress;
                            Borrower.PhysicalCity = PhysicalCity;
                            Borrower.PhysicalState = PhysicalState;
                            Borrower.PhysicalPostalCode = PhysicalZip;
                            PortfolioAccess.Write(Borrower);
                        }
                    }
                    break;
            }
        }
    }
}
