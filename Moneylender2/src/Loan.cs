/*
 * Defines a loan record as a set of named, typed fields on MLP2Object, read and written through
 * the string indexer, with defaults written in the constructor after InitializeFields registers
 * the fields. The other members derive values from those fields on demand. PaymentDate computes
 * the Nth scheduled date from FirstPayment and PaymentFrequency. Status and GetStatus sort the
 * days past NextPayment into lateness levels, and GracePeriod turns a byte.MaxValue placeholder
 * into the program default. NewPayment, NewLateFee and NewRate build related records prefilled
 * from this loan's fields, and CompareWith orders loans by AccountNumber.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Moneylender2.Records;

public class Loan : MLP2Object
{
  /// <summary>
  /// The id becomes the record ID. After the fields are registered, the defaults below are written,
  /// so a new Loan starts with the GracePeriod placeholder, SkipInt31 false and a Monthly schedule.
  /// </summary>
  public Loan(long id = 0L)
  {
    this.ID = id;
    this.ObjectType = Moneylender2.MLP2ObjectTypes.Loan;
    // Must run before the assignments below, because they write into fields that this call adds.
    this.InitializeFields();
    // 255 equals byte.MaxValue, which the GracePeriod property reads as "use
    // Settings.DefaultGracePeriod". A new loan therefore follows the program default until another
    // value is stored.
    this["GracePeriod"] = (object) 255;
    // CompoundWithPayment is a byte field, seeded with 1 (on).
    this["CompoundWithPayment"] = (object) 1;
    this["SkipInt31"] = (object) false;
    // This is the schedule that PaymentDate applies unless the field is changed.
    this["PaymentFrequency"] = (object) Moneylender2.PaymentSchedules.Monthly;
  }

  /// <summary>
  /// Registers each loan field with a name and a base type. Text fields pass a number as the third
  /// argument and the rest pass null. These names are the keys used by the indexer, the constructor
  /// defaults and every other member of this class, so renaming one here means renaming it at each
  /// lookup.
  /// </summary>
  public override void InitializeFields()
  {
    this.AddField("LenderID", Moneylender2.MLP2BaseDataTypes.LongDataType, (object) null);
    this.AddField("Borrower1", Moneylender2.MLP2BaseDataTypes.LongDataType, (object) null);
    this.AddField("Borrower2", Moneylender2.MLP2BaseDataTypes.LongDataType, (object) null);
    this.AddField("Borrower3", Moneylender2.MLP2BaseDataTypes.LongDataType, (object) null);
    this.AddField("Borrower4", Moneylender2.MLP2BaseDataTypes.LongDataType, (object) null);
    this.AddField("Closed", Moneylender2.MLP2BaseDataTypes.ByteType, (object) null);
    this.AddField("AccountNumber", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 50);
    this.AddField("LoanType", Moneylender2.MLP2BaseDataTypes.ByteType, (object) null);
    this.AddField("LoanStatus", Moneylender2.MLP2BaseDataTypes.ByteType, (object) null);
    this.AddField("OpenDate", Moneylender2.MLP2BaseDataTypes.DateTimeDataType, (object) null);
    this.AddField("CloseDate", Moneylender2.MLP2BaseDataTypes.DateTimeDataType, (object) null);
    this.AddField("Balance", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("PrincipalRepaid", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("InterestRepaid", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("InterestAssessed", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("LateFees", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("ThirdPartyFees", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("AllowCarryover", Moneylender2.MLP2BaseDataTypes.BooleanType, (object) null);
    this.AddField("ForceIntOnly", Moneylender2.MLP2BaseDataTypes.ByteType, (object) null);
    this.AddField("LateFeeFirst", Moneylender2.MLP2BaseDataTypes.BooleanType, (object) null);
    // Holds the raw stored value, where byte.MaxValue means "not set". Read it through the
    // GracePeriod property to get the resolved value.
    this.AddField("GracePeriod", Moneylender2.MLP2BaseDataTypes.ByteType, (object) null);
    this.AddField("SkipInt31", Moneylender2.MLP2BaseDataTypes.BooleanType, (object) null);
    this.AddField("Boolean6", Moneylender2.MLP2BaseDataTypes.BooleanType, (object) null);
    this.AddField("Boolean7", Moneylender2.MLP2BaseDataTypes.BooleanType, (object) null);
    this.AddField("Boolean8", Moneylender2.MLP2BaseDataTypes.BooleanType, (object) null);
    this.AddField("LateFeesAssessed", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("TotalDue", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("TodaysInterestAssessed", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("PointsPaid", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("ThirdPartyFeesAssessed", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("InitialRate", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("RegularPayment", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("Principal", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("SimpleInterest", Moneylender2.MLP2BaseDataTypes.BooleanType, (object) null);
    this.AddField("Balloon", Moneylender2.MLP2BaseDataTypes.BooleanType, (object) null);
    this.AddField("BalloonDate", Moneylender2.MLP2BaseDataTypes.DateTimeDataType, (object) null);
    this.AddField("BalloonAmount", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("PaymentCount", Moneylender2.MLP2BaseDataTypes.IntegerDataType, (object) null);
    this.AddField("PaymentFrequency", Moneylender2.MLP2BaseDataTypes.ByteType, (object) null);
    this.AddField("CompoundFrequency", Moneylender2.MLP2BaseDataTypes.ByteType, (object) null);
    this.AddField("AmountDue", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("AmountPastDue", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("ChargeOffAmount", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("ComputationDate", Moneylender2.MLP2BaseDataTypes.DateTimeDataType, (object) null);
    this.AddField("LateFee", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("LateFeeIsPercent", Moneylender2.MLP2BaseDataTypes.BooleanType, (object) null);
    this.AddField("FirstPayment", Moneylender2.MLP2BaseDataTypes.DateTimeDataType, (object) null);
    this.AddField("NextPayment", Moneylender2.MLP2BaseDataTypes.DateTimeDataType, (object) null);
    this.AddField("NextPaymentNumber", Moneylender2.MLP2BaseDataTypes.IntegerDataType, (object) null);
    this.AddField("MostRecentPayment", Moneylender2.MLP2BaseDataTypes.DateTimeDataType, (object) null);
    this.AddField("MaturationDate", Moneylender2.MLP2BaseDataTypes.DateTimeDataType, (object) null);
    this.AddField("FirstInterest", Moneylender2.MLP2BaseDataTypes.DateTimeDataType, (object) null);
    this.AddField("CompoundWithPayment", Moneylender2.MLP2BaseDataTypes.ByteType, (object) null);
    this.AddField("SeparateLateFees", Moneylender2.MLP2BaseDataTypes.BooleanType, (object) null);
    this.AddField("CheckNumber", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 10);
    this.AddField("CheckIssueDate", Moneylender2.MLP2BaseDataTypes.DateTimeDataType, (object) null);
    this.AddField("Notes", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 200);
    this.AddField("Collateral", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 453);
    this.AddField("PenaltyPartEnabled", Moneylender2.MLP2BaseDataTypes.BooleanType, (object) null);
    this.AddField("PenaltyPartMethod", Moneylender2.MLP2BaseDataTypes.ByteType, (object) null);
    this.AddField("PenaltyPartPercent", Moneylender2.MLP2BaseDataTypes.ByteType, (object) null);
    this.AddField("PenaltyPartVariable", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("PenaltyPartExpires", Moneylender2.MLP2BaseDataTypes.DateTimeDataType, (object) null);
    this.AddField("PenaltyFullEnabled", Moneylender2.MLP2BaseDataTypes.BooleanType, (object) null);
    this.AddField("PenaltyFullMethod", Moneylender2.MLP2BaseDataTypes.ByteType, (object) null);
    this.AddField("PenaltyFullPercent", Moneylender2.MLP2BaseDataTypes.ByteType, (object) null);
    this.AddField("PenaltyFullVariable", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("PenaltyFullExpires", Moneylender2.MLP2BaseDataTypes.DateTimeDataType, (object) null);
    this.AddField("InterestType", Moneylender2.MLP2BaseDataTypes.ByteType, (object) null);
    this.AddField("Cycle", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 2);
    this.AddField("M2SecondaryAgencyCode", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 2);
    this.AddField("M2SecondaryAgencyAccount", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 18);
    this.AddField("M2MortgageID", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 18);
    this.AddField("M2IsDeferred", Moneylender2.MLP2BaseDataTypes.BooleanType, (object) null);
    this.AddField("M2DeferredDate", Moneylender2.MLP2BaseDataTypes.DateTimeDataType, (object) null);
    this.AddField("M2PortfolioType", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 1);
    this.AddField("M2AccountType", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 2);
    this.AddField("M2PaymentReceived", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("M2OldAccountNumber", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 50);
    this.AddField("M2AccountStatusCode", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 2);
    this.AddField("M2PaymentRating", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 1);
    this.AddField("M2HistoryProfile", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 25);
    this.AddField("M2SpecialComment", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 2);
    this.AddField("M2ComplianceCondition", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 2);
    this.AddField("M2FirstDelinquency", Moneylender2.MLP2BaseDataTypes.DateTimeDataType, (object) null);
    this.AddField("M2ReportedValues", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 3);
    this.AddField("Custom1", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 50);
    this.AddField("Custom2", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 50);
  }

  /// <summary>
  /// Each date is computed directly from FirstPayment by adding (paymentNumber - 1) steps of the
  /// schedule, never by stepping from the previous date. Because of this, month-end clamping in
  /// DateAdd does not accumulate: with FirstPayment on Jan 31 and a Monthly schedule, payment 2
  /// falls on the last day of February and payment 3 on Mar 31. Payment 1 returns FirstPayment
  /// itself, 0 or less gives dates before it, and the checked arithmetic throws on overflow.
  /// </summary>
  internal DateTime PaymentDate(int paymentNumber)
  {
    // Stays default(DateTime) when PaymentFrequency holds a value that no case below matches, so
    // an unknown schedule yields DateTime.MinValue.
    DateTime dateTime = default(DateTime);
    switch ((Moneylender2.PaymentSchedules) Conversions.ToByte(this["PaymentFrequency"]))
    {
      case Moneylender2.PaymentSchedules.Anually:
        dateTime = DateAndTime.DateAdd(DateInterval.Year, (double) checked (paymentNumber - 1), Conversions.ToDate(this["FirstPayment"]));
        break;
      case Moneylender2.PaymentSchedules.Bimonthly:
        dateTime = DateAndTime.DateAdd(DateInterval.Month, (double) checked ((paymentNumber - 1) * 2), Conversions.ToDate(this["FirstPayment"]));
        break;
      case Moneylender2.PaymentSchedules.Biweekly:
        dateTime = DateAndTime.DateAdd(DateInterval.WeekOfYear, (double) checked ((paymentNumber - 1) * 2), Conversions.ToDate(this["FirstPayment"]));
        break;
      case Moneylender2.PaymentSchedules.Daily:
        dateTime = DateAndTime.DateAdd(DateInterval.Day, (double) checked (paymentNumber - 1), Conversions.ToDate(this["FirstPayment"]));
        break;
      case Moneylender2.PaymentSchedules.Monthly:
        dateTime = DateAndTime.DateAdd(DateInterval.Month, (double) checked (paymentNumber - 1), Conversions.ToDate(this["FirstPayment"]));
        break;
      case Moneylender2.PaymentSchedules.Quarterly:
        dateTime = DateAndTime.DateAdd(DateInterval.Month, (double) checked ((paymentNumber - 1) * 3), Conversions.ToDate(this["FirstPayment"]));
        break;
      case Moneylender2.PaymentSchedules.Semiannually:
        dateTime = DateAndTime.DateAdd(DateInterval.Month, (double) checked ((paymentNumber - 1) * 6), Conversions.ToDate(this["FirstPayment"]));
        break;
      case Moneylender2.PaymentSchedules.Semimonthly:
        // Two payments per month, 15 days apart: the month offset is floor((n-1)/2), and the day
        // offset is 15 when n is even. For n = 1, 2, 3 and 4 this gives FirstPayment, +15 days, +1
        // month, and +1 month plus 15 days.
        dateTime = checked (DateAndTime.DateAdd(DateInterval.Day, (double) ((paymentNumber - 1) % 2 * 15), DateAndTime.DateAdd(DateInterval.Month, Math.Floor((double) checked (paymentNumber - 1) / 2.0), Conversions.ToDate(this["FirstPayment"]))));
        break;
      case Moneylender2.PaymentSchedules.Weekly:
        dateTime = DateAndTime.DateAdd(DateInterval.WeekOfYear, (double) checked (paymentNumber - 1), Conversions.ToDate(this["FirstPayment"]));
        break;
    }
    // Drops any time of day carried by FirstPayment, so the result is midnight of the scheduled
    // day.
    dateTime = dateTime.Date;
    return dateTime;
  }

  /// <summary>
  /// Recomputed on each read from NextPayment, today's date and LoanType. The stored LoanStatus
  /// field is not read here.
  /// </summary>
  public Moneylender2.LoanStatuses Status
  {
    get
    {
      return Loan.GetStatus(Conversions.ToDate(this["NextPayment"]), DateAndTime.Today, (Moneylender2.LoanTypes) Conversions.ToByte(this["LoanType"]));
    }
  }

  /// <summary>
  /// Groups the number of days from nextPayment to asOf into 30-day steps. A negative count or a
  /// Variable loan type gives Current whatever the day count. A count of 0 to 29 gives Due, each
  /// further 30 days moves up one level, and 210 or more gives Severely_Late. Example: asOf 45 days
  /// after nextPayment gives num 45, which fails &lt; 30 and passes &lt; 60, so the result is
  /// Late_30_Days.
  /// </summary>
  public static Moneylender2.LoanStatuses GetStatus(
    DateTime nextPayment,
    DateTime asOf,
    Moneylender2.LoanTypes loanType)
  {
    Moneylender2.LoanStatuses loanStatuses;
    // DateDiff subtracts nextPayment from asOf, so an asOf earlier than the payment date gives a
    // negative count.
    int num = checked ((int) DateAndTime.DateDiff(DateInterval.Day, nextPayment, asOf, FirstDayOfWeek.Sunday, FirstWeekOfYear.Jan1));
    if (num < 0 | loanType == Moneylender2.LoanTypes.Variable)
      loanStatuses = Moneylender2.LoanStatuses.Current;
    else if (num < 30)
      loanStatuses = Moneylender2.LoanStatuses.Due;
    else if (num < 60)
      loanStatuses = Moneylender2.LoanStatuses.Late_30_Days;
    else if (num < 90)
      loanStatuses = Moneylender2.LoanStatuses.Late_60_Days;
    else if (num < 120)
      loanStatuses = Moneylender2.LoanStatuses.Late_90_Days;
    else if (num < 150)
      loanStatuses = Moneylender2.LoanStatuses.Late_120_Days;
    else if (num < 180)
      loanStatuses = Moneylender2.LoanStatuses.Late_150_Days;
    else if (num < 210)
      loanStatuses = Moneylender2.LoanStatuses.Late_180_Days;
    else
      loanStatuses = Moneylender2.LoanStatuses.Severely_Late;
    return loanStatuses;
  }

  /// <summary>
  /// Builds a new payment on every read, with its own ID 0 and LoanID set through the indexer. It
  /// is prefilled with the current AmountDue as the amount, received today and applied to the
  /// NextPayment date.
  /// </summary>
  public LoanPayment NewPayment
  {
    get
    {
      return new LoanPayment(0L, 0L)
      {
        ["LoanID"] = (object) this.ID,
        ["Amount"] = RuntimeHelpers.GetObjectValue(this["AmountDue"]),
        ["DateReceived"] = (object) DateAndTime.Today,
        ["DateApplied"] = RuntimeHelpers.GetObjectValue(this["NextPayment"])
      };
    }
  }

  /// <summary>
  /// Builds a new late fee on every read, taking its Amount from the loan's LateFee and its
  /// EffectiveDate from NextPayment. IsPercent copies LateFeeIsPercent, so the flag travels with
  /// the amount.
  /// </summary>
  public LoanLateFee NewLateFee
  {
    get
    {
      return new LoanLateFee(0L, 0L)
      {
        ["LoanID"] = (object) this.ID,
        ["Amount"] = RuntimeHelpers.GetObjectValue(this["LateFee"]),
        ["EffectiveDate"] = RuntimeHelpers.GetObjectValue(this["NextPayment"]),
        IsPercent = Conversions.ToBoolean(this["LateFeeIsPercent"])
      };
    }
  }

  /// <summary>
  /// Starts a rate entry at InitialRate whose EffectiveDate is the later of today and
  /// FirstInterest. While FirstInterest is still in the future the entry takes that date; otherwise
  /// it takes today.
  /// </summary>
  public LoanRate NewRate
  {
    get
    {
      LoanRate loanRate = new LoanRate(0L, 0L);
      loanRate["LoanID"] = (object) this.ID;
      if (DateTime.Compare(DateAndTime.Today, Conversions.ToDate(this["FirstInterest"])) >= 0)
        loanRate["EffectiveDate"] = (object) DateAndTime.Today;
      else
        loanRate["EffectiveDate"] = RuntimeHelpers.GetObjectValue(this["FirstInterest"]);
      loanRate["Rate"] = RuntimeHelpers.GetObjectValue(this["InitialRate"]);
      return loanRate;
    }
  }

  /// <summary>
  /// Returns the stored grace period unless it equals byte.MaxValue, the value the constructor
  /// writes, in which case Settings.DefaultGracePeriod is used instead. Any exception while
  /// comparing or converting the stored value also falls back to that default.
  /// </summary>
  public byte GracePeriod
  {
    get
    {
      try
      {
        return !Operators.ConditionalCompareObjectEqual(this["GracePeriod"], (object) byte.MaxValue, false) ? Conversions.ToByte(this["GracePeriod"]) : checked ((byte) Settings.DefaultGracePeriod);
      }
      catch (Exception ex)
      {
        // Records the exception in the Visual Basic Err state, then clears it before returning so
        // no stale error is left behind.
        ProjectData.SetProjectError(ex);
        // The checked cast throws if the default doesn't fit in a byte. Raised here, inside the
        // catch block, that exception reaches the caller.
        byte num = checked ((byte) Settings.DefaultGracePeriod);
        ProjectData.ClearProjectError();
        return num;
      }
    }
  }

  /// <summary>
  /// Orders loans by AccountNumber, returning 1, -1 or 0. The other object is read through
  /// late-bound indexing, so it only needs an indexer that answers "AccountNumber". The false
  /// argument selects binary rather than text comparison, which makes string order ordinal and
  /// case-sensitive: "B" sorts before "a".
  /// </summary>
  internal override int CompareWith(object other)
  {
    int num;
    if (Operators.ConditionalCompareObjectGreater(this["AccountNumber"], NewLateBinding.LateIndexGet(other, new object[1]
    {
      (object) "AccountNumber"
    }, (string[]) null), false))
      num = 1;
    else
      num = !Operators.ConditionalCompareObjectLess(this["AccountNumber"], NewLateBinding.LateIndexGet(other, new object[1]
      {
        (object) "AccountNumber"
      }, (string[]) null), false) ? 0 : -1;
    return num;
  }
}
