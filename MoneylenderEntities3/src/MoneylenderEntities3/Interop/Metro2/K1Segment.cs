/*
 * Holds a Metro 2 K1 segment with a 30-character original creditor name and a two-digit creditor
 * classification. Together with the two-character identifier, these make up the 34 of
 * SegmentLength.
 */
using MoneylenderEntities3.Interop.Metro2;

namespace MoneylenderEntities3.Interop.Metro2
{
  public class K1Segment : IMetro2Segment
  {
    public string SegmentIdentifier => "K1";

    public int SegmentLength => 34;

    string originalCreditor;
    [Field(OutputFormat.AlphaNumeric, 30)]
    public string OriginalCreditorName
    {
      get => originalCreditor;
      set => originalCreditor = value;
    }

    string creditorClassification;
    [Field(OutputFormat.Numeric, 2)]
    public string CreditorClassification
    {
      get => creditorClassification;
      set => creditorClassification = value;
    }
  }
}
