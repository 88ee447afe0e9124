using System;
using System.Collections.Generic;
using System.Linq;

using MoneylenderEntities3.Records;

namespace MoneylenderEntities3.Calculator
{
  /// <summary>
  /// The regular payment settings of a loan and the due dates they give, loaded for a calculation
  /// or on their own (a caller without a calculator reads them from the portfolio).
  /// </summary>
  public partial class EvergreenPaymentModule
  {
        public void loadPaymentSettings( IPortfolioAccess TI_Port, Loan TI_Loan )
        {
            this.portfolio = TI_Port;
            this.PaymentSettings = this.calculator != null ? this.calculator.Data.RegularPayments : new LoanData( TI_Port, TI_Loan ).RegularPayments;
            this.DueDates = GetScheduledPayments().Select( x => x.Date ).ToList();
        }

        /// <summary>
        /// The interest a precomputed loan carries: its fixed-amount payments less the principal
        /// lent, e.g. 12 payments of 93.33 on 1000 give 119.96.
        /// </summary>
        public double GetOriginalInterest()
        {
            return this.portfolio.PortfolioSettings.RoundCurrency( GetScheduledTotal() - this.calculator.Data.Principal.Sum( x => x.PrincipalAmount ) );
        }

        // Names the engines, CalculatorManager and the payment modules use.
        public List<DateTime> PaymentDueDates => this.DueDates;
        public List<LoanPaymentSetting> PaymentSettingList => this.PaymentSettings;
        public List<LoanPaymentSetting> LoanPaymentSettings => this.PaymentSettings;
        public LoanPaymentSetting GetPaymentSettingFor(DateTime TI_Date) { return GetPaymentSetting( TI_Date ); }
        public LoanPaymentSetting GetInitialPaymentSetting() { return GetFirstPaymentSetting(); }
  }
}
