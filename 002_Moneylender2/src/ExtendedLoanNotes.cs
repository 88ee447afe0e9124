using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Moneylender2;

/// <summary>
/// Holds the free-text notes for one loan. Note0 allows 5000 characters, Note1 to Note4 allow 500,
/// and Note5 to Note9 allow 50.
/// </summary>
public class ExtendedLoanNotes : QCJNSZPHHBDPKZDMXVZS
{
    public ExtendedLoanNotes(long objectID = 0L, long parentID = 0L)
    {
        MKXNPBBNSSWKHDWBQGDH = parentID;
        CSPBZQKJWKKRSTVWZFLL = MLP2ObjectTypes.ExtendedLoanNotes;
        InitializeFields();

    }

    public override void InitializeFields()
    {
        WDNFGQDGNFJSNWJFBSMT("LoanID", MLP2BaseDataTypes.LongDataType);
        WDNFGQDGNFJSNWJFBSMT("Note0", MLP2BaseDataTypes.TextDataType, 5000);
        WDNFGQDGNFJSNWJFBSMT("Note1", MLP2BaseDataTypes.TextDataType, 500);
        WDNFGQDGNFJSNWJFBSMT("Note2", MLP2BaseDataTypes.TextDataType, 500);
        WDNFGQDGNFJSNWJFBSMT("Note3", MLP2BaseDataTypes.TextDataType, 500);
        WDNFGQDGNFJSNWJFBSMT("Note4", MLP2BaseDataTypes.TextDataType, 500);
        WDNFGQDGNFJSNWJFBSMT("Note5", MLP2BaseDataTypes.TextDataType, 50);
        WDNFGQDGNFJSNWJFBSMT("Note6", MLP2BaseDataTypes.TextDataType, 50);
        WDNFGQDGNFJSNWJFBSMT("Note7", MLP2BaseDataTypes.TextDataType, 50);
        WDNFGQDGNFJSNWJFBSMT("Note8", MLP2BaseDataTypes.TextDataType, 50);
        WDNFGQDGNFJSNWJFBSMT("Note9", MLP2BaseDataTypes.TextDataType, 50);
    }

    /// <summary>
    /// Every pair compares as equal, so sorting leaves these records in no defined order.
    /// </summary>
    internal override int CompareWith(object other)
    {
        int Returning = 0;
        return Returning;
    }
}
