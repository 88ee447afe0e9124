/*
 * Holds a Metro 2 K4 segment with specialized payment data: an indicator, a deferred payment start
 * date, a balloon payment due date and amount, and a reserved slot.
 */
using System;

using MoneylenderEntities3.Interop.Metro2;

namespace MoneylenderEntities3.Interop.Metro2
{
  /// <summary>
  /// The widths 2+8+8+9+1 give 28, and the two-character identifier makes the 30 of SegmentLength.
  /// </summary>
  public class K4Segment : IMetro2Segment
  {
    public string SegmentIdentifier => "K4";

    public int SegmentLength => 30;

    string specializedPaymetnIndicator;
    [Field(OutputFormat.Numeric, 2)]
    public string SpecializedPaymetnIndicator
    {
      get => specializedPaymetnIndicator;
      set => specializedPaymetnIndicator = value;
    }

    /// <summary>
    /// Both dates are DateTime values, so an unset date holds default(DateTime) rather than being
    /// empty.
    /// </summary>
    DateTime deferredPaymentStartDate;
    [Field(OutputFormat.Numeric, 8)]
    public DateTime DeferredPaymentStartDate
    {
      get => deferredPaymentStartDate;
      set => deferredPaymentStartDate = value;
    }

    DateTime balloonPaymentDueDate;
    [Field(OutputFormat.Numeric, 8)]
    public DateTime BalloonPaymentDueDate
    {
      get => balloonPaymentDueDate;
      set => balloonPaymentDueDate = value;
    }

    /// <summary>
    /// The amount is a double tagged Numeric with width 9. How its fractional part becomes nine
    /// characters is not decided in this class.
    /// </summary>
    double balloonPaymentAmount;
    [Field(OutputFormat.Numeric, 9)]
    public double BalloonPaymentAmount
    {
      get => balloonPaymentAmount;
      set => balloonPaymentAmount = value;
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
