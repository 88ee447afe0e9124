/*
 * Holds the prepayment penalty terms of one loan as a plain data record with no behaviour of its
 * own; unlike the schedule records, it declares no TableID and no schedule interface.
 */
using System;
using MineDex;

namespace MoneylenderEntities3.Records
{
    public class LoanPrepaymentPenaltySetting
    {
        [Field(MineDex.FieldTypes.Guid)]
        public Guid PrepaymentPenaltyID { get; set; }
        [Field(MineDex.FieldTypes.ForeignKey, IndexType = MineDex.IndexTypes.ScopedUnique)]
        public Guid LoanID { get; set; }
        [Field(MineDex.FieldTypes.Byte)]
        public PrepaymentPenaltyType PenaltyType { get; set; }
        public bool PayoffOnly { get; set; }
        public double PenaltyTriggerThreshholdPercent { get; set; }
        public double PenaltyQuantity { get; set; }
        public DateTime Expires { get; set; }
    }
}
