/*
 * Holds a Metro 2 K3 segment with a two-digit agency identifier and two 18-character alphanumeric
 * identifiers, an account number and a mortgage identification number. All three are stored as
 * plain strings.
 */
using MoneylenderEntities3.Interop.Metro2;

namespace MoneylenderEntities3.Interop.Metro2
{
  /// <summary>
  /// The widths 2+18+18 give 38, and the two-character identifier makes the 40 of SegmentLength,
  /// with no reserved slot.
  /// </summary>
  public class K3Segment : IMetro2Segment
  {
    public string SegmentIdentifier => "K3";

    public int SegmentLength => 40;

    string agencyIdentifier;
    [Field(OutputFormat.Numeric, 2)]
    public string AgencyIdentifier
    {
      get => agencyIdentifier;
      set => agencyIdentifier = value;
    }

    string accountNumber;
    [Field(OutputFormat.AlphaNumeric, 18)]
    public string AccountNumber
    {
      get => accountNumber;
      set => accountNumber = value;
    }

    string mortgageIdentificationNumber;
    [Field(OutputFormat.AlphaNumeric, 18)]
    public string MortgageIdentificationNumber
    {
      get => mortgageIdentificationNumber;
      set => mortgageIdentificationNumber = value;
    }
  }
}
