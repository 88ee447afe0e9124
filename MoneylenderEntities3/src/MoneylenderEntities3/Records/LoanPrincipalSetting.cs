/*
 * Holds one principal amount for a loan, with the date paid and a description. It turns this into
 * a display label or into a PayABillRecord addressed to a payee. CheckNumber and ShouldDisburse
 * are plain properties without storage attributes.
 */
using System;
using MineDex;
using Evlatia;
namespace MoneylenderEntities3.Records
{
    public class LoanPrincipalSetting
    { public const short TableNumber = 46;

        private System.Guid myLoanPrincipalID;
        [FieldAttribute(MineDex.FieldTypes.PrimaryKey)]
        public Guid LoanPrincipalID { get { return myLoanPrincipalID; } set { myLoanPrincipalID = value; } }

        private System.Guid myLoanID;
        [FieldAttribute(MineDex.FieldTypes.Guid, IndexType = MineDex.IndexTypes.Ascending)]
        public Guid LoanID { get { return myLoanID; } set { myLoanID = value; } }

        private Double myPrincipalAmount;
        [MoneyFieldAttribute()]
        public Double PrincipalAmount { get { return myPrincipalAmount; } set { myPrincipalAmount = value; } }

        private DateTime myDatePaid;
        public DateTime DatePaid { get { return myDatePaid; } set { myDatePaid = value; } }

        private string myDescription;
        [FieldAttribute(MineDex.FieldTypes.Text, Length = 200)]
        public string Description { get { return myDescription; } set { myDescription = value; } }



        public void FormatTextLabel(INyxCurrencyConfiguration myCurrency)
        {
            string myDescrip;

            // The " - " separator is added only when there is a description, so an empty
            // description leaves the label ending at the formatted amount.
            myDescrip = string.IsNullOrEmpty(Description) ? "" : " - " + Description;
            TextLabel = DatePaid.ToString("yyyy-MM-dd") + " - " + myCurrency.Format(PrincipalAmount) + myDescrip;
        }

        private string myTextLabel;
        [FieldAttribute(MineDex.FieldTypes.String, Exclude = true)]
        [DoNotSerialize()]
        public string TextLabel { get { return myTextLabel; } set { myTextLabel = value; } }

        public int CheckNumber { get; set; }

        /// <summary>
        /// Defaults to true, so a new setting is marked for disbursement unless this is cleared.
        /// </summary>
        public bool ShouldDisburse { get; set; } = true;


        public PayABillRecord BuildPayABillRecord(string payee)
        {
            // Copies the amount, check number, date and description as they are at the time of the
            // call. The caller supplies the payee, and AmountText is derived from the same
            // PrincipalAmount.
            return new PayABillRecord
            {
                Amount = this.PrincipalAmount,
                AmountText = this.PrincipalAmount.MoneyText(),
                CheckNumber = this.CheckNumber,
                Date = this.DatePaid,
                Note = this.Description,
                PayTo = payee

            };
        }

    }
}
