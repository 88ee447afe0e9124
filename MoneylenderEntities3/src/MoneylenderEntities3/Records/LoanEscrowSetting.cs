using System;
using MineDex;

namespace MoneylenderEntities3.Records
{
    public class LoanEscrowSetting
    {
        /// <summary>
        /// Each record class here has its own compile-time RecordType constant: this one is 39 and
        /// EscrowDisbursement uses 47, so the two kinds carry different values.
        /// </summary>
        public const Int16 RecordType = 39;

        private Guid loanEscrowID;
        private Guid loanID;
        private Double amount;
        private DateTime startDate;
        private DateTime endDate;

        /// <summary>
        /// The Guid field attribute tags this identifier; StartDate and EndDate below carry no
        /// Field attribute at all.
        /// </summary>
        [Field(FieldTypes.Guid)]
        public Guid LoanEscrowID
        {
            get
            {
                return this.loanEscrowID;
            }
            set
            {
                this.loanEscrowID = value;
            }
        }

        /// <summary>
        /// Declared as a foreign key with an ObjectID index type, linking this setting to a loan by
        /// that loan's Guid.
        /// </summary>
        [Field(FieldTypes.ForeignKey, IndexType = IndexTypes.ObjectID)]
        public Guid LoanID
        {
            get
            {
                return this.loanID;
            }
            set
            {
                this.loanID = value;
            }
        }

        /// <summary>
        /// Amount is the only property here marked AccumulatableField; it is a Double and takes any
        /// value, including negatives.
        /// </summary>
        [AccumulatableField]
        public Double Amount
        {
            get
            {
                return this.amount;
            }
            set
            {
                this.amount = value;
            }
        }

        /// <summary>
        /// The setters store values exactly as given, and nothing checks that StartDate comes
        /// before EndDate.
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                return this.startDate;
            }
            set
            {
                this.startDate = value;
            }
        }

        public DateTime EndDate
        {
            get
            {
                return this.endDate;
            }
            set
            {
                this.endDate = value;
            }
        }

        /// <summary>
        /// Produces "start to end - amount", with both dates in the current culture's short date
        /// format and the amount formatted by the Preferences argument; a null formatter throws
        /// when FormatCurrency is called.
        /// </summary>
        public String ToDisplayString(Preferences formatter)
        {
            return this.StartDate.ToShortDateString() + " to " + this.EndDate.ToShortDateString() + " - " + formatter.FormatCurrency(this.Amount);
        }

        /// <summary>
        /// A new instance starts with Guid.Empty IDs, an Amount of 0 and DateTime.MinValue for both
        /// dates until the setters run.
        /// </summary>
        public LoanEscrowSetting() { }
    }

    /// <summary>
    /// A single escrow disbursement for a loan, with payee, account and check details that
    /// ToCheckPrintData maps onto a printable check.
    /// </summary>
    public class EscrowDisbursement
    {
        public const Int16 RecordType = 47;

        private Guid escrowDisbursementID;
        private Guid loanID;
        private DateTime date;
        private Double amount;
        /// <summary>
        /// The enum fields state, recurrence and disbursementType hold their zero values until they
        /// are set.
        /// </summary>
        private EscrowDisbursementStates state;
        private String description;
        private String payableTo;
        private String accountNumber;
        private Int32 checkNumber;
        private Boolean happensAnnually;
        private EscrowRecurrence recurrence;
        private Boolean copiedForward;
        private EscrowDisbursementType disbursementType;

        [Field(FieldTypes.Guid)]
        public Guid EscrowDisbrsementID
        {
            get
            {
                return this.escrowDisbursementID;
            }
            set
            {
                this.escrowDisbursementID = value;
            }
        }

        /// <summary>
        /// The same foreign key and ObjectID index declaration as LoanEscrowSetting.LoanID, so both
        /// record kinds point at a loan the same way.
        /// </summary>
        [Field(FieldTypes.ForeignKey, IndexType = IndexTypes.ObjectID)]
        public Guid LoanID
        {
            get
            {
                return this.loanID;
            }
            set
            {
                this.loanID = value;
            }
        }

        public DateTime Date
        {
            get
            {
                return this.date;
            }
            set
            {
                this.date = value;
            }
        }

        [AccumulatableField]
        public Double Amount
        {
            get
            {
                return this.amount;
            }
            set
            {
                this.amount = value;
            }
        }

        [Field(FieldTypes.Enumeration)]
        public EscrowDisbursementStates State
        {
            get
            {
                return this.state;
            }
            set
            {
                this.state = value;
            }
        }        

        /// <summary>
        /// Description, PayableTo and AccountNumber are each declared with Length = 50, but the
        /// setters themselves store strings of any length.
        /// </summary>
        [Field(FieldTypes.String, Length = 50)]
        public String Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
            }
        }

        [Field(FieldTypes.String, Length = 50)]
        public String PayableTo
        {
            get
            {
                return this.payableTo;
            }
            set
            {
                this.payableTo = value;
            }
        }

        [Field(FieldTypes.String, Length = 50)]
        public String AccountNumber
        {
            get
            {
                return this.accountNumber;
            }
            set
            {
                this.accountNumber = value;
            }
        }

        /// <summary>
        /// CheckNumber has no Field attribute, yet it is passed to CheckPrintData.CheckNumber and
        /// defaults to 0.
        /// </summary>
        public Int32 CheckNumber
        {
            get
            {
                return this.checkNumber;
            }
            set
            {
                this.checkNumber = value;
            }
        }

        /// <summary>
        /// HappensAnnually and Recurrence are independent fields, and neither setter reads or
        /// updates the other.
        /// </summary>
        public Boolean HappensAnnually
        {
            get
            {
                return this.happensAnnually;
            }
            set
            {
                this.happensAnnually = value;
            }
        }

        [Field(FieldTypes.Enumeration)]
        public EscrowRecurrence Recurrence
        {
            get
            {
                return this.recurrence;
            }
            set
            {
                this.recurrence = value;
            }
        }

        public Boolean CopiedForward
        {
            get
            {
                return this.copiedForward;
            }
            set
            {
                this.copiedForward = value;
            }
        }

        public EscrowDisbursementType DisbursementType
        {
            get
            {
                return this.disbursementType;
            }
            set
            {
                this.disbursementType = value;
            }
        }

        /// <summary>
        /// Produces "date - amount - description"; a null Description leaves the text ending in "-
        /// ", because string concatenation treats null as empty.
        /// </summary>
        public String ToDisplayString(CurrencyFormatter formatter)
        {
            return this.Date.ToShortDateString() + " - " + formatter.FormatCurrency(this.Amount) + " - " + this.Description;
        }

        /// <summary>
        /// Each call builds a new CheckPrintData from the current property values, so later changes
        /// to this record do not show in an object already returned.
        /// </summary>
        public CheckPrintData ToCheckPrintData()
        {
            return new CheckPrintData()
            {
                Amount = this.Amount,
                AmountText = Evlatia.TextFunctions.AmountToWords(this.Amount),
                CheckNumber = this.CheckNumber,
                Date = this.Date,
                Note = this.AccountNumber,
                PayTo = this.PayableTo
            };
        }

        /// <summary>
        /// The parameterless constructor sets nothing, so Date starts at DateTime.MinValue and
        /// Amount at 0.
        /// </summary>
        public EscrowDisbursement() { }
    }
}
