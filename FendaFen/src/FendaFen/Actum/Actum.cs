namespace FendaFen.Actum
{
    /// <summary>
    /// Outcome of a new billing. OrderID and HistoryID stay 0 when the reply omits them. HistoryID
    /// is the value GetStatus later takes.
    /// </summary>
    public class Response
    {
        public bool Duplicate { get; set; }
        public bool Success { get; set; }
        public string Reason { get; set; } = "";
        public long OrderID { get; set; }
        public long HistoryID { get; set; }
        public string ConsumerUnique { get; set; }
        public string AuthCode { get; set; }
        /// <summary>
        /// Not set by the reply parser in Gateway, so it stays false unless the caller sets it.
        /// </summary>
        public bool IsTest { get; set; }
    }

    /// <summary>
    /// The numeric values are sent as billing_cycle, so they must stay as they are.
    /// </summary>
    public enum BillingCycle
    {
        /// <summary>
        /// No subsequent recurring billings will be created.
        /// </summary>
        One_Time_Billing = -1,

        /// <summary>
        /// Bill every 7 days.
        /// </summary>
        Weekly = 1,

        /// <summary>
        /// Bill on the same day of each month.
        /// </summary>
        Monthly = 2,

        /// <summary>
        /// Bill on the 1st and 15th of every month.
        /// </summary>
        Bi_Monthly = 3,

        /// <summary>
        /// Bill 91 days after initial ticket.
        /// </summary>
        Quarterly = 4,

        /// <summary>
        /// Bill 183 days after initial ticket.
        /// </summary>
        Semi_Annually = 5,

        /// <summary>
        /// Bill 365 days after initial ticket.
        /// </summary>
        Annually = 6,

        /// <summary>
        /// Bill every 14 days starting with the initial ticket.
        /// </summary>
        Bi_Weekly = 7,

        /// <summary>
        /// Recurring ticket will be created the business day after the initial ticket.
        /// </summary>
        Business_Daily = 8
    }

    /// <summary>
    /// NotSet means no curr_status was read; Error means one was read but not recognised.
    /// </summary>
    public enum BillingStatus
    {
        NotSet = 0, Error = 1,
        PreAuth = 2, Settled = 3, Returned = 4, Declined = 5
    }

    public enum OriginationStatus
    {
        NotSet = 0, Pending = 1, Originated = 2
    }
}
