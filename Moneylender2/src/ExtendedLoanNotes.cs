/*
 * A record of ten note text fields tied to a loan; Note0 holds up to 5000 characters, Note1 to
 * Note4 up to 500 each and Note5 to Note9 up to 50 each.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Moneylender2;

public class ExtendedLoanNotes : MLP2RecordBase
{
    public ExtendedLoanNotes(long objectID = 0L, long parentID = 0L)
    {
        StoredObjectID = parentID;
        StoredObjectType = MLP2ObjectTypes.ExtendedLoanNotes;
        InitializeFields();

    }

    public override void InitializeFields()
    {
        DefineField("LoanID", MLP2BaseDataTypes.LongDataType);
        DefineField("Note0", MLP2BaseDataTypes.TextDataType, 5000);
        DefineField("Note1", MLP2BaseDataTypes.TextDataType, 500);
        DefineField("Note2", MLP2BaseDataTypes.TextDataType, 500);
        DefineField("Note3", MLP2BaseDataTypes.TextDataType, 500);
        DefineField("Note4", MLP2BaseDataTypes.TextDataType, 500);
        DefineField("Note5", MLP2BaseDataTypes.TextDataType, 50);
        DefineField("Note6", MLP2BaseDataTypes.TextDataType, 50);
        DefineField("Note7", MLP2BaseDataTypes.TextDataType, 50);
        DefineField("Note8", MLP2BaseDataTypes.TextDataType, 50);
        DefineField("Note9", MLP2BaseDataTypes.TextDataType, 50);
    }

    /// <summary>
    /// Always returns 0, so all such records compare equal and a sort imposes no order among them.
    /// </summary>
    internal override int CompareWith(object other)
    {
        int Returning = 0;
        return Returning;
    }
}
