/*
 * Models a payment record whose fields are LoanID, EffectiveDate, Amount, Custom1 and
 * ForceIntOnly. Payments order by EffectiveDate and then by Amount. The other record is read
 * late-bound through its string indexer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Moneylender2
{ 
    public class MLP2RegularPayment : MLP2RecordBase
    {
        /// <summary>
        /// The first parameter is ignored, and objectId becomes StoredObjectID.
        /// </summary>
        public MLP2RegularPayment(long unusedId = 0L, long objectId = 0L)
        {
            StoredObjectID = objectId;
            StoredObjectType = MLP2ObjectTypes.RegularPayment;
            InitializeFields();
        }

        internal override int CompareWith(object other)
        {
            int result;
            DateTime otherDate = Conversions.ToDate(NewLateBinding.LateIndexGet(other, new object[]
            {
                "EffectiveDate"
            }, null));

            if (Operators.ConditionalCompareObjectGreater(this["EffectiveDate"], otherDate, false))
            {
                result = 1;
            }

            else if (Operators.ConditionalCompareObjectLess(this["EffectiveDate"], otherDate, false))
            {
                result = -1;
            }

            else
            {
                // With equal dates, Amount decides the order: 100 against 250 gives a negative
                // result.
                object[] arguments = new object[]
                {
                    NewLateBinding.LateIndexGet(other, new object[]
                    {
                        "Amount"
                    }, null)
                };
                bool[] copyBack = new bool[]
                {
                    true
                };

                object compared = NewLateBinding.LateGet(this["Amount"], null, "CompareTo", arguments, null, null, copyBack);

                // The binder sets this flag when the argument was passed by reference, and the
                // possibly changed value is then written back into the other record's Amount.
                if (copyBack[0])
                {
                    NewLateBinding.LateIndexSetComplex(other, new object[]
                    {
                        "Amount",
                        arguments[0]
                    }, null, true, false);
                }

                result = Conversions.ToInteger(compared);
            }

            return result;
        }

        public override void InitializeFields()
        {
            DefineField("LoanID", MLP2BaseDataTypes.LongDataType, null);
            DefineField("EffectiveDate", MLP2BaseDataTypes.DateTimeDataType, null);
            DefineField("Amount", MLP2BaseDataTypes.DoubleDataType, null);
            // Custom1 is the only field here given a third argument, 49, and the other fields pass
            // null.
            DefineField("Custom1", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(49));
            DefineField("ForceIntOnly", MLP2BaseDataTypes.ByteType, null);
        }
    }
}
