/*
 * Records one lender's stake in a loan: its ownership ratio, whether it services the loan, the
 * dates its interest runs between, and the purchase price and discount it paid. LoanID and
 * LenderID are both unique-indexed foreign keys.
 */
using System;
using MineDex;

namespace MoneylenderEntities3.Records
{
	public class LoanLenderSetting
	{
		public const short RecordID = 42;

		[DataField(FieldTypes.Guid)]
		public Guid LoanLenderID { get; set; }
		[DataField(FieldTypes.ForeignKey, IndexType=IndexTypes.Unique)]
		public Guid LoanID { get; set; }
		[DataField(FieldTypes.ForeignKey, IndexType=IndexTypes.Unique)]
		public Guid LenderID { get; set; }

		public bool IsServicingLender { get; set; }
		public double OwnershipRatio { get; set; }

		public DateTime InterestBegins { get; set; }
		public DateTime InterestEnds { get; set; }

		public double PurchasePrice { get; set; }
		public double DiscountRatio { get; set; }
	}
}
