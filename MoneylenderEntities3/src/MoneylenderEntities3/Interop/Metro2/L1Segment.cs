/*
 * Holds a Metro 2 L1 segment for an account or identification number change. It has a one-digit
 * change indicator, a new 30-character account number, a new 20-character identification number
 * and a reserved slot.
 */
using MoneylenderEntities3.Interop.Metro2;

namespace MoneylenderEntities3.Interop.Metro2
{
  /// <summary>
  /// The widths 1+30+20+1 give 52, and the two-character identifier makes the 54 of SegmentLength.
  /// </summary>
  public class L1Segment : IMetro2Segment
  {
    public string SegmentIdentifier => "L1";

    public int SegmentLength => 54;

    string changeIndicator;
    [Field(OutputFormat.Numeric, 1)]
    public string ChangeIndicator
    {
      get => changeIndicator;
      set => changeIndicator = value;
    }

    string newCustomerAccountNumber;
    [Field(OutputFormat.AlphaNumeric, 30)]
    public string NewCustomerAccountNumber
    {
      get => newCustomerAccountNumber;
      set => newCustomerAccountNumber = value;
    }

    string newIdentificationNumber;
    [Field(OutputFormat.AlphaNumeric, 20)]
    public string NewIdentificationNumber
    {
      get => newIdentificationNumber;
      set => newIdentificationNumber = value;
    }

    string reserved;
    [Field(OutputFormat.AlphaNumeric, 1)]
    public string Reserved
    {
      get => reserved;
      set => reserved = value;
    }
  }
}
