using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Moneylender2
{
   /// <summary>
   /// Payee or contact record whose display text falls back from company to payee name to the
   /// person's full name.
   /// </summary>
   public class MLP2ThirdParty : MLP2RecordBase
    {
        /// <summary>
        /// The first parameter is never read; only objectId sets the record's id.
        /// </summary>
        public MLP2ThirdParty(long unusedId = 0L, long objectId = 0L)
        {
            StoredObjectID = objectId;
            StoredObjectType = MLP2ObjectTypes.ThirdParty;
            // The id and object type are set first, then the field list is built.
            InitializeFields();
        }

        public override void InitializeFields()
        {
            // The third argument is each text field's maximum length, e.g. 50 characters for
            // FirstName and 500 for Notes.
            DefineField("FirstName", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(50));
            DefineField("MiddleName", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(50));
            DefineField("LastName", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(50));
            DefineField("Company", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(150));
            DefineField("PayableTo", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(150));
            DefineField("DayPhone", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(50));
            DefineField("EveningPhone", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(50));
            DefineField("OtherPhone", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(50));
            DefineField("Fax", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(50));
            DefineField("EmailAddress", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(50));
            DefineField("PhysicalAddress", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(80));
            DefineField("PhysicalAddress2", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(50));
            DefineField("PhysicalCity", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(80));
            DefineField("PhysicalState", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(50));
            DefineField("PhysicalCountry", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(50));
            DefineField("PhysicalPostalCode", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(30));
            DefineField("MailingAddress", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(80));
            DefineField("MailingAddress2", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(50));
            DefineField("MailingCity", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(80));
            DefineField("MailingState", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(50));
            DefineField("MailingCountry", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(50));
            DefineField("MailingPostalCode", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(30));
            DefineField("Notes", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(500));
            DefineField("Custom1", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(50));
            DefineField("Custom2", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(50));
            DefineField("Custom3", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(50));
            DefineField("Custom4", MLP2BaseDataTypes.TextDataType, (object)Conversions.ToInteger(50));
        }

        /// <summary>
        /// Orders records by their display text from ToString, so sorting lists them by company,
        /// payee or person name.
        /// </summary>
        internal override int CompareWith(object other)
        {
            int result;

            // The comparison is binary and case-sensitive, so "acme" sorts after "Zenith".
            if (Operators.CompareString(ToString(), Convert.ToString(other), false) > 0)
            {
                result = 1;
            }

            else if (Operators.CompareString(ToString(), Convert.ToString(other), false) < 0)
            {
                result = -1;
            }

            else
            {
                result = 0;
            }

            return result;
        }

        public override string ToString()
        {
            string result = "";
            string firstName = Conversions.ToString(this["FirstName"]);
            string middleName = Conversions.ToString(this["MiddleName"]);
            string lastName = Conversions.ToString(this["LastName"]);
            string company = Conversions.ToString(this["Company"]);
            string payableTo = Conversions.ToString(this["PayableTo"]);

            // Company wins whenever it is non-empty, even if a person's name is also filled in.
            if (company.Length > 0)
            {
                result = company;
            }

            else if (payableTo.Length > 0)
            {
                result = payableTo;
            }

            else
            {
                // Empty name parts leave doubled spaces inside the result; Trim only strips the
                // ends, so "Ann" with no middle name gives "Ann  Lee".
                result = firstName + " " + middleName + " " + lastName;
            }

            return result.Trim();
        }
    }
}
