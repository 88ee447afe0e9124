/*
 * A customer contact record with four custom text fields, owner IDs, the customer's name and the
 * contact's date, reason, details and resolution, ordered by contact date and then by name.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Moneylender2;

public class CustomerContact : MLP2RecordBase
{

    public CustomerContact(long objectID = 0L, long parentID = 0L)
    {
        StoredObjectID = parentID;
        StoredObjectType = MLP2ObjectTypes.CustomerContact;
        InitializeFields();
    }

    public override void InitializeFields()
    {
        DefineField("Custom1", MLP2BaseDataTypes.TextDataType, 50);
        DefineField("Custom2", MLP2BaseDataTypes.TextDataType, 50);
        DefineField("Custom3", MLP2BaseDataTypes.TextDataType, 50);
        DefineField("Custom4", MLP2BaseDataTypes.TextDataType, 50);
        DefineField("BorrowerID", MLP2BaseDataTypes.LongDataType);
        DefineField("LoanID", MLP2BaseDataTypes.LongDataType);
        DefineField("UserID", MLP2BaseDataTypes.LongDataType);
        DefineField("CustomerName", MLP2BaseDataTypes.TextDataType, 50);
        DefineField("ReasonForContact", MLP2BaseDataTypes.TextDataType, 500);
        DefineField("ContactDate", MLP2BaseDataTypes.DateTimeDataType);
        DefineField("Details", MLP2BaseDataTypes.TextDataType, 500);
        DefineField("Resolution", MLP2BaseDataTypes.TextDataType, 500);
    }

    /// <summary>
    /// The other record's fields are read by late-bound indexing, so other only needs a string
    /// indexer with these keys. Dates are compared first, and only equal dates fall through to a
    /// binary, case-sensitive comparison of CustomerName, because textCompare is false. Example:
    /// two contacts on the same date named "adams" and "Baker" give 1, because lowercase letters
    /// sort after uppercase in binary order.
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
