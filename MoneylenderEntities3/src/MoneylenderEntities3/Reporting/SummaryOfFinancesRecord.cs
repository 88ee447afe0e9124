/*
 * Holds one row of a finance summary report as a plain data holder. Nearly all state sits in
 * private fields, each exposed by a get/set property that reads or writes it unchanged. Two
 * read-only properties, PrincipalDue and PrincipalDueInitial, derive principal figures by
 * subtracting other stored amounts each time they are read. Nothing is computed when a value is
 * assigned, so callers can fill the fields in any order and the derived values always match the
 * current inputs. Money and rate values are doubles and dates are DateTime. Linked Borrower, Loan
 * and Lender objects and three public Guid fields sit alongside the flat text and number fields.
 */
using System;
namespace MoneylenderEntities3.Reporting
{
    /// <summary>
    /// There is no explicit constructor, so a new instance starts with every string and object
    /// reference null, every double and the int status at zero, and every DateTime at
    /// DateTime.MinValue. Anything left unset reads back as those defaults.
    /// </summary>
    public class SummaryOfFinancesRecord
    {
        /// <summary>
        /// Stored exactly as assigned. The class does not trim, validate or require a value, so a
        /// record built without setting it carries a null account number.
        /// </summary>
        private string accountNumber;
        private double creditLimit;
        /// <summary>
        /// paidThrough, nextDueDate and amountDueDate are independent DateTime values, and nothing
        /// here orders them or ties them to the loan. An unset one reads back as DateTime.MinValue
        /// rather than null, so a check for a missing date has to compare against that value.
        /// </summary>
        private DateTime paidThrough;
        private DateTime nextDueDate;
        private DateTime amountDueDate;
        /// <summary>
        /// The borrower text fields are flat values that sit beside the separate borrower reference
        /// further down. The class never fills one from the other, so they can disagree if only one
        /// side is updated.
        /// </summary>
        private string borrowerFormattedName;
        private string borrowerPhone;
        private string borrowerEmail;
        private string borrowerTaxID;
        private string borrowerCompany;
        private string borrowerAddress;
        /// <summary>
        /// The lender text fields are likewise kept apart from the lender reference. None of them
        /// is derived from another, and each can be null on its own.
        /// </summary>
        private string lenderFormattedName;
        private string lenderPayableTo;
        private string lenderCompany;
        private string lenderPhone;
        private string lenderEmail;
        private string lenderAddress;
        private string lenderTaxID;
        private DateTime lenderOwnershipBeginDate;
        private DateTime lenderOwnershipEndDate;
        /// <summary>
        /// lenderPricePaid and lenderPricePaidWithinReport are two separately stored amounts.
        /// Neither is derived from the other or from lenderOwnershipPercent. The percent has no
        /// range check, so whatever scale the caller uses passes through unchanged.
        /// </summary>
        private double lenderPricePaid;
        private double lenderPricePaidWithinReport;
        private double lenderOwnershipPercent;
        /// <summary>
        /// The principal fields are each set on their own. The class does not enforce that
        /// disbursed less repaid less charged off equals outstanding, so any such relationship has
        /// to be kept by the code that fills the record.
        /// </summary>
        private double principalDisbursed;
        private double principalOutstanding;
        private double principalRepaid;
        /// <summary>
        /// The discount figures are stored independently. Earned plus remaining unearned is not
        /// checked against the opening unearned amount.
        /// </summary>
        private double discountEarned;
        private double openingDiscountUnearned;
        private double remainingDiscountUnearned;
        /// <summary>
        /// Beginning and remaining cost basis are plain inputs. Neither is recomputed from
        /// principal repaid or lender price paid.
        /// </summary>
        private double costBasisBeginning;
        private double costBasisRemaining;
        private double principalBeginningBalance;
        private double principalChargedOff;
        /// <summary>
        /// interestOutstanding is read by PrincipalDue, so changing it moves that derived value on
        /// the next read. The earned, unearned and repaid interest figures are not used by any
        /// member of this class.
        /// </summary>
        private double interestEarned;
        private double interestUnearned;
        private double interestRepaid;
        private double interestOutstanding;
        /// <summary>
        /// feesOutstanding feeds PrincipalDue alongside interestOutstanding. feesRepaid and the
        /// charged fee amounts are not read by any member of this class.
        /// </summary>
        private double lateFeesCharged;
        private double prepaymentPenaltyFeesCharged;
        private double otherFeesCharged;
        private double totalFeesCharged;
        private double feesRepaid;
        private double feesOutstanding;
        /// <summary>
        /// escrowBalance is stored, not computed from deposits collected less disbursements. For
        /// example, deposits of 600 and disbursements of 450 leave it at whatever the caller
        /// assigned, not 150.
        /// </summary>
        private double escrowDepositsCollected;
        private double escrowDisbursements;
        private double escrowBalance;
        /// <summary>
        /// adjustments is set separately from adjustmentIncreses and adjustmentDecreases, and the
        /// class never nets the two into it.
        /// </summary>
        private double adjustmentIncreses;
        private double adjustmentDecreases;
        private double adjustments;
        private double payments;
        /// <summary>
        /// The overall beginning and ending balances are both plain inputs. No roll-forward from
        /// payments or adjustments is applied here.
        /// </summary>
        private double overallBeginningBalance;
        private double overallEndingBalance;
        /// <summary>
        /// Read-only and recomputed on every get as AmountDue less InterestOutstanding,
        /// FeesOutstanding and EscrowDue, so it always reflects the current values of those four
        /// properties. For example, an amount due of 1,000 with 150 interest, 25 fees and 75 escrow
        /// gives 1,000 − 150 − 25 − 75 = 750. With no setter, callers change it only by changing
        /// its inputs.
        /// </summary>
        public double PrincipalDue
        {
            get
            {
                // Nothing clamps the result. If the three deductions exceed AmountDue it comes
                // back negative, for example 100 − 80 − 30 − 0 = −10. Because the arithmetic is in
                // double, amounts with cents can leave a tiny rounding residue that display code
                // may need to round off.
                return this.AmountDue - this.InterestOutstanding - this.FeesOutstanding - this.EscrowDue;
            }
        }
        /// <summary>
        /// Same shape as PrincipalDue but built only from the four Initial properties, so later
        /// changes to the current due and outstanding figures do not affect it. For example, an
        /// initial amount due of 2,000 with 300 interest, 50 fees and 150 escrow due initially
        /// yields 1,500.
        /// </summary>
        public double PrincipalDueInitial
        {
            get
            {
                // The subtraction runs left to right over doubles with no floor. A record whose
                // four inputs are unset yields 0, and deductions larger than the initial amount
                // give a negative result.
                return this.AmountDueInitial - this.InterestDueInitial - this.FeesDueInitial - this.EscrowDueInitial;
            }
        }
        /// <summary>
        /// amountDue, amountDueInitial, escrowDue, escrowDueInitial, interestDueInitial and
        /// feesDueInitial are the stored inputs of the two derived principal properties.
        /// escrowCharge sits among them, but neither derived property reads it.
        /// </summary>
        private double amountDue;
        private double amountDueInitial;
        private double escrowDue;
        private double escrowDueInitial;
        private double escrowCharge;
        private double interestDueInitial;
        private double feesDueInitial;
        /// <summary>
        /// pointsPaid, regularPaymentAmount, currentInterestRate and lateFeeSettingAmount are
        /// single stored numbers. The rate is not used to compute perDiemInterest or any other
        /// field in this class.
        /// </summary>
        private double pointsPaid;
        private double regularPaymentAmount;
        private DateTime finalPaymentDate;
        private double currentInterestRate;
        private DateTime latestPaymentDate;
        private double latestPaymentAmount;
        private double lateFeeSettingAmount;
        /// <summary>
        /// loanStatus is a bare int. This class attaches no meaning to its values and does no range
        /// check, so any integer is accepted.
        /// </summary>
        private int loanStatus;
        private double loanExpenses;
        /// <summary>
        /// Extension data is laid out as three fixed groups of four fields rather than a
        /// collection, so one record can describe at most three extensions. Each group's ending
        /// balance is stored, not derived from its starting balance, charge and payment.
        /// </summary>
        private double extension1Charged;
        private double extension1Paid;
        private double extension1StartingBalance;
        private double extension1EndingBalance;
        private double extension2Charged;
        private double extension2Paid;
        private double extension2StartingBalance;
        private double extension2EndingBalance;
        private double extension3Charged;
        private double extension3Paid;
        private double extension3StartingBalance;
        private double extension3EndingBalance;
        /// <summary>
        /// perDiemInterest and averageMonthlyPIReceivable are stored results. Nothing here derives
        /// them from the rate or the principal.
        /// </summary>
        private double perDiemInterest;
        private double averageMonthlyPIReceivable;
        /// <summary>
        /// notes, notesDetails and attachments are single strings. Any structure inside them, such
        /// as several entries packed into one value, is left to the code that writes and reads
        /// them.
        /// </summary>
        private string notes;
        private string notesDetails;
        private string attachments;
        /// <summary>
        /// The four aging amounts are separate values with no total property. Nothing here checks
        /// that they add up to any outstanding figure.
        /// </summary>
        private double aging0;
        private double aging31;
        private double aging61;
        private double aging91;
        /// <summary>
        /// recentPaymentDate and recentPaymentAmount have the same shape as latestPaymentDate and
        /// latestPaymentAmount but are separate storage, so the two pairs can hold different
        /// values.
        /// </summary>
        private DateTime recentPaymentDate;
        private double recentPaymentAmount;
        /// <summary>
        /// References to full Borrower, Loan and Lender records, kept alongside the flattened
        /// fields. They default to null, so code that reaches through them must handle a record
        /// filled only with flat values.
        /// </summary>
        private MoneylenderEntities3.Records.Borrower borrower;
        private MoneylenderEntities3.Records.Loan loan;
        private MoneylenderEntities3.Records.Lender lender;
        /// <summary>
        /// Each public property from here down is a pass-through. The getter returns its private
        /// field and the setter overwrites it with no validation, event or side effect, so a value
        /// assigned is the value read back.
        /// </summary>
        public string AccountNumber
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
        /// CreditLimit is the only member here marked with StoredField, tagged with the Currency
        /// type from MineDex.FieldTypes. The attribute is metadata only and changes nothing in the
        /// getter or setter.
        /// </summary>
        [StoredField(MineDex.FieldTypes.Currency)]
        public double CreditLimit
        {
            get
            {
                return this.creditLimit;
            }
            set
            {
                this.creditLimit = value;
            }
        }
        public DateTime PaidThrough
        {
            get
            {
                return this.paidThrough;
            }
            set
            {
                this.paidThrough = value;
            }
        }
        public DateTime NextDueDate
        {
            get
            {
                return this.nextDueDate;
            }
            set
            {
                this.nextDueDate = value;
            }
        }
        /// <summary>
        /// AmountDueDate is stored separately from AmountDue, and neither derived principal
        /// property reads any date.
        /// </summary>
        public DateTime AmountDueDate
        {
            get
            {
                return this.amountDueDate;
            }
            set
            {
                this.amountDueDate = value;
            }
        }
        public string BorrowerFormattedName
        {
            get
            {
                return this.borrowerFormattedName;
            }
            set
            {
                this.borrowerFormattedName = value;
            }
        }
        public string BorrowerPhone
        {
            get
            {
                return this.borrowerPhone;
            }
            set
            {
                this.borrowerPhone = value;
            }
        }
        public string BorrowerEmail
        {
            get
            {
                return this.borrowerEmail;
            }
            set
            {
                this.borrowerEmail = value;
            }
        }
        /// <summary>
        /// BorrowerTaxID, like LenderTaxID, is a plain string with no masking or format check, so
        /// it reads back exactly as assigned.
        /// </summary>
        public string BorrowerTaxID
        {
            get
            {
                return this.borrowerTaxID;
            }
            set
            {
                this.borrowerTaxID = value;
            }
        }
        public string BorrowerCompany
        {
            get
            {
                return this.borrowerCompany;
            }
            set
            {
                this.borrowerCompany = value;
            }
        }
        public string BorrowerAddress
        {
            get
            {
                return this.borrowerAddress;
            }
            set
            {
                this.borrowerAddress = value;
            }
        }
        public string LenderFormattedName
        {
            get
            {
                return this.lenderFormattedName;
            }
            set
            {
                this.lenderFormattedName = value;
            }
        }
        /// <summary>
        /// LenderPayableTo is kept apart from LenderFormattedName and LenderCompany. Nothing here
        /// falls back to either when it is null.
        /// </summary>
        public string LenderPayableTo
        {
            get
            {
                return this.lenderPayableTo;
            }
            set
            {
                this.lenderPayableTo = value;
            }
        }
        public string LenderCompany
        {
            get
            {
                return this.lenderCompany;
            }
            set
            {
                this.lenderCompany = value;
            }
        }
        public string LenderPhone
        {
            get
            {
                return this.lenderPhone;
            }
            set
            {
                this.lenderPhone = value;
            }
        }
        public string LenderEmail
        {
            get
            {
                return this.lenderEmail;
            }
            set
            {
                this.lenderEmail = value;
            }
        }
        public string LenderAddress
        {
            get
            {
                return this.lenderAddress;
            }
            set
            {
                this.lenderAddress = value;
            }
        }
        public string LenderTaxID
        {
            get
            {
                return this.lenderTaxID;
            }
            set
            {
                this.lenderTaxID = value;
            }
        }
        /// <summary>
        /// The ownership begin and end dates are not checked against each other, so an end before
        /// the beginning is accepted. An unset end date reads as DateTime.MinValue.
        /// </summary>
        public DateTime LenderOwnershipBeginDate
        {
            get
            {
                return this.lenderOwnershipBeginDate;
            }
            set
            {
                this.lenderOwnershipBeginDate = value;
            }
        }
        public DateTime LenderOwnershipEndDate
        {
            get
            {
                return this.lenderOwnershipEndDate;
            }
            set
            {
                this.lenderOwnershipEndDate = value;
            }
        }
        public double LenderPricePaid
        {
            get
            {
                return this.lenderPricePaid;
            }
            set
            {
                this.lenderPricePaid = value;
            }
        }
        public double LenderPricePaidWithinReport
        {
            get
            {
                return this.lenderPricePaidWithinReport;
            }
            set
            {
                this.lenderPricePaidWithinReport = value;
            }
        }
        public double LenderOwnershipPercent
        {
            get
            {
                return this.lenderOwnershipPercent;
            }
            set
            {
                this.lenderOwnershipPercent = value;
            }
        }
        public double PrincipalDisbursed
        {
            get
            {
                return this.principalDisbursed;
            }
            set
            {
                this.principalDisbursed = value;
            }
        }
        /// <summary>
        /// PrincipalOutstanding is not PrincipalDue. This one is stored as given, while
        /// PrincipalDue is derived from AmountDue and its deductions.
        /// </summary>
        public double PrincipalOutstanding
        {
            get
            {
                return this.principalOutstanding;
            }
            set
            {
                this.principalOutstanding = value;
            }
        }
        public double PrincipalRepaid
        {
            get
            {
                return this.principalRepaid;
            }
            set
            {
                this.principalRepaid = value;
            }
        }
        public double DiscountEarned
        {
            get
            {
                return this.discountEarned;
            }
            set
            {
                this.discountEarned = value;
            }
        }
        public double OpeningDiscountUnearned
        {
            get
            {
                return this.openingDiscountUnearned;
            }
            set
            {
                this.openingDiscountUnearned = value;
            }
        }
        public double RemainingDiscountUnearned
        {
            get
            {
                return this.remainingDiscountUnearned;
            }
            set
            {
                this.remainingDiscountUnearned = value;
            }
        }
        public double CostBasisBeginning
        {
            get
            {
                return this.costBasisBeginning;
            }
            set
            {
                this.costBasisBeginning = value;
            }
        }
        public double CostBasisRemaining
        {
            get
            {
                return this.costBasisRemaining;
            }
            set
            {
                this.costBasisRemaining = value;
            }
        }
        public double PrincipalBeginningBalance
        {
            get
            {
                return this.principalBeginningBalance;
            }
            set
            {
                this.principalBeginningBalance = value;
            }
        }
        public double PrincipalChargedOff
        {
            get
            {
                return this.principalChargedOff;
            }
            set
            {
                this.principalChargedOff = value;
            }
        }
        public double InterestEarned
        {
            get
            {
                return this.interestEarned;
            }
            set
            {
                this.interestEarned = value;
            }
        }
        public double InterestUnearned
        {
            get
            {
                return this.interestUnearned;
            }
            set
            {
                this.interestUnearned = value;
            }
        }
        public double InterestRepaid
        {
            get
            {
                return this.interestRepaid;
            }
            set
            {
                this.interestRepaid = value;
            }
        }
        /// <summary>
        /// Setting InterestOutstanding moves the next PrincipalDue read one-for-one in the opposite
        /// direction: raising it by 10 lowers PrincipalDue by 10.
        /// </summary>
        public double InterestOutstanding
        {
            get
            {
                return this.interestOutstanding;
            }
            set
            {
                this.interestOutstanding = value;
            }
        }
        public double LateFeesCharged
        {
            get
            {
                return this.lateFeesCharged;
            }
            set
            {
                this.lateFeesCharged = value;
            }
        }
        public double PrepaymentPenaltyFeesCharged
        {
            get
            {
                return this.prepaymentPenaltyFeesCharged;
            }
            set
            {
                this.prepaymentPenaltyFeesCharged = value;
            }
        }
        public double OtherFeesCharged
        {
            get
            {
                return this.otherFeesCharged;
            }
            set
            {
                this.otherFeesCharged = value;
            }
        }
        /// <summary>
        /// Assigning LateFeesCharged, PrepaymentPenaltyFeesCharged or OtherFeesCharged does not
        /// touch this total. With 20, 0 and 5 assigned, it still reads whatever was last set here,
        /// not 25.
        /// </summary>
        public double TotalFeesCharged
        {
            get
            {
                return this.totalFeesCharged;
            }
            set
            {
                this.totalFeesCharged = value;
            }
        }
        public double FeesRepaid
        {
            get
            {
                return this.feesRepaid;
            }
            set
            {
                this.feesRepaid = value;
            }
        }
        public double FeesOutstanding
        {
            get
            {
                return this.feesOutstanding;
            }
            set
            {
                this.feesOutstanding = value;
            }
        }
        public double EscrowDepositsCollected
        {
            get
            {
                return this.escrowDepositsCollected;
            }
            set
            {
                this.escrowDepositsCollected = value;
            }
        }
        public double EscrowDisbursements
        {
            get
            {
                return this.escrowDisbursements;
            }
            set
            {
                this.escrowDisbursements = value;
            }
        }
        public double EscrowBalance
        {
            get
            {
                return this.escrowBalance;
            }
            set
            {
                this.escrowBalance = value;
            }
        }
        public double AdjustmentIncreses
        {
            get
            {
                return this.adjustmentIncreses;
            }
            set
            {
                this.adjustmentIncreses = value;
            }
        }
        public double AdjustmentDecreases
        {
            get
            {
                return this.adjustmentDecreases;
            }
            set
            {
                this.adjustmentDecreases = value;
            }
        }
        public double Adjustments
        {
            get
            {
                return this.adjustments;
            }
            set
            {
                this.adjustments = value;
            }
        }
        public double Payments
        {
            get
            {
                return this.payments;
            }
            set
            {
                this.payments = value;
            }
        }
        public double OverallBeginningBalance
        {
            get
            {
                return this.overallBeginningBalance;
            }
            set
            {
                this.overallBeginningBalance = value;
            }
        }
        public double OverallEndingBalance
        {
            get
            {
                return this.overallEndingBalance;
            }
            set
            {
                this.overallEndingBalance = value;
            }
        }
        /// <summary>
        /// Setting AmountDue shifts PrincipalDue by the same amount on its next read, since
        /// PrincipalDue subtracts from it. It has no effect on PrincipalDueInitial.
        /// </summary>
        public double AmountDue
        {
            get
            {
                return this.amountDue;
            }
            set
            {
                this.amountDue = value;
            }
        }
        /// <summary>
        /// AmountDueInitial is the starting figure PrincipalDueInitial subtracts from. Later
        /// changes to AmountDue leave it untouched, so one record can hold both sets of figures.
        /// </summary>
        public double AmountDueInitial
        {
            get
            {
                return this.amountDueInitial;
            }
            set
            {
                this.amountDueInitial = value;
            }
        }
        /// <summary>
        /// EscrowDue is the escrow deduction in PrincipalDue. It is separate from EscrowBalance and
        /// EscrowCharge, and neither of those is subtracted.
        /// </summary>
        public double EscrowDue
        {
            get
            {
                return this.escrowDue;
            }
            set
            {
                this.escrowDue = value;
            }
        }
        public double EscrowDueInitial
        {
            get
            {
                return this.escrowDueInitial;
            }
            set
            {
                this.escrowDueInitial = value;
            }
        }
        public double EscrowCharge
        {
            get
            {
                return this.escrowCharge;
            }
            set
            {
                this.escrowCharge = value;
            }
        }
        /// <summary>
        /// InterestDueInitial and FeesDueInitial are deductions for PrincipalDueInitial only. The
        /// current-side calculation uses InterestOutstanding and FeesOutstanding instead.
        /// </summary>
        public double InterestDueInitial
        {
            get
            {
                return this.interestDueInitial;
            }
            set
            {
                this.interestDueInitial = value;
            }
        }
        public double FeesDueInitial
        {
            get
            {
                return this.feesDueInitial;
            }
            set
            {
                this.feesDueInitial = value;
            }
        }
        public double PointsPaid
        {
            get
            {
                return this.pointsPaid;
            }
            set
            {
                this.pointsPaid = value;
            }
        }
        public double RegularPaymentAmount
        {
            get
            {
                return this.regularPaymentAmount;
            }
            set
            {
                this.regularPaymentAmount = value;
            }
        }
        public DateTime FinalPaymentDate
        {
            get
            {
                return this.finalPaymentDate;
            }
            set
            {
                this.finalPaymentDate = value;
            }
        }
        public double CurrentInterestRate
        {
            get
            {
                return this.currentInterestRate;
            }
            set
            {
                this.currentInterestRate = value;
            }
        }
        public DateTime LatestPaymentDate
        {
            get
            {
                return this.latestPaymentDate;
            }
            set
            {
                this.latestPaymentDate = value;
            }
        }
        public double LatestPaymentAmount
        {
            get
            {
                return this.latestPaymentAmount;
            }
            set
            {
                this.latestPaymentAmount = value;
            }
        }
        public double LateFeeSettingAmount
        {
            get
            {
                return this.lateFeeSettingAmount;
            }
            set
            {
                this.lateFeeSettingAmount = value;
            }
        }
        public int LoanStatus
        {
            get
            {
                return this.loanStatus;
            }
            set
            {
                this.loanStatus = value;
            }
        }
        public double LoanExpenses
        {
            get
            {
                return this.loanExpenses;
            }
            set
            {
                this.loanExpenses = value;
            }
        }
        public double Extension1Charged
        {
            get
            {
                return this.extension1Charged;
            }
            set
            {
                this.extension1Charged = value;
            }
        }
        public double Extension1Paid
        {
            get
            {
                return this.extension1Paid;
            }
            set
            {
                this.extension1Paid = value;
            }
        }
        public double Extension1StartingBalance
        {
            get
            {
                return this.extension1StartingBalance;
            }
            set
            {
                this.extension1StartingBalance = value;
            }
        }
        /// <summary>
        /// A starting balance of 500 with 100 charged and 200 paid does not make this read 400. It
        /// returns only the value last assigned, and the same holds for the other two extension
        /// groups.
        /// </summary>
        public double Extension1EndingBalance
        {
            get
            {
                return this.extension1EndingBalance;
            }
            set
            {
                this.extension1EndingBalance = value;
            }
        }
        public double Extension2Charged
        {
            get
            {
                return this.extension2Charged;
            }
            set
            {
                this.extension2Charged = value;
            }
        }
        public double Extension2Paid
        {
            get
            {
                return this.extension2Paid;
            }
            set
            {
                this.extension2Paid = value;
            }
        }
        public double Extension2StartingBalance
        {
            get
            {
                return this.extension2StartingBalance;
            }
            set
            {
                this.extension2StartingBalance = value;
            }
        }
        public double Extension2EndingBalance
        {
            get
            {
                return this.extension2EndingBalance;
            }
            set
            {
                this.extension2EndingBalance = value;
            }
        }
        public double Extension3Charged
        {
            get
            {
                return this.extension3Charged;
            }
            set
            {
                this.extension3Charged = value;
            }
        }
        public double Extension3Paid
        {
            get
            {
                return this.extension3Paid;
            }
            set
            {
                this.extension3Paid = value;
            }
        }
        public double Extension3StartingBalance
        {
            get
            {
                return this.extension3StartingBalance;
            }
            set
            {
                this.extension3StartingBalance = value;
            }
        }
        public double Extension3EndingBalance
        {
            get
            {
                return this.extension3EndingBalance;
            }
            set
            {
                this.extension3EndingBalance = value;
            }
        }
        public double PerDiemInterest
        {
            get
            {
                return this.perDiemInterest;
            }
            set
            {
                this.perDiemInterest = value;
            }
        }
        public double AverageMonthlyPIReceivable
        {
            get
            {
                return this.averageMonthlyPIReceivable;
            }
            set
            {
                this.averageMonthlyPIReceivable = value;
            }
        }
        public string Notes
        {
            get
            {
                return this.notes;
            }
            set
            {
                this.notes = value;
            }
        }
        public string NotesDetails
        {
            get
            {
                return this.notesDetails;
            }
            set
            {
                this.notesDetails = value;
            }
        }
        public string Attachments
        {
            get
            {
                return this.attachments;
            }
            set
            {
                this.attachments = value;
            }
        }
        public double Aging0
        {
            get
            {
                return this.aging0;
            }
            set
            {
                this.aging0 = value;
            }
        }
        public double Aging31
        {
            get
            {
                return this.aging31;
            }
            set
            {
                this.aging31 = value;
            }
        }
        public double Aging61
        {
            get
            {
                return this.aging61;
            }
            set
            {
                this.aging61 = value;
            }
        }
        public double Aging91
        {
            get
            {
                return this.aging91;
            }
            set
            {
                this.aging91 = value;
            }
        }
        public DateTime RecentPaymentDate
        {
            get
            {
                return this.recentPaymentDate;
            }
            set
            {
                this.recentPaymentDate = value;
            }
        }
        public double RecentPaymentAmount
        {
            get
            {
                return this.recentPaymentAmount;
            }
            set
            {
                this.recentPaymentAmount = value;
            }
        }
        public MoneylenderEntities3.Records.Borrower Borrower
        {
            get
            {
                return this.borrower;
            }
            set
            {
                this.borrower = value;
            }
        }
        /// <summary>
        /// Loan is the only link in this class to a loan record. The flat loan figures above are
        /// not read from it, so a record can carry a null Loan while every amount is filled.
        /// </summary>
        public MoneylenderEntities3.Records.Loan Loan
        {
            get
            {
                return this.loan;
            }
            set
            {
                this.loan = value;
            }
        }
        public MoneylenderEntities3.Records.Lender Lender
        {
            get
            {
                return this.lender;
            }
            set
            {
                this.lender = value;
            }
        }
        /// <summary>
        /// These three are public Guid fields rather than properties, read and written directly
        /// with no accessor. No member of this class reads them.
        /// </summary>
        public Guid HRKCZDQTFDJDNJQPLDCW;
        public Guid XHXGSJQZPNZPDKCRKKVR;
        public Guid BNKLQQTMNKCGFMRZSDKR;
    }
}
