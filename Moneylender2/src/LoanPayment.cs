/*
 * Defines a payment record as named, typed fields on MLP2Object, tagged with the Payment object
 * type and registered at construction. CompareWith orders payments by the date part of
 * DateApplied, then by the date part of DateReceived, then by Amount.
 */
using System;
using Microsoft.VisualBasic.CompilerServices;

public class LoanPayment : MLP2Object
{
  /// <summary>
  /// Sets the record ID and object type, then registers the fields so the indexer can address them.
  /// </summary>
  public LoanPayment(long loanId = 0L, long id = 0L)
  {
    this.ID = id;
    this.ObjectType = Moneylender2.MLP2ObjectTypes.Payment;
    this.InitializeFields();
  }

  /// <summary>
  /// Registers the payment's fields. Text fields pass a number as the third argument and the others
  /// pass null. These names are the keys that Loan.NewPayment and CompareWith look up, so renaming
  /// one here means renaming it there too.
  /// </summary>
  public override void InitializeFields()
  {
    this.AddField("LoanID", Moneylender2.MLP2BaseDataTypes.LongDataType, (object) null);
    this.AddField("Amount", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("DateApplied", Moneylender2.MLP2BaseDataTypes.DateTimeDataType, (object) null);
    this.AddField("DateReceived", Moneylender2.MLP2BaseDataTypes.DateTimeDataType, (object) null);
    this.AddField("PrincipalOnly", Moneylender2.MLP2BaseDataTypes.ByteType, (object) null);
    this.AddField("LateFeeCharged", Moneylender2.MLP2BaseDataTypes.BooleanType, (object) null);
    this.AddField("LateFeeAmount", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("Number", Moneylender2.MLP2BaseDataTypes.IntegerDataType, (object) null);
    this.AddField("Description", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 49);
    this.AddField("LateFeeWaived", Moneylender2.MLP2BaseDataTypes.BooleanType, (object) null);
    this.AddField("Principal", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("Interest", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("ThirdParty", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("FeesRepaid", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("Rate", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("Balance", Moneylender2.MLP2BaseDataTypes.DoubleDataType, (object) null);
    this.AddField("Custom1", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 50);
    this.AddField("Custom2", Moneylender2.MLP2BaseDataTypes.TextDataType, (object) 50);
  }

  /// <summary>
  /// Compares by DateApplied, then DateReceived, then Amount, moving to the next key only when the
  /// previous one ties, and returns 1, -1 or 0. Each date is reduced to its late-bound Date
  /// property, so time of day is ignored. Two payments applied on the same day at different hours
  /// tie on DateApplied and fall through to DateReceived. Example: with equal DateApplied, one
  /// received on the 1st and the other on the 3rd, the first compares as -1.
  /// </summary>
  internal override int CompareWith(object other)
  {
    int num;
    // The other payment is read through late-bound indexing, so it only needs an indexer that
    // answers these field names.
    if (Operators.ConditionalCompareObjectGreater(NewLateBinding.LateGet(this["DateApplied"], (Type) null, "Date", new object[0], (string[]) null, (Type[]) null, (bool[]) null), NewLateBinding.LateGet(NewLateBinding.LateIndexGet(other, new object[1]
    {
      (object) "DateApplied"
    }, (string[]) null), (Type) null, "Date", new object[0], (string[]) null, (Type[]) null, (bool[]) null), false))
      num = 1;
    else if (Operators.ConditionalCompareObjectLess(NewLateBinding.LateGet(this["DateApplied"], (Type) null, "Date", new object[0], (string[]) null, (Type[]) null, (bool[]) null), NewLateBinding.LateGet(NewLateBinding.LateIndexGet(other, new object[1]
    {
      (object) "DateApplied"
    }, (string[]) null), (Type) null, "Date", new object[0], (string[]) null, (Type[]) null, (bool[]) null), false))
      num = -1;
    else if (Operators.ConditionalCompareObjectGreater(NewLateBinding.LateGet(this["DateReceived"], (Type) null, "Date", new object[0], (string[]) null, (Type[]) null, (bool[]) null), NewLateBinding.LateGet(NewLateBinding.LateIndexGet(other, new object[1]
    {
      (object) "DateReceived"
    }, (string[]) null), (Type) null, "Date", new object[0], (string[]) null, (Type[]) null, (bool[]) null), false))
      num = 1;
    else if (Operators.ConditionalCompareObjectLess(NewLateBinding.LateGet(this["DateReceived"], (Type) null, "Date", new object[0], (string[]) null, (Type[]) null, (bool[]) null), NewLateBinding.LateGet(NewLateBinding.LateIndexGet(other, new object[1]
    {
      (object) "DateReceived"
    }, (string[]) null), (Type) null, "Date", new object[0], (string[]) null, (Type[]) null, (bool[]) null), false))
      num = -1;
    else if (Operators.ConditionalCompareObjectGreater(this["Amount"], NewLateBinding.LateIndexGet(other, new object[1]
    {
      (object) "Amount"
    }, (string[]) null), false))
      num = 1;
    else
      num = !Operators.ConditionalCompareObjectLess(this["Amount"], NewLateBinding.LateIndexGet(other, new object[1]
      {
        (object) "Amount"
      }, (string[]) null), false) ? 0 : -1;
    return num;
  }
}
