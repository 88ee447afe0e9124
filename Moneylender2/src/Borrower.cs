/*
 * Holds a borrower record: names, company, identification, contact details, physical, mailing and
 * employer addresses, card details, custom fields, notes, a picture and a set of short codes
 * prefixed M2. A new borrower starts with M2ConsumerTransactionType "1" and IsSSN true.
 * AddTransactionChange moves that code forward as the letters N, A and S are reported. Borrowers
 * sort and display by the text ToString returns, so two borrowers with the same company or the
 * same full name compare as equal.
 */
using System.Drawing;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic.CompilerServices;
using Moneylender2;

namespace Moneylender2.Records;

public class Borrower : LoanObject
{
	public Borrower(long parentId = 0L, long id = 0L)
	{
		objectId = id;
		objectType = MLP2ObjectTypes.Borrower;
		InitializeFields();
		// These defaults are set after InitializeFields because the indexer finds each field by
		// name and would fail before the field exists.
		this["M2ConsumerTransactionType"] = "1";
		this["IsSSN"] = true;
	}

	/// <summary>
	/// The order of these calls is the order in which the base class's WriteTo and ReadFrom handle
	/// the fields, so reordering them changes the binary record.
	/// </summary>
	public override void InitializeFields()
	{
		AddField("FirstName", MLP2BaseDataTypes.TextDataType, 50);
		AddField("MiddleName", MLP2BaseDataTypes.TextDataType, 50);
		AddField("LastName", MLP2BaseDataTypes.TextDataType, 50);
		AddField("Company", MLP2BaseDataTypes.TextDataType, 150);
		AddField("SSN", MLP2BaseDataTypes.TextDataType, 15);
		AddField("EmailAddress", MLP2BaseDataTypes.TextDataType, 50);
		AddField("DayPhone", MLP2BaseDataTypes.TextDataType, 50);
		AddField("EveningPhone", MLP2BaseDataTypes.TextDataType, 50);
		AddField("OtherPhone", MLP2BaseDataTypes.TextDataType, 50);
		AddField("Fax", MLP2BaseDataTypes.TextDataType, 50);
		AddField("PhysicalAddress", MLP2BaseDataTypes.TextDataType, 80);
		AddField("PhysicalAddress2", MLP2BaseDataTypes.TextDataType, 50);
		AddField("PhysicalCity", MLP2BaseDataTypes.TextDataType, 80);
		AddField("PhysicalState", MLP2BaseDataTypes.TextDataType, 50);
		AddField("PhysicalCountry", MLP2BaseDataTypes.TextDataType, 50);
		AddField("PhysicalPostalCode", MLP2BaseDataTypes.TextDataType, 30);
		AddField("MailingAddress", MLP2BaseDataTypes.TextDataType, 80);
		AddField("MailingAddress2", MLP2BaseDataTypes.TextDataType, 50);
		AddField("MailingCity", MLP2BaseDataTypes.TextDataType, 80);
		AddField("MailingState", MLP2BaseDataTypes.TextDataType, 50);
		AddField("MailingCountry", MLP2BaseDataTypes.TextDataType, 50);
		AddField("MailingPostalCode", MLP2BaseDataTypes.TextDataType, 30);
		AddField("CreditScore", MLP2BaseDataTypes.IntegerDataType);
		AddField("CCNumber", MLP2BaseDataTypes.TextDataType, 16);
		AddField("CCExpiration", MLP2BaseDataTypes.TextDataType, 6);
		AddField("CCSecurity", MLP2BaseDataTypes.TextDataType, 4);
		AddField("CCName", MLP2BaseDataTypes.TextDataType, 50);
		AddField("Custom1", MLP2BaseDataTypes.TextDataType, 50);
		AddField("Custom2", MLP2BaseDataTypes.TextDataType, 50);
		AddField("Custom3", MLP2BaseDataTypes.TextDataType, 50);
		AddField("Custom4", MLP2BaseDataTypes.TextDataType, 50);
		AddField("Notes", MLP2BaseDataTypes.TextDataType, 500);
		AddField("M2ConsumerTransactionType", MLP2BaseDataTypes.TextDataType, 1);
		AddField("M2ECOACode", MLP2BaseDataTypes.TextDataType, 1);
		AddField("M2ConsumerInformationIndicator", MLP2BaseDataTypes.TextDataType, 2);
		AddField("M2CountryCode", MLP2BaseDataTypes.TextDataType, 2);
		AddField("M2StateCode", MLP2BaseDataTypes.TextDataType, 2);
		AddField("M2AddressIndicator", MLP2BaseDataTypes.TextDataType, 1);
		AddField("M2ResidenceCode", MLP2BaseDataTypes.TextDataType, 1);
		AddField("EmployerName", MLP2BaseDataTypes.TextDataType, 30);
		AddField("EmployerAddress", MLP2BaseDataTypes.TextDataType, 80);
		AddField("EmployerAddress2", MLP2BaseDataTypes.TextDataType, 50);
		AddField("EmployerCity", MLP2BaseDataTypes.TextDataType, 80);
		AddField("EmployerState", MLP2BaseDataTypes.TextDataType, 50);
		AddField("EmployerStateCode", MLP2BaseDataTypes.TextDataType, 2);
		AddField("EmployerPostalCode", MLP2BaseDataTypes.TextDataType, 30);
		AddField("EmployerCountry", MLP2BaseDataTypes.TextDataType, 50);
		AddField("EmployerCountryCode", MLP2BaseDataTypes.TextDataType, 2);
		AddField("Occupation", MLP2BaseDataTypes.TextDataType, 18);
		AddField("IsSSN", MLP2BaseDataTypes.BooleanType);
		AddField("DOB", MLP2BaseDataTypes.DateTimeDataType);
		// The picture is the only field given a Size rather than a length, here 80 by 80.
		AddField("Picture", MLP2BaseDataTypes.ImageType, new Size(80, 80));
	}

	/// <summary>
	/// Each code stands for the set of letters already reported: 1 none, 2 N, 3 A, 5 S, 6 N and A,
	/// 8 N and S, 9 A and S, and A all three. The code is unchanged when the letter is already in
	/// the set, when the character is anything other than N, A or S, or when the current code is
	/// none of these. For example, starting at 1, N gives 2, then A gives 6, then S gives A.
	/// </summary>
	public void AddTransactionChange(char change)
	{
		// The code is read once here, so each branch below tests the value from before this call
		// and at most one change is applied.
		object obj = this["M2ConsumerTransactionType"];
		if (Operators.ConditionalCompareObjectEqual(RuntimeHelpers.GetObjectValue(obj), "1", TextCompare: false))
		{
			switch (Conversions.ToString(change))
			{
			default:
				return;
			case "N":
				this["M2ConsumerTransactionType"] = "2";
				return;
			case "A":
				this["M2ConsumerTransactionType"] = "3";
				return;
			case "S":
				this["M2ConsumerTransactionType"] = "5";
				return;
			}
		}
		if (Operators.ConditionalCompareObjectEqual(RuntimeHelpers.GetObjectValue(obj), "2", TextCompare: false))
		{
			switch (Conversions.ToString(change))
			{
			default:
				return;
			case "A":
				this["M2ConsumerTransactionType"] = "6";
				return;
			case "S":
				this["M2ConsumerTransactionType"] = "8";
				return;
			}
		}
		if (Operators.ConditionalCompareObjectEqual(RuntimeHelpers.GetObjectValue(obj), "3", TextCompare: false))
		{
			switch (Conversions.ToString(change))
			{
			default:
				return;
			case "N":
				this["M2ConsumerTransactionType"] = "6";
				return;
			case "S":
				this["M2ConsumerTransactionType"] = "9";
				return;
			}
		}
		if (Operators.ConditionalCompareObjectEqual(RuntimeHelpers.GetObjectValue(obj), "5", TextCompare: false))
		{
			switch (Conversions.ToString(change))
			{
			default:
				return;
			case "N":
				this["M2ConsumerTransactionType"] = "8";
				return;
			case "A":
				this["M2ConsumerTransactionType"] = "9";
				return;
			}
		}
		// From a code that already holds two letters, only the missing third letter moves it to A.
		if (Operators.ConditionalCompareObjectEqual(RuntimeHelpers.GetObjectValue(obj), "6", TextCompare: false))
		{
			if (Operators.CompareString(Conversions.ToString(change), "S", TextCompare: false) == 0)
			{
				this["M2ConsumerTransactionType"] = "A";
			}
		}
		else if (Operators.ConditionalCompareObjectEqual(RuntimeHelpers.GetObjectValue(obj), "8", TextCompare: false))
		{
			if (Operators.CompareString(Conversions.ToString(change), "N", TextCompare: false) == 0)
			{
				this["M2ConsumerTransactionType"] = "A";
			}
		}
		else if (Operators.ConditionalCompareObjectEqual(RuntimeHelpers.GetObjectValue(obj), "9", TextCompare: false) && Operators.CompareString(Conversions.ToString(change), "A", TextCompare: false) == 0)
		{
			this["M2ConsumerTransactionType"] = "A";
		}
	}

	internal override int CompareWith(object other)
	{
		int result;
		// The other object is turned to text with Convert.ToString, which for a borrower calls the
		// ToString override below. The comparison is binary, so case matters and "acme" sorts
		// after "Zeta".
		if (Operators.CompareString(ToString(), System.Convert.ToString(other), TextCompare: false) > 0)
		{
			result = 1;
		}
		else if (Operators.CompareString(ToString(), System.Convert.ToString(other), TextCompare: false) < 0)
		{
			result = -1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// The company, or else the full name, as borrowers are sorted and shown.
	/// </summary>
	public override string ToString()
	{
		string company = Conversions.ToString(this["Company"]);
		if (company.Length > 0)
		{
			return company;
		}
		// Trim removes only outer spaces, so an empty middle name leaves two inner spaces: Ann,
		// empty, Lee gives "Ann  Lee".
		return (Conversions.ToString(this["FirstName"]) + " " + Conversions.ToString(this["MiddleName"]) + " " + Conversions.ToString(this["LastName"])).Trim();
	}
}
