/*
 * Defines a fee charged on a loan, with an amount, the date charged, an account number, a split
 * flag and description, and four free text fields. Fees are ordered by date charged and then by
 * amount.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Moneylender2;

public class AdditionalFee : LoanObject
{
	public AdditionalFee(long parentId = 0L, long id = 0L)
	{
		objectId = id;
		objectType = MLP2ObjectTypes.AdditionalFee;
		// The fields must be defined before any value is read or written through the name indexer,
		// because each lookup goes by these names.
		InitializeFields();
	}

	public override void InitializeFields()
	{
		AddField("ThirdPartyID", MLP2BaseDataTypes.LongDataType);
		AddField("LoanID", MLP2BaseDataTypes.LongDataType);
		AddField("Amount", MLP2BaseDataTypes.DoubleDataType);
		AddField("DateCharged", MLP2BaseDataTypes.DateTimeDataType);
		AddField("AccountNumber", MLP2BaseDataTypes.TextDataType, 50);
		AddField("Separate", MLP2BaseDataTypes.BooleanType);
		AddField("SplitDescription", MLP2BaseDataTypes.TextDataType, 40);
		AddField("Custom1", MLP2BaseDataTypes.TextDataType, 50);
		AddField("Custom2", MLP2BaseDataTypes.TextDataType, 50);
		AddField("Custom3", MLP2BaseDataTypes.TextDataType, 50);
		AddField("Custom4", MLP2BaseDataTypes.TextDataType, 50);
	}

	internal override int CompareWith(object other)
	{
		int result;
		// Fees sort by DateCharged first. The other object is read through a late-bound string
		// indexer, so it must offer one with these names. Amount decides only when the dates are
		// neither greater nor less, and a fee equal on both gives 0.
		if (Operators.ConditionalCompareObjectGreater(RuntimeHelpers.GetObjectValue(this["DateCharged"]), NewLateBinding.LateIndexGet(other, new object[1] { "DateCharged" }, null), TextCompare: false))
		{
			result = 1;
		}
		else if (Operators.ConditionalCompareObjectLess(RuntimeHelpers.GetObjectValue(this["DateCharged"]), NewLateBinding.LateIndexGet(other, new object[1] { "DateCharged" }, null), TextCompare: false))
		{
			result = -1;
		}
		else if (Operators.ConditionalCompareObjectGreater(RuntimeHelpers.GetObjectValue(this["Amount"]), NewLateBinding.LateIndexGet(other, new object[1] { "Amount" }, null), TextCompare: false))
		{
			result = 1;
		}
		else if (Operators.ConditionalCompareObjectLess(RuntimeHelpers.GetObjectValue(this["Amount"]), NewLateBinding.LateIndexGet(other, new object[1] { "Amount" }, null), TextCompare: false))
		{
			result = -1;
		}
		else
		{
			result = 0;
		}
		return result;
	}
}
