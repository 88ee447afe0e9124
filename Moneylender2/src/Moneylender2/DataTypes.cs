/*
 * Defines the record types for users, late fees, lenders and two kinds of loan-to-lender
 * association, each built on MLP2DataObject. Each constructor sets ParentID and ObjectType and
 * then calls InitializeFields, which declares every named field with a base data type and, for
 * text and image fields, a size argument. Field values are read and written as objects through the
 * string indexer. CompareWith gives each type its sort order, comparing a primary field and using
 * a second field to break ties.
 */
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
using System;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Moneylender2
{
	public class MLP2User : MLP2DataObject
	{
		/// <summary>
		/// Calls InitializeFields last, so the fields exist before any code reads them through the
		/// indexer.
		/// </summary>
		public MLP2User(long id = default, long parentID = default)
		{
			this.ParentID = parentID;
			this.ObjectType = MLP2ObjectTypes.User;
			this.InitializeFields();
		}
		
		public override void InitializeFields()
		{
			this.AddField("LoginID", MLP2BaseDataTypes.TextDataType, 20);
			this.AddField("Password", MLP2BaseDataTypes.TextDataType, 20);
			this.AddField("UserName", MLP2BaseDataTypes.TextDataType, 100);
			// AuthorizationLevel is stored as a byte and is the primary key in CompareWith.
			this.AddField("AuthorizationLevel", MLP2BaseDataTypes.ByteType);
			this.AddField("Custom1", MLP2BaseDataTypes.TextDataType, 50);
			this.AddField("Custom2", MLP2BaseDataTypes.TextDataType, 50);
			this.AddField("Custom3", MLP2BaseDataTypes.TextDataType, 50);
			this.AddField("Custom4", MLP2BaseDataTypes.TextDataType, 50);
		}
		
		/// <summary>
		/// Orders users by AuthorizationLevel, then by UserName, and returns 1, -1 or 0. The other
		/// object is read through NewLateBinding.LateIndexGet, so it needs only a string-keyed
		/// default indexer and does not have to be an MLP2User. With false as the TextCompare
		/// argument, strings compare in binary order. For example, a user at level 3 sorts after a
		/// user at level 1 whatever their names.
		/// </summary>
		internal override int CompareWith(object other)
		{
			int getLateFeesAppliedReturn;
			if (Operators.ConditionalCompareObjectGreater(this["AuthorizationLevel"], NewLateBinding.LateIndexGet(other, new object[]{ "AuthorizationLevel" }, null), false))
			{
				getLateFeesAppliedReturn = 1;
			}
			else
			{
				if (Operators.ConditionalCompareObjectLess(this["AuthorizationLevel"], NewLateBinding.LateIndexGet(other, new object[]{ "AuthorizationLevel" }, null), false))
				{
					getLateFeesAppliedReturn = -1;
				}
				else
				{
					// This is reached only when the authorization levels are equal, so the name
					// decides the order.
					if (Operators.ConditionalCompareObjectGreater(this["UserName"], NewLateBinding.LateIndexGet(other, new object[]{ "UserName" }, null), false))
					{
						getLateFeesAppliedReturn = 1;
					}
					else
					{
						if (Operators.ConditionalCompareObjectLess(this["UserName"], NewLateBinding.LateIndexGet(other, new object[]{ "UserName" }, null), false))
						{
							getLateFeesAppliedReturn = -1;
						}
						else
						{
							getLateFeesAppliedReturn = 0;
						}
					}
				}
			}
			return getLateFeesAppliedReturn;
		}
	}
	
	public class MLP2LateFee : MLP2DataObject
	{
		public MLP2LateFee(long id = default, long parentID = default)
		{
			this.ParentID = parentID;
			this.ObjectType = MLP2ObjectTypes.LateFee;
			this.InitializeFields();
		}
		
		public override void InitializeFields()
		{
			this.AddField("LoanID", MLP2BaseDataTypes.LongDataType);
			this.AddField("EffectiveDate", MLP2BaseDataTypes.DateTimeDataType);
			this.AddField("Amount", MLP2BaseDataTypes.DoubleDataType);
			// IsPercent is kept as a byte, and the IsPercent property below maps it to and from
			// bool.
			this.AddField("IsPercent", MLP2BaseDataTypes.ByteType);
		}
		public bool IsPercent
		{
			get
			{
				bool canApplyLateFeesReturn;
				// Only a stored value equal to 1 reads as true, so any other byte, such as 2,
				// reads as false.
				if (Operators.ConditionalCompareObjectEqual(this["IsPercent"], 1, false))
				{
					canApplyLateFeesReturn = true;
				}
				else
				{
					canApplyLateFeesReturn = false;
				}
				return canApplyLateFeesReturn;
			}
			set
			{
				// The setter writes only 1 or 0, so values set through the property round-trip
				// exactly.
				if (value)
				{
					this["IsPercent"] = 1;
				}
				else
				{
					this["IsPercent"] = 0;
				}
			}
		}
		
		/// <summary>
		/// Orders late fees by EffectiveDate and then by Amount. Two fees with the same date and
		/// amount compare as 0.
		/// </summary>
		internal override int CompareWith(object other)
		{
			int getLateFeesAppliedReturn;
			if (Operators.ConditionalCompareObjectGreater(this["EffectiveDate"], NewLateBinding.LateIndexGet(other, new object[]{ "EffectiveDate" }, null), false))
			{
				getLateFeesAppliedReturn = 1;
			}
			else
			{
				if (Operators.ConditionalCompareObjectLess(this["EffectiveDate"], NewLateBinding.LateIndexGet(other, new object[]{ "EffectiveDate" }, null), false))
				{
					getLateFeesAppliedReturn = -1;
				}
				else
				{
					// This is reached only on equal dates, so the fee amount decides the order.
					if (Operators.ConditionalCompareObjectGreater(this["Amount"], NewLateBinding.LateIndexGet(other, new object[]{ "Amount" }, null), false))
					{
						getLateFeesAppliedReturn = 1;
					}
					else
					{
						if (Operators.ConditionalCompareObjectLess(this["Amount"], NewLateBinding.LateIndexGet(other, new object[]{ "Amount" }, null), false))
						{
							getLateFeesAppliedReturn = -1;
						}
						else
						{
							getLateFeesAppliedReturn = 0;
						}
					}
				}
			}
			return getLateFeesAppliedReturn;
		}
	}
	
	public class MLP2Lender : MLP2DataObject
	{
		public MLP2Lender(long id = default, long parentID = default)
		{
			this.ParentID = parentID;
			this.ObjectType = MLP2ObjectTypes.Lender;
			this.InitializeFields();
		}
		
		public override void InitializeFields()
		{
			this.AddField("PayableTo", MLP2BaseDataTypes.TextDataType, 150);
			this.AddField("Company", MLP2BaseDataTypes.TextDataType, 150);
			this.AddField("ServicePhone", MLP2BaseDataTypes.TextDataType, 50);
			this.AddField("OtherPhone", MLP2BaseDataTypes.TextDataType, 50);
			this.AddField("Fax", MLP2BaseDataTypes.TextDataType, 50);
			this.AddField("EmailAddress", MLP2BaseDataTypes.TextDataType, 50);
			this.AddField("PhysicalAddress", MLP2BaseDataTypes.TextDataType, 80);
			this.AddField("PhysicalAddress2", MLP2BaseDataTypes.TextDataType, 50);
			this.AddField("PhysicalCity", MLP2BaseDataTypes.TextDataType, 80);
			this.AddField("PhysicalState", MLP2BaseDataTypes.TextDataType, 50);
			this.AddField("PhysicalCountry", MLP2BaseDataTypes.TextDataType, 50);
			this.AddField("PhysicalPostalCode", MLP2BaseDataTypes.TextDataType, 30);
			this.AddField("MailingAddress", MLP2BaseDataTypes.TextDataType, 80);
			this.AddField("MailingAddress2", MLP2BaseDataTypes.TextDataType, 50);
			this.AddField("MailingCity", MLP2BaseDataTypes.TextDataType, 80);
			this.AddField("MailingState", MLP2BaseDataTypes.TextDataType, 50);
			this.AddField("MailingCountry", MLP2BaseDataTypes.TextDataType, 50);
			this.AddField("MailingPostalCode", MLP2BaseDataTypes.TextDataType, 30);
			this.AddField("M2IDNumber", MLP2BaseDataTypes.TextDataType, 20);
			this.AddField("M2OldIDNumber", MLP2BaseDataTypes.TextDataType, 20);
			this.AddField("M2CycleCode", MLP2BaseDataTypes.TextDataType, 2);
			this.AddField("M2ActivityDate", MLP2BaseDataTypes.DateTimeDataType);
			this.AddField("InnovisID", MLP2BaseDataTypes.TextDataType, 10);
			this.AddField("EquifaxID", MLP2BaseDataTypes.TextDataType, 10);
			this.AddField("ExperianID", MLP2BaseDataTypes.TextDataType, 5);
			this.AddField("TransUnionID", MLP2BaseDataTypes.TextDataType, 10);
			this.AddField("Custom1", MLP2BaseDataTypes.TextDataType, 50);
			this.AddField("Custom2", MLP2BaseDataTypes.TextDataType, 50);
			this.AddField("Custom3", MLP2BaseDataTypes.TextDataType, 50);
			this.AddField("Custom4", MLP2BaseDataTypes.TextDataType, 50);
			this.AddField("Notes", MLP2BaseDataTypes.TextDataType, 500);
			// The logo is an image field, sized with a 250 by 75 Size instead of a text length.
			this.AddField("Logo", MLP2BaseDataTypes.ImageType, new Size(250, 75));
		}
		
		/// <summary>
		/// The company, or else the payee name, as lenders are sorted and shown.
		/// </summary>
		public override string ToString()
		{
			string company = Conversions.ToString(this["Company"]);
			// An empty Company falls back to PayableTo. For example, Company "" with PayableTo
			// "Smith Trust" yields "Smith Trust".
			return company.Length > 0 ? company : Conversions.ToString(this["PayableTo"]);
		}

		/// <summary>
		/// Convert.ToString(other) calls the other object's ToString. For another MLP2Lender, that
		/// gives the same company-or-payee text this lender uses.
		/// </summary>
		internal override int CompareWith(object other)
		{
			int getLateFeesAppliedReturn;
			// Sorts by the text ToString gives, compared case-sensitively (CompareString with
			// false): the company, or else the payee name.
			if (Operators.CompareString(this.ToString(), Convert.ToString(other), false) > 0)
			{
				getLateFeesAppliedReturn = 1;
			}
			else
			{
				if (Operators.CompareString(this.ToString(), Convert.ToString(other), false) < 0)
				{
					getLateFeesAppliedReturn = -1;
				}
				else
				{
					getLateFeesAppliedReturn = 0;
				}
			}
			return getLateFeesAppliedReturn;
		}
	}
	
	public class MLP2LenderAssociation : MLP2DataObject
	{
		public MLP2LenderAssociation(long id = default, long parentID = default)
		{
			// The constructor body runs after the field initializer, so a new association starts
			// with discountPercent at -1, not 0.
			this.discountPercent = -1d;
			this.ParentID = parentID;
			this.ObjectType = MLP2ObjectTypes.LenderAssociation;
			this.InitializeFields();
		}
		/// <summary>
		/// This value lives only on the object. It is not declared with AddField, so it is not
		/// among the record's fields.
		/// </summary>
		double discountPercent = 0;
		/// <summary>
		/// Casts otherObject to MLP2LenderAssociation, which throws InvalidCastException for any
		/// other type. Orders by AssociatedDate, and when the dates are equal, by PercentInterest.
		/// For example, two associations on the same date with 5.0 and 7.5 percent give a negative
		/// result for the 5.0 one.
		/// </summary>
		internal override int CompareWith(object otherObject)
		{
			int getLateFeesAppliedReturn;
			var other = (MLP2LenderAssociation)otherObject;
			if (Operators.ConditionalCompareObjectEqual(this["AssociatedDate"], other["AssociatedDate"], false))
			{
				// Double.CompareTo(object) receives the boxed stored value, so that value must be
				// a Double or null.
				getLateFeesAppliedReturn = Conversions.ToDouble(this["PercentInterest"]).CompareTo(RuntimeHelpers.GetObjectValue(other["PercentInterest"]));
			}
			else
			{
				// DateTime.CompareTo(object) likewise expects the other AssociatedDate to be a
				// boxed DateTime or null.
				getLateFeesAppliedReturn = Conversions.ToDate(this["AssociatedDate"]).CompareTo(RuntimeHelpers.GetObjectValue(other["AssociatedDate"]));
			}
			return getLateFeesAppliedReturn;
		}
		/// <summary>
		/// DiscountPercent exposes the in-memory discountPercent field, so it defaults to -1 until
		/// it is set.
		/// </summary>
		public double DiscountPercent
		{
			get
			{
				var result = this.discountPercent;
				return result;
			}
			set
			{
				this.discountPercent = value;
			}
		}
		
		public override void InitializeFields()
		{
			this.AddField("LoanID", MLP2BaseDataTypes.LongDataType);
			this.AddField("LenderID", MLP2BaseDataTypes.LongDataType);
			this.AddField("PercentInterest", MLP2BaseDataTypes.DoubleDataType);
			this.AddField("AssociatedDate", MLP2BaseDataTypes.DateTimeDataType);
			this.AddField("DissociatedDate", MLP2BaseDataTypes.DateTimeDataType);
			this.AddField("PricePaid", MLP2BaseDataTypes.DoubleDataType);
		}
	}
	
	/// <summary>
	/// Has the same fields and ordering as MLP2LenderAssociation, but keeps the discount in a
	/// declared DiscountRatio field instead of a separate member.
	/// </summary>
	public class MLP2LenderAssociation2 : MLP2DataObject
	{
		public MLP2LenderAssociation2(long id = default, long parentID = default)
		{
			this.ParentID = parentID;
			this.ObjectType = MLP2ObjectTypes.LenderAssociation2;
			this.InitializeFields();
		}
		/// <summary>
		/// Orders by AssociatedDate, breaking ties with PercentInterest. The cast throws
		/// InvalidCastException if otherObject is not an MLP2LenderAssociation2.
		/// </summary>
		internal override int CompareWith(object otherObject)
		{
			int getLateFeesAppliedReturn;
			var other = (MLP2LenderAssociation2)otherObject;
			if (Operators.ConditionalCompareObjectEqual(this["AssociatedDate"], other["AssociatedDate"], false))
			{
				getLateFeesAppliedReturn = Conversions.ToDouble(this["PercentInterest"]).CompareTo(RuntimeHelpers.GetObjectValue(other["PercentInterest"]));
			}
			else
			{
				getLateFeesAppliedReturn = Conversions.ToDate(this["AssociatedDate"]).CompareTo(RuntimeHelpers.GetObjectValue(other["AssociatedDate"]));
			}
			return getLateFeesAppliedReturn;
		}
		public double DiscountPercent
		{
			get
			{
				var result = Conversions.ToDouble(this["DiscountRatio"]);
				return result;
			}
			set
			{
				this["DiscountRatio"] = value;
			}
		}
		
		public override void InitializeFields()
		{
			this.AddField("LoanID", MLP2BaseDataTypes.LongDataType);
			this.AddField("LenderID", MLP2BaseDataTypes.LongDataType);
			this.AddField("PercentInterest", MLP2BaseDataTypes.DoubleDataType);
			this.AddField("AssociatedDate", MLP2BaseDataTypes.DateTimeDataType);
			this.AddField("DissociatedDate", MLP2BaseDataTypes.DateTimeDataType);
			this.AddField("PricePaid", MLP2BaseDataTypes.DoubleDataType);
			// DiscountRatio is the one field this type declares that MLP2LenderAssociation does
			// not.
			this.AddField("DiscountRatio", MLP2BaseDataTypes.DoubleDataType);
		}
	}
	
}
