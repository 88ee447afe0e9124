using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Moneylender2;

/// <summary>
/// Record of one contact with a customer, owned by the parent whose ID is passed in. The objectID
/// argument is not used in this constructor.
/// </summary>
public class CustomerContact : QCJNSZPHHBDPKZDMXVZS
{

    public CustomerContact(long objectID = 0L, long parentID = 0L)
    {
        MKXNPBBNSSWKHDWBQGDH = parentID;
        CSPBZQKJWKKRSTVWZFLL = MLP2ObjectTypes.CustomerContact;
        InitializeFields();
    }

    public override void InitializeFields()
    {
        WDNFGQDGNFJSNWJFBSMT("Custom1", MLP2BaseDataTypes.TextDataType, 50);
        WDNFGQDGNFJSNWJFBSMT("Custom2", MLP2BaseDataTypes.TextDataType, 50);
        WDNFGQDGNFJSNWJFBSMT("Custom3", MLP2BaseDataTypes.TextDataType, 50);
        WDNFGQDGNFJSNWJFBSMT("Custom4", MLP2BaseDataTypes.TextDataType, 50);
        WDNFGQDGNFJSNWJFBSMT("BorrowerID", MLP2BaseDataTypes.LongDataType);
        WDNFGQDGNFJSNWJFBSMT("LoanID", MLP2BaseDataTypes.LongDataType);
        WDNFGQDGNFJSNWJFBSMT("UserID", MLP2BaseDataTypes.LongDataType);
        WDNFGQDGNFJSNWJFBSMT("CustomerName", MLP2BaseDataTypes.TextDataType, 50);
        WDNFGQDGNFJSNWJFBSMT("ReasonForContact", MLP2BaseDataTypes.TextDataType, 500);
        WDNFGQDGNFJSNWJFBSMT("ContactDate", MLP2BaseDataTypes.DateTimeDataType);
        WDNFGQDGNFJSNWJFBSMT("Details", MLP2BaseDataTypes.TextDataType, 500);
        WDNFGQDGNFJSNWJFBSMT("Resolution", MLP2BaseDataTypes.TextDataType, 500);
    }

    /// <summary>
    /// Sorts by ContactDate and then by CustomerName. The other object's fields are read through
    /// late-bound indexing, so it only needs a string indexer. The comparison uses the Visual Basic
    /// object comparison operators with binary text comparison, so names are compared
    /// case-sensitively.
    /// </summary>
    internal override int CompareWith(object other)
    {
    int Returning;

        if (Operators.ConditionalCompareObjectGreater(this["ContactDate"], NewLateBinding.LateIndexGet(other, new object[] { "ContactDate" }, null), false))
            Returning = 1;
        else if (Operators.ConditionalCompareObjectLess(this["ContactDate"], NewLateBinding.LateIndexGet(other, new object[] { "ContactDate" }, null), false))
            Returning = -1;
        else if (Operators.ConditionalCompareObjectGreater(this["CustomerName"], NewLateBinding.LateIndexGet(other, new object[] { "CustomerName" }, null), false))
            Returning = 1;
        else if (Operators.ConditionalCompareObjectLess(this["CustomerName"], NewLateBinding.LateIndexGet(other, new object[] { "CustomerName" }, null), false))
            Returning = -1;
        else
            Returning = 0;

        return Returning;
    }
}
