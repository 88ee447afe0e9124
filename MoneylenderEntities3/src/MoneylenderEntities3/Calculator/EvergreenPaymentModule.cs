/*
 * Posts amount-due entries for an evergreen loan from its payment settings and due-date list, and
 * projects its scheduled payments. PreInitialize stores the portfolio, loan id and close date,
 * then loads the settings. Each later call to PerformTansaction with a date walks the due dates up
 * to that date. For each one it has the calculator process through it, computes the amount due and
 * posts it, then publishes the next due date in NextDate. The cursors settingIndex and
 * dueDateIndex only move forward there, so dates passed in must not go backwards. setStartingDate
 * repositions the due-date cursor, and GetScheduledTotal and GetScheduledPayments build a
 * projection that does not use either cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Evlatia.Scheduling;
using MoneylenderEntities3.Records;

namespace MoneylenderEntities3.Calculator
{
  public partial class EvergreenPaymentModule : ILoanModule
  {
        protected EvergreenCalc calculator;
        /// <summary>
        /// Index into PaymentSettings of the setting in force; PerformTansaction only ever advances
        /// it.
        /// </summary>
        protected int settingIndex = 0;
        public List<LoanPaymentSetting> PaymentSettings;
        /// <summary>
        /// Index of the first due date not yet posted; it equals DueDates.Count once every due date
        /// has been posted.
        /// </summary>
        protected int dueDateIndex = 0;
        public List<DateTime> DueDates;
        private IPortfolioAccess portfolio;
        public DateTime NextDate
        {
            get { return this.nextDate; }
        }
        /// <summary>
        /// Next unposted due date, or DateTime.MaxValue when none remain or no schedule exists.
        /// </summary>
        protected DateTime nextDate;
        private DateTime originalMaturity;
        public DateTime OriginalMaturity
        {
            get { return this.originalMaturity; }
            set { this.originalMaturity = value; }
        }
        protected DateTime closedDate;
        protected Guid loanId;
        
        public void PreInitialize( EvergreenCalc TI_Calc, IPortfolioAccess TI_Port, Loan TI_Loan )
        {
            this.portfolio = TI_Port;
            this.calculator = TI_Calc;
            this.loanId = TI_Loan.LoanID;
            // An open loan gets DateTime.MaxValue, so the close balancing check in
            // PerformTansaction can never fire for it.
            this.closedDate = (TI_Loan.Closed != 0) ? TI_Loan.ClosedDate : DateTime.MaxValue;
            loadPaymentSettings( TI_Port, TI_Loan );
        }

        public void PerformTansaction(EvergreenCalc TI_ACC, DateTime TI_Date)
        {
            // Without settings or due dates there is nothing to post, so NextDate is pushed to
            // MaxValue.
            if( this.PaymentSettings == null || this.DueDates == null || this.PaymentSettings.Count < 1 || this.DueDates.Count < 1 )
            {
                this.nextDate = DateTime.MaxValue;
                return;
            }

            // Moves to the last setting whose FirstInstance is on or before TI_Date, assuming the
            // list is ordered by start. The setting chosen here is used for every due date posted
            // in this call.
            while( this.settingIndex < this.PaymentSettings.Count - 1 && this.PaymentSettings[this.settingIndex + 1].FirstInstance <= TI_Date )
                this.settingIndex++;
            LoanPaymentSetting SampLPS = this.PaymentSettings[this.settingIndex];

            while( this.dueDateIndex < this.DueDates.Count && this.DueDates[this.dueDateIndex] <= TI_Date )
            {
                // Brings the calculator's accounts up to this due date first, so the balances read
                // below reflect that date.
                TI_ACC.ProcessThrough( this.DueDates[this.dueDateIndex] );

                double TI_Due = 0d;
                if( this.dueDateIndex == this.DueDates.Count - 1 )
                {
                    // The final due date asks for all remaining principal not already due, floored
                    // at zero and left unrounded; for example, principal 800 with 150 already due
                    // gives 650.
                    TI_Due = Math.Max(TI_ACC.PrincipalAccount.Balance - TI_ACC.AmountDueAccount.Balance, 0d );
                } else
                {
                    switch( SampLPS.PaymentMode )
                    {
                        case PaymentMode.FixedAmount:
                            TI_Due += SampLPS.PaymentAmount;
                            break;
                        case PaymentMode.InterestIsAmountDue:
                            // we can't perform this evaluation on the last record. Interest will never be booked.
                            TI_Due += GetInterestDue(TI_ACC);
                            break;
                        default:
                            TI_Due += SampLPS.PaymentAmount;
                            break;
                    }
                    TI_Due += SampLPS.FixedAdditional;
                    // Caps the installment at what is still owed beyond the positive amount
                    // already due. Example: a payment of 500 plus an additional 20 gives 520, and
                    // principal 300, interest 10 and amount due 50 cap it at 260.
                    TI_Due = Math.Min( TI_ACC.PrincipalAccount.Balance + TI_ACC.InterestAccount.Balance - Math.Max( 0, TI_ACC.AmountDueAccount.Balance ), TI_Due);
                    if( TI_Due < 0d ) TI_Due = 0;
                    TI_Due = portfolio.PortfolioSettings.RoundCurrency( TI_Due );
                }
                TI_ACC.PostTransaction( AccountType.AmountDue, TI_Due, this.DueDates[this.dueDateIndex], SampLPS.LoanPaymentID, RecordID.LoanPaymentSetting, ("Regular Payment " + SampLPS.Description).Trim());
                this.dueDateIndex++;
            }

            // Balancing check for the final payment if the evergreen was closed early
            if(this.closedDate <= TI_Date && TI_ACC.AmountDueAccount.Balance != 0 )
            {
                // Posting the negated balance, dated at the close date, brings the amount-due
                // account to zero.
                TI_ACC.PostTransaction(AccountType.AmountDue, -TI_ACC.AmountDueAccount.Balance, closedDate, loanId, RecordID.Loan, "Loan Closed" );
            }

            if( this.dueDateIndex == this.DueDates.Count )
            {
                this.nextDate = DateTime.MaxValue;
                return;
            }
            this.nextDate = this.DueDates[this.dueDateIndex];
        }

        public void Unload(EvergreenCalc TI_Calc, IPortfolioAccess TI_Port)
        {
        }

        // This payment mode returns accrued interest since the last due date. 
        private double GetInterestDue(EvergreenCalc TI_ACC)
        {
            // Evaluate Matured (unpaid) Interest.
            if( dueDateIndex < 1 ) return TI_ACC.MaturedInterestAccount.Balance;

            // Running interest balance after the last interest transaction on or before the
            // current due date; null if there is none.
            LoanTransaction UpToDate = TI_ACC.InterestTransactions.LastOrDefault( trn => trn.TransactionDate <= DueDates[dueDateIndex] );
            double? MaturedInterest = UpToDate?.AccountBalance;
            
            double ToBeBooked = 0d;
            // Only interest-setting and adjustment sources count toward the interest booked in the
            // period.
            RecordID[] RadList = new RecordID[] { RecordID.LoanInterestSetting, RecordID.LoanAdjustment };
            // The period runs from just after the previous due date up to and including the
            // current one.
            foreach( LoanTransaction Tnr in TI_ACC.InterestTransactions.Where(x=>x.TransactionDate > DueDates[dueDateIndex - 1] && x.TransactionDate <= DueDates[dueDateIndex]) )
            {
                if(!RadList.Contains(Tnr.SourceRecordType)) continue;
                ToBeBooked += Tnr.Amount;
            }

            // Evaluate whatever is left on the asset account against the computed balance.
            // Also get the latest principal and charges accounts.

            double? MaturedAsset = TI_ACC.AssetTransactions.LastOrDefault(trn=>trn.TransactionDate <= DueDates[dueDateIndex])?.AccountBalance;
            double? Principal = TI_ACC.PrincipalTransactions.LastOrDefault(trn
                => trn.TransactionDate <= DueDates[dueDateIndex])?.AccountBalance;
            double? Charges = TI_ACC.ChargesTransactions.LastOrDefault(trn
                => trn.TransactionDate <= DueDates[dueDateIndex])?.AccountBalance;

            if( !MaturedInterest.HasValue ) MaturedInterest = 0;
            if( !MaturedAsset.HasValue ) MaturedAsset = 0;
            if( !Principal.HasValue ) Principal = 0;
            // The asset balance exceeds principal here, so this clamps it to principal, or to zero
            // if principal is negative.
            if( MaturedAsset > Principal ) MaturedAsset = Math.Max( 0, Math.Min( MaturedAsset.Value, Principal.Value ));

            if( !Charges.HasValue ) Charges = 0;
            // The interest due is the interest booked in the period, but no more than the matured
            // interest balance.
            double InterestDue = portfolio.PortfolioSettings.RoundCurrency( Math.Min( MaturedInterest.Value, ToBeBooked ) );
            // The result is further limited to matured interest plus asset plus charges minus
            // principal, and floored at zero. Example: matured 40, booked 25, asset 1000, charges
            // 0 and principal 1000 give min(25, 40) = 25.
            return Math.Max( 0, Math.Min(InterestDue, MaturedInterest.Value + MaturedAsset.Value + Charges.Value - Principal.Value));
        }
        
        public void QuotePayoff(EvergreenCalc TI_ACC, DateTime TI_Date, DateTime TI_Through, PayoffQuote TI_SummAc)
        {
        }

        public void Initialize( EvergreenCalc TI_Acnt, IPortfolioAccess TI_Hold, Loan TI_LMaD)
        {
        }
        
        // Searches for the payment setting aligned with the requested date
        public LoanPaymentSetting GetPaymentSetting(DateTime TI_Date)
        {
            // A linear scan returns the first setting whose range covers the date, so with
            // overlapping ranges the earliest listed one wins; it returns null when no range
            // covers the date.
            for (int i = 0; i < this.PaymentSettings.Count; i++)
            {
                if (this.PaymentSettings[i].FirstInstance <= TI_Date && this.PaymentSettings[i].LastInstance >= TI_Date)
                    return this.PaymentSettings[i];
            }
            return null;
        }

        public LoanPaymentSetting GetFirstPaymentSetting()
        {
            // An empty list yields null rather than an exception from indexing.
            if (this.PaymentSettings.Count < 1) return null;
            return this.PaymentSettings[0];
        }
        
        public double GetScheduledTotal()
        {
            List<ScheduledPaymentItem> SchedPay = new List<ScheduledPaymentItem>();
            foreach( LoanPaymentSetting TI_LPS in this.PaymentSettings )
            {
                // Each later setting drops any projected items dated on or after its
                // FirstInstance, so the projection switches to the newer setting from that date
                // on.
                for( int i = SchedPay.Count - 1; i >= 0; i-- )
                    if( SchedPay[i].Date >= TI_LPS.FirstInstance )
                        SchedPay.RemoveAt(i);
                foreach( DateTime x in ScheduleManager.GetOccurrences( TI_LPS ) )
                {
                    ScheduledPaymentItem SPI = new ScheduledPaymentItem();
                    SPI.Date = x;
                    // Only fixed-amount settings have a known amount; items from other modes
                    // contribute zero to the total.
                    if( TI_LPS.PaymentMode == PaymentMode.FixedAmount ) SPI.Amount = TI_LPS.PaymentAmount + TI_LPS.FixedAdditional;
                    SchedPay.Add(SPI);
                }
            }
            return SchedPay.Sum( y => y.Amount );
        }

        /// <summary>
        /// Builds the same projection as GetScheduledTotal but returns the items themselves instead
        /// of their sum.
        /// </summary>
        public virtual List<ScheduledPaymentItem> GetScheduledPayments()
        {
            List<ScheduledPaymentItem> SchedPay = new List<ScheduledPaymentItem>();
            foreach( LoanPaymentSetting TI_LPS in this.PaymentSettings )
            {
                for( int i = SchedPay.Count - 1; i >= 0; i-- )
                    if( SchedPay[i].Date >= TI_LPS.FirstInstance )
                        SchedPay.RemoveAt(i);
                foreach( DateTime x in ScheduleManager.GetOccurrences( TI_LPS ) )
                {
                    ScheduledPaymentItem SPI = new ScheduledPaymentItem();
                    SPI.Date = x;
                    if( TI_LPS.PaymentMode == PaymentMode.FixedAmount ) SPI.Amount = TI_LPS.PaymentAmount + TI_LPS.FixedAdditional;
                    SchedPay.Add(SPI);
                }
            }
            return SchedPay;
        }

        /// <summary>
        /// Holds one projected payment date and amount; Amount stays zero for modes whose amount is
        /// only computed at posting time.
        /// </summary>
        public class ScheduledPaymentItem
        {
            private double amount;
            private DateTime date;
            public double Amount
            {
                get { return this.amount; }
                set { this.amount = value; }
            }
            public DateTime Date
            {
                get { return this.date; }
                set { this.date = value; }
            }
        }

        public void setStartingDate(EvergreenCalc TI_Calc, DateTime TI_Start, DateTime TI_End)
        {
            this.dueDateIndex = 0;
            // Skips due dates strictly before TI_Start, so a due date equal to TI_Start is still
            // posted.
            while (this.dueDateIndex < this.DueDates.Count && this.DueDates[this.dueDateIndex] < TI_Start)
                this.dueDateIndex++;
            if (this.dueDateIndex == this.DueDates.Count)
            {
                this.nextDate = DateTime.MaxValue;
                return;
            }
            this.nextDate = this.DueDates[this.dueDateIndex];
        }
  }
}
