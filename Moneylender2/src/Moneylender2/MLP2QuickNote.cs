/*
 * Models a note record whose fields are LoanID, TemplateID, NoteDate, ShortDesc, Field1 and
 * Field2. Notes order by NoteDate and, on equal dates, by ShortDesc. ReadIfDatedWithin reads a
 * record from a binary stream only as far as its NoteDate so it can be tested against a date
 * window. DecodeNoteText expands a packed string of values and template into plain text.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Moneylender2
{
    public class MLP2QuickNote : MLP2RecordBase
    {
        public MLP2QuickNote()
        {
            StoredObjectType = MLP2ObjectTypes.QuickNote;
            InitializeFields();
        }

        /// <summary>
        /// The other record is read late-bound through its string indexer, so it must expose
        /// NoteDate and ShortDesc fields.
        /// </summary>
        internal override int CompareWith(object other)
        {
            int result;

            if (Conversions.ToBoolean(Operators.ConditionalCompareObjectEqual(this["NoteDate"], NewLateBinding.LateIndexGet(other, new object[]
            {
                "NoteDate"
            }, null), false)))
            {
                // Equal dates fall back to a string comparison of ShortDesc, so two notes on the
                // same date order by description.
                result = Conversions.ToString(this["ShortDesc"]).CompareTo(RuntimeHelpers.GetObjectValue(NewLateBinding.LateIndexGet(other, new object[]
                {
                    "ShortDesc"
                }, null)));
            }

            else
            {
                result = Conversions.ToDate(this["NoteDate"]).CompareTo(RuntimeHelpers.GetObjectValue(NewLateBinding.LateIndexGet(other, new object[]
                {
                    "NoteDate"
                }, null)));
            }

            return result;
        }

        public override void InitializeFields()
        {
            DefineField("LoanID", MLP2BaseDataTypes.LongDataType, null);
            DefineField("TemplateID", MLP2BaseDataTypes.LongDataType, null);
            DefineField("NoteDate", MLP2BaseDataTypes.DateTimeDataType, null);
            DefineField("ShortDesc", MLP2BaseDataTypes.TextDataType, (object)50);
            DefineField("Field1", MLP2BaseDataTypes.TextDataType, (object)3000);
            DefineField("Field2", MLP2BaseDataTypes.TextDataType, (object)500);
        }

        public bool ReadIfDatedWithin(BinaryReader reader, DateTime startDate, DateTime endDate)
        {
            // The header is read in a fixed order (Int64 ID, type byte, marked flag) before any
            // field.
            StoredObjectID = reader.ReadInt64();
            StoredObjectType = (MLP2ObjectTypes)reader.ReadByte();
            IsMarked = reader.ReadBoolean();

            bool result;

            lock (FieldCollection)
            {
                IEnumerator enumerator = FieldCollection.GetEnumerator();
                enumerator.Reset();

                while (enumerator.MoveNext())
                {
                    MLP2Field field = (MLP2Field)enumerator.Current;
                    // Fields are read one by one in collection order, and reading stops right
                    // after NoteDate, so the reader is left partway through the record.
                    field.ReadFieldFrom(reader, false);

                    if (Operators.CompareString(field.Name, "NoteDate", false) == 0)
                    {
                        // The window is open at the start and closed at the end: a note dated
                        // exactly startDate returns false, one dated exactly endDate returns true.
                        if (Conversions.ToBoolean(Operators.NotObject(Operators.AndObject(Operators.CompareObjectGreater(field.Value, startDate, false), Operators.CompareObjectLessEqual(field.Value, endDate, false)))))
                        {
                            result = false;
                            return result;
                        }

                        result = true;
                        return result;
                    }
                }
            }

            // This is reached only when no field named NoteDate exists, after every field has been
            // read.
            result = false;

            return result;
        }

        /// <summary>
        /// The input is values joined by "%3", then "%4", then a template. For "x%3y%4Hi %A and
        /// %B", %B becomes y and then %A becomes x, giving "Hi x and y".
        /// </summary>
        public static string DecodeNoteText(string encoded)
        {
            string result;
            try
            {
                string[] parts = Strings.Split(encoded, "%4", -1, CompareMethod.Binary);
                string[] values = Strings.Split(parts[0], "%3", -1, CompareMethod.Binary);
                string decoded = parts[1];

                int num = Information.UBound(values, 1);
                // Values are substituted from the last index down to zero, with index n filling
                // the placeholder "%" followed by the letter Chr(65 + n).
                while (num >= 0)
                {
                    // An empty value is skipped, so its placeholder stays in the text unchanged.
                    if (Strings.Len(values[num]) > 0)
                    {
                        decoded = Strings.Replace(decoded, "%" + Conversions.ToString(Strings.Chr(65 + num)), Strings.Replace(values[num], "%0", "%", 1, -1, CompareMethod.Binary), 1, -1, CompareMethod.Binary);
                    }
                    num += -1;
                }

                result = decoded;
            }
            catch (Exception ex)
            {
                // Any failure, such as input without "%4" leaving parts[1] out of range, makes the
                // result an empty string.
                ProjectData.SetProjectError(ex);
                result = "";
                ProjectData.ClearProjectError();
            }

            return result;
        }
    }
}
