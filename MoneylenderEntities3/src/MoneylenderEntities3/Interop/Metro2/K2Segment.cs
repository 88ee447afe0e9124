/*
 * Holds a Metro 2 K2 segment with purchased or sold portfolio data: a one-digit indicator, a
 * 30-character name and a one-character reserved slot.
 */
using MoneylenderEntities3.Interop.Metro2;

namespace MoneylenderEntities3.Interop.Metro2
{
  /// <summary>
  /// The widths 1+30+1 give 32, and the two-character SegmentIdentifier brings that to the 34 of
  /// SegmentLength.
  /// </summary>
  public class K2Segment : IMetro2Segment
  {
    public string SegmentIdentifier => "K2";

    public int SegmentLength => 34;

    string portfolioIndicator;
    [Field(OutputFormat.Numeric, 1)]
    public string PortfolioIndicator
    {
      get => portfolioIndicator;
      set => portfolioIndicator = value;
    }

    string purchasedPortfolioOrSoldToName;
    [Field(OutputFormat.AlphaNumeric, 30)]
    public string PurchasedPortfolioOrSoldToName
    {
      get => purchasedPortfolioOrSoldToName;
      set => purchasedPortfolioOrSoldToName = value;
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
