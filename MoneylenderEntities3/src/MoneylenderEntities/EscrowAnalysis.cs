using System;
using System.Collections.Generic;

namespace MoneylenderEntities
{
    /// <summary>
    /// Plain holder of escrow analysis results. Nothing here derives one value from another or
    /// checks them, so a StartDate after EndDate or a negative shortfall is kept as given.
    /// </summary>
    public class EscrowAnalysis
    {
        private Double escrowCharge;
        private DateTime startDate;
        private DateTime endDate;
        private double openingEscrowBalance;
        private double estimatedDisbursals;
        private double targetMinimum;
        private double forecastedShortfall;
        private double proratedShortfall;
        private double newRegularPayment;
        private double depositRequired;

        /// <summary>
        /// Monthly charge to escrow
        /// </summary>
        public double EscrowCharge
        {
            get { return escrowCharge; }
            set { escrowCharge = value; }
        }

        /// <summary>
        /// Date to start escrow calc period
        /// </summary>
        public DateTime StartDate
        {
            get { return startDate; }
            set { startDate = value; }
        }

        /// <summary>
        /// Last day of projection period.
        /// </summary>
        public DateTime EndDate
        {
            get { return endDate; }
            set { endDate = value; }
        }

        /// <summary>
        /// Current escrow balance
        /// </summary>
        public double OpeningEscrowBalance
        {
            get { return openingEscrowBalance; }
            set { openingEscrowBalance = value; }
        }

        /// <summary>
        /// Total estimated monthly disbursements
        /// </summary>
        public double EstimatedDisbursals
        {
            get { return estimatedDisbursals; }
            set { estimatedDisbursals = value; }
        }

        /// <summary>
        /// Lowest acceptable balance
        /// </summary>
        public double TargetMinimum
        {
            get { return targetMinimum; }
            set { targetMinimum = value; }
        }

        /// <summary>
        /// Balance short of minimum - not prorated to time remaining
        /// </summary>
        public double ForecastedShortfall
        {
            // Stored separately from ProratedShortfall; setting one never updates the other.
            get { return forecastedShortfall; }
            set { forecastedShortfall = value; }
        }

        /// <summary>
        /// Balance short prorated to time remaining
        /// </summary>
        public double ProratedShortfall
        {
            get { return proratedShortfall; }
            set { proratedShortfall = value; }
        }

        /// <summary>
        /// New monthly payment including escrow
        /// </summary>
        public double NewRegularPayment
        {
            get { return newRegularPayment; }
            set { newRegularPayment = value; }
        }

        /// <summary>
        /// Deposit required to cure shortfall
        /// </summary>
        public double DepositRequired
        {
            get { return depositRequired; }
            set { depositRequired = value; }
        }

        /// <summary>
        /// Detail lines for analysis
        /// </summary>
        public List<EscrowAnalysisLine> AnalysisLines
        {
            // A caller may assign null, after which the getter returns null instead of an empty
            // list.
            get { return analysisLines; }
            set { analysisLines = value; }
        }

        /// <summary>
        /// Initialized per instance, so each new analysis starts with its own empty list rather
        /// than null.
        /// </summary>
        private List<EscrowAnalysisLine> analysisLines =
            new List<EscrowAnalysisLine>();
    }
}
