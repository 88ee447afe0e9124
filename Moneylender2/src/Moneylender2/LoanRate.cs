/*
 * Models an interest rate that applies to a loan from a given date, with the loan ID, effective
 * date, rate value and two text fields of up to 50 characters. Rates order by effective date
 * first, then by rate value, using Visual Basic late-bound comparisons.
 */
using Microsoft.VisualBasic.CompilerServices;

namespace Moneylender2
{
    public class LoanRate : MLP2DataObject
    {
        public LoanRate(long rateId = 0L, long loanId = 0L)
        {
            // The loan ID becomes the parent link of this rate.
            ParentID = loanId;
            ObjectType = MLP2ObjectTypes.Rate;
            InitializeFields();
        }

        public override void InitializeFields()
        {
            AddField("LoanID", MLP2BaseDataTypes.LongDataType);
            AddField("EffectiveDate", MLP2BaseDataTypes.DateTimeDataType);
            AddField("Rate", MLP2BaseDataTypes.DoubleDataType);
            AddField("Custom1", MLP2BaseDataTypes.TextDataType, 50);
            AddField("Custom2", MLP2BaseDataTypes.TextDataType, 50);
        }

        internal override int CompareWith(object other)
        {
            int compareWith;
            // Both values are read through the other object's string indexer at run time, so it
            // only has to expose these field names.
            object otherDate = NewLateBinding.LateIndexGet(other, new object[] { "EffectiveDate" }, null);
            object otherRate = NewLateBinding.LateIndexGet(other, new object[] { "Rate" }, null);
            // first compare dates
            if (Operators.ConditionalCompareObjectGreater(this["EffectiveDate"], otherDate, false))
            {
                compareWith = 1;
            }
            else if (Operators.ConditionalCompareObjectLess(this["EffectiveDate"], otherDate, false))
            {
                compareWith = -1;
            }
            // dates equal, compare rate values
            else if (Operators.ConditionalCompareObjectGreater(this["Rate"], otherRate, false))
            {
                // Example: two rates dated the same day, 5.0 against 4.5, give 1.
                compareWith = 1;
            }
            else if (Operators.ConditionalCompareObjectLess(this["Rate"], otherRate, false))
            {
                compareWith = -1;
            }
            else
            {
                // Zero only when both date and rate compare equal.
                compareWith = 0;
            }
            return compareWith;
        }
    }
}
